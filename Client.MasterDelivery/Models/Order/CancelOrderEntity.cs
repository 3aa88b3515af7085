using Client.MasterDelivery.Enums;
using Newtonsoft.Json;

namespace Client.MasterDelivery.Models.Order
{
    /// <summary>
    /// Body for cancelling an order; without a string converter, cancel_code is written as a
    /// number.
    /// </summary>
    public class CancelOrderEntity
    {
        /// <summary>
        /// Код причины отмены
        /// </summary>
        [JsonProperty("cancel_code")]
        public CancelCode CancelCode { get; set; }
        
        /// <summary>
        /// Причина отмены
        /// </summary>
        [JsonProperty("cancel_reason")]
        public string CancelReason { get; set; }
    }
}
