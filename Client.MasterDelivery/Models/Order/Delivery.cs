using System;
using Client.MasterDelivery.Enums;
using Newtonsoft.Json;

namespace Client.MasterDelivery.Models.Order
{
    /// <summary>
    /// Json.NET writes ExpectedTime in ISO 8601 form, and its DateTimeKind sets the suffix: Utc
    /// adds Z, Local adds the offset, Unspecified adds none. The address parts are strings, so
    /// letters and leading zeros survive.
    /// </summary>
    public class Delivery
    {
        /// <summary>
        /// Требуемое время доставки в ISO8601
        /// </summary>
        [JsonProperty("expected_time")]
        public DateTime ExpectedTime { get; set; }
         
        /// <summary>
        /// Тип оплаты
        /// </summary>
        [JsonProperty("payment_method")]
        public PaymentMethod PaymentMethod { get; set; }

        /// <summary>
        /// Комментарий для оплаты
        /// </summary>
        [JsonProperty("consumer_data")]
        public string ConsumerData { get; set; }
        
        /// <summary>
        /// Регион
        /// </summary>
        [JsonProperty("region")]
        public string Region { get; set; }
        
        /// <summary>
        /// Улица
        /// </summary>
        [JsonProperty("street")]
        public string Street { get; set; }
        
        /// <summary>
        /// Номер дома
        /// </summary>
        [JsonProperty("house_number")]
        public string HouseNumber { get; set; }
        
        /// <summary>
        /// Номер квартиры
        /// </summary>
        [JsonProperty("flat_number")]
        public string FlatNumber { get; set; }
        
        /// <summary>
        /// Подъезд
        /// </summary>
        [JsonProperty("entrance")]
        public string Entrance { get; set; }
        
        /// <summary>
        /// Домофон
        /// </summary>
        [JsonProperty("intercom")]
        public string Intercom { get; set; }
        
        /// <summary>
        /// Этаж
        /// </summary>
        [JsonProperty("floor")]
        public string Floor { get; set; }
        
        /// <summary>
        /// Point of delivery; when null, ToJson drops it rather than sending zero coordinates.
        /// </summary>
        [JsonProperty("location")]
        public Location Location { get; set; }
        
        /// <summary>
        /// Комментарий для курьера
        /// </summary>
        [JsonProperty("comment")]
        public string Comment { get; set; }
        
        /// <summary>
        /// Optional extras such as pin code or QR payment data; null when unused.
        /// </summary>
        [JsonProperty("attributes")]
        public Attributes Attributes { get; set; }
    }
}
