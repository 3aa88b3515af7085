using System;
using Client.MasterDelivery.Enums;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Models
{
    /// <summary>
    /// Доставочный заказ iiko, который плагин ведёт в Master Delivery
    /// </summary>
    public class MasterDeliveryOrder
    {
        /// <summary>
        /// Id доставочного заказа iiko
        /// </summary>
        public Guid IikoDeliveryOrderId { get; set; }

        /// <summary>
        /// Id заказа в Master Delivery, когда он создан
        /// </summary>
        public Guid? MasterDeliveryId { get; set; }

        /// <summary>
        /// Последний известный статус заказа в Master Delivery
        /// </summary>
        public StatusOrder? MasterDeliveryStatus { get; set; }

        /// <summary>
        /// Последний известный статус доставки iiko
        /// </summary>
        public DeliveryStatus Status { get; set; }

        /// <summary>
        /// Id назначенного курьера Master Delivery
        /// </summary>
        public Guid CourierId { get; set; }
    }
}
