using System;
using System.Collections.Generic;
using Client.MasterDelivery.Enums;
using Newtonsoft.Json;

namespace Client.MasterDelivery.Models.Order
{
    /// <summary>
    /// Order as returned by the service. Id, Merchant, Status, Cost, Customer, Comment, Delivery
    /// and Products have no JsonProperty and rely on case-insensitive name matching. Products are
    /// rebuilt through the Product constructor, so total_price is recomputed as price × quantity,
    /// not taken from the response. Non-nullable fields missing from the response keep defaults:
    /// enums take their zero member, IsForceStart is false, and CreatedAt and UpdatedAt are
    /// DateTime.MinValue. A string status that names no enum member makes deserialization throw.
    /// </summary>
    public class ResponseOrderEntity
    {
        /// <summary>
        /// Уникальный ID заказа
        /// </summary>
        public Guid Id { get; set; }
        
        /// <summary>
        /// Идентификатор, который был отправлен при создании заказа
        /// </summary>
        [JsonProperty("order_id")]
        public Guid OrderId { get; set; }
        
        /// <summary>
        /// Маршрут заказа
        /// </summary>
        [JsonProperty("route_id")]
        public Guid RouteId { get; set; }

        /// <summary>
        /// <see cref="Merchant"/>
        /// </summary>
        public Merchant Merchant { get; set; }
        
        /// <summary>
        /// Уникальный идентификатор точки мерчанта
        /// </summary>
        [JsonProperty("place_id")]
        public Guid PlaceId { get; set; }
        
        /// <summary>
        /// Статус заказа
        /// </summary>
        public StatusOrder Status { get; set; }
        
        /// <summary>
        /// Статус оплаты заказа
        /// </summary>
        [JsonProperty("payment_status")]
        public PaymentStatus PaymentStatus { get; set; }
        
        /// <summary>
        /// Стоимость заказа, которую заплатить при безналичном расчете, чаевые к ней прибавляются.
        /// Стоимость за период доставки на другой день
        /// </summary>
        public Cost Cost { get; set; }
        
        /// <summary>
        /// Информация о клиенте
        /// </summary>
        public Customer Customer { get; set; }
        
        /// <summary>
        /// Number of persons
        /// </summary>
        [JsonProperty("person_count")]
        public int PersonCount { get; set; }
        
        /// <summary>
        /// Дополнительная информация о доставке
        /// </summary>
        public string Comment { get; set; }
        
        /// <summary>
        /// Код отмены заказа системой
        /// </summary>
        [JsonProperty("cancel_code")]
        public CancelCode CancelCode { get; set; }
        
        /// <summary>
        /// Причина отмены
        /// </summary>
        [JsonProperty("cancel_reason")]
        public string CancelReason { get; set; }
        
        /// <summary>
        /// Время старта формирования маршрута по заказу,
        /// <course>true</course> - немедленно, <course>false</course> - в соответствии с графиком работы
        /// </summary>
        [JsonProperty("is_force_start")]
        public bool IsForceStart { get; set; }
        
        /// <summary>
        /// Информация о доставке
        /// </summary>
        public Delivery Delivery { get; set; }
        
        /// <summary>
        /// Информация о продуктах
        /// </summary>
        public ICollection<Product> Products { get; set; }
        
        /// <summary>
        /// Время создания заказа
        /// </summary>
        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }
        
        /// <summary>
        /// Время обновления заказа
        /// </summary>
        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }
        
        /// <summary>
        /// Доп. возможности
        /// </summary>
        [JsonProperty("additional_services")]
        public ICollection<AdditionalService> AdditionalServices { get; set; }
    }
}
