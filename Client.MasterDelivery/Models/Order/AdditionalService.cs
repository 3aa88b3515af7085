/*
 * Each instance names one extra order option by its code_name and is sent in an order's
 * additional_services list.
 */
using Newtonsoft.Json;

namespace Client.MasterDelivery.Models.Order
{
    public class AdditionalService
    {
        /// <summary>
        /// экстренный заказ
        /// </summary>
        [JsonProperty("code_name")]
        public string CodeName { get; set; }
    }
}
