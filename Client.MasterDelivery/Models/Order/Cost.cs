using Newtonsoft.Json;

namespace Client.MasterDelivery.Models.Order
{
    /// <summary>
    /// Additional and change amounts are whole kopecks in a long, e.g. 150.50 rubles is sent as
    /// 15050.
    /// </summary>
    public class Cost
    {
        /// <summary>
        /// Стоимость
        /// </summary>
        [JsonProperty("cost")]
        public long CostValue { get; set; }
        
        /// <summary>
        /// Дополнительная плата курьеру (в копейках)
        /// </summary>
        [JsonProperty("additional_cost")]
        public long AdditionalCost { get; set; }
        
        /// <summary>
        /// Сдача (в копейках)
        /// </summary>
        [JsonProperty("change_cost")]
        public long ChangeCost { get; set; }
    }
}
