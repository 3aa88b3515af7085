using System;
using System.Collections.Generic;
using Client.MasterDelivery.Enums;
using Plugin.App.Models;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Доставочные заказы, которые ведёт плагин, по статусам Master Delivery
    /// </summary>
    public interface IMDOrderStackService
    {
        /// <summary>
        /// Заказы в статусе Master Delivery
        /// </summary>
        IReadOnlyList<MasterDeliveryOrder> GetListOrderInStatus(StatusOrder status);

        /// <summary>
        /// Запомнить новые статусы заказа
        /// </summary>
        bool ChangeStatus(MasterDeliveryOrder order);

        /// <summary>
        /// Перестать вести заказ
        /// </summary>
        /// <returns>Заказ был в обработке</returns>
        bool RemoveStatus(MasterDeliveryOrder order);

        /// <summary>
        /// Отметить проблему с текстом на доставке iiko
        /// </summary>
        /// <returns>Проблема отмечена</returns>
        bool ChangeDeliveryProblem(Guid iikoDeliveryOrderId, string problem);
    }
}
