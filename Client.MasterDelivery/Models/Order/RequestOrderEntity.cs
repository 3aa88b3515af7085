using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Client.MasterDelivery.Models.Order
{
    /// <summary>
    /// Create-order body. Json.NET throws when reading JSON that lacks a JsonRequired property. It
    /// also throws when writing Cost, Products, Customer or Delivery as null, even with null values
    /// ignored. PlaceId, OrderId and PersonCount are value types, so they are always written, unset
    /// ones with their default values.
    /// </summary>
    public class RequestOrderEntity
    {
        /// <summary>
        ///  Id точки в которую сделали заказ
        /// </summary>
        [JsonRequired]
        [JsonProperty("place_id")]
        public Guid PlaceId { get; set; }

        /// <summary>
        ///  Стоимость
        /// </summary>
        [JsonRequired]
        [JsonProperty("cost")]
        public Cost Cost { get; set; }
        
        /// <summary>
        ///  Кол-во персон
        /// </summary>
        [JsonRequired]
        [JsonProperty("person_count")]
        public int PersonCount { get; set; }
        
        /// <summary>
        ///  Доп. информация по заказу
        /// </summary>
        [JsonProperty("comment")]
        public string Comment { get; set; }
        
        /// <summary>
        ///  Информация о продуктах
        /// </summary>
        [JsonRequired]
        [JsonProperty("products")]
        public ICollection<Product> Products { get; set; }

        /// <summary>
        /// Доп. возможности
        /// </summary>
        [JsonProperty("additional_services")]
        public ICollection<AdditionalService> AdditionalServices { get; set; }
        
        /// <summary>
        /// Время старта формирования маршрута по заказу, true - немедленно, false - в соответствии с графиком работы
        /// </summary>
        [JsonProperty("is_force_start")]
        public bool IsForceStart { get; set; }

        /// <summary>
        /// Уникальный идентификатор заказа, полученный от мерчанта
        /// </summary>
        [JsonRequired]
        [JsonProperty("order_id")]
        public Guid OrderId { get; set; }
        
        /// <summary>
        /// Информация о клиенте
        /// </summary>
        [JsonRequired]
        [JsonProperty("customer")]
        public Customer Customer { get; set; }
        
        /// <summary>
        /// Информация о доставке
        /// </summary>
        [JsonRequired]
        [JsonProperty("delivery")]
        public Delivery Delivery { get; set; }
    }
}
