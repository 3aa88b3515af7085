/*
 * Carries the fields of an order PATCH and is serialized through ToJson, which drops null members.
 * The nullable enums and the strings are therefore sent only when they are set.
 */
using Client.MasterDelivery.Enums;
using Newtonsoft.Json;

namespace Client.MasterDelivery.Models.Order
{
    public class UpdateOrderEntity
    {
        [JsonProperty("status")]
        public StatusOrder? Status { get; set; }
        
        [JsonProperty("payment_status")]
        public PaymentStatus? PaymentStatus { get; set; }

        /// <summary>
        /// This and the other long and int members are value types, so cost, additional_cost,
        /// change_cost and person_count are always sent, and they go out as 0 when never assigned.
        /// </summary>
        [JsonProperty("cost")]
        public long Cost { get; set; }
        
        [JsonProperty("additional_cost")]
        public long AdditionalCost { get; set; }
        
        [JsonProperty("change_cost")]
        public long ChangeCost { get; set; }

        [JsonProperty("customer_name")]
        public string CustomerName { get; set; }
        
        [JsonProperty("customer_phone")]
        public string CustomerPhone { get; set; }
        
        [JsonProperty("customer_email")]
        public string CustomerEmail { get; set; }

        [JsonProperty("person_count")]
        public int PersonCount { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }
        
        [JsonProperty("cancel_code")]
        public CancelCode? CancelCode { get; set; }
        
        [JsonProperty("cancel_reason")]
        public string CancelReason { get; set; }
    }
}
