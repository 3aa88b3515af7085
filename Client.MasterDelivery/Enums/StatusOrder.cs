using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Client.MasterDelivery.Enums
{
    /// <summary>
    /// Статус заказа в Master Delivery (передаётся строкой)
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum StatusOrder
    {
        /// <summary>
        /// Заказ принят плагином, но ещё не передан в Master Delivery
        /// </summary>
        Create,

        /// <summary>
        /// Заказ размещён
        /// </summary>
        Posted,

        /// <summary>
        /// Заказ размещён повторно
        /// </summary>
        PostedRepeat,

        /// <summary>
        /// Назначен курьер
        /// </summary>
        CourierAssigned,

        /// <summary>
        /// Курьер забрал заказ
        /// </summary>
        OrderReceivedByCourier,

        /// <summary>
        /// Проблема с заказом
        /// </summary>
        Problem,

        /// <summary>
        /// Заказ доставлен
        /// </summary>
        Delivered,

        /// <summary>
        /// Заказ отменён
        /// </summary>
        Canceled,

        /// <summary>
        /// Заказ отменён в ресторане
        /// </summary>
        CanceledDispatch,

        /// <summary>
        /// Ошибка оплаты
        /// </summary>
        PaymentError
    }
}
