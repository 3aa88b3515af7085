using System;
using Client.MasterDelivery.Enums;
using Newtonsoft.Json;

namespace Client.MasterDelivery.Models.Order
{
    /// <summary>
    /// Neither property has JsonProperty, so id and name are matched by case-insensitive name.
    /// </summary>
    public class Merchant
    {
        /// <summary>
        /// Идентификатор merchant-а
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Имя merchant-а
        /// </summary>
        public string Name { get; set; }
    }
}
