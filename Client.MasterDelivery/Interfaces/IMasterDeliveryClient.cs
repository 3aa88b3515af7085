using System;
using System.Collections.Generic;
using Client.MasterDelivery.Enums;
using Client.MasterDelivery.Models;
using Client.MasterDelivery.Models.Courier;
using Client.MasterDelivery.Models.Order;

namespace Client.MasterDelivery.Interfaces
{
    /// <summary>
    /// Клиент API Master Delivery
    /// </summary>
    public interface IMasterDeliveryClient
    {
        /// <summary>
        /// Перейти на статус <see cref="StatusOrder"/>
        /// </summary>
        bool UpdateOrder(Guid orderId, UpdateOrderEntity order);

        /// <summary>
        /// Отменить заказ
        /// </summary>
        bool CancelOrder(Guid orderId, CancelCode cancelCode, string cancelReason);

        /// <summary>
        /// Создать заказ
        /// </summary>
        Guid? CreateOrder(RequestOrderEntity order);

        /// <summary>
        /// Получить заказ
        /// </summary>
        ResponseOrderEntity GetOrder(Guid orderId);

        /// <summary>
        /// Проверка статуса заказа
        /// </summary>
        StatusOrder? CheckOrderStatus(Guid orderId);

        /// <summary>
        /// Информация о доставке
        /// </summary>
        Courier GetCourier(Guid orderId);

        /// <summary>
        /// Получить список точек
        /// </summary>
        List<Places> GetPlaces();

        /// <summary>
        /// Получить Id точки
        /// </summary>
        Guid? GetPlaceId(string departmentId);
    }
}
