using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

// Лежит в пространстве имён моделей заказа, а не Enums: воркер плагина подключает и Client.MasterDelivery.Enums,
// и Resto.Front.Api.Data.Payments, и под PaymentStatus имеет в виду статус оплаты iiko
namespace Client.MasterDelivery.Models.Order
{
    /// <summary>
    /// Статус оплаты заказа в Master Delivery (передаётся строкой)
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PaymentStatus
    {
        /// <summary>
        /// Не оплачен
        /// </summary>
        NotPaid,

        /// <summary>
        /// Оплачен
        /// </summary>
        Paid
    }
}
