using Resto.Front.Api.Data.Payments;

namespace Plugin.App.Models
{
    /// <summary>
    /// Способ оплаты iiko в настройках плагина
    /// </summary>
    public class PaymentType
    {
        /// <summary>
        /// Only the name is kept from the iiko payment type. Selected starts as false.
        /// </summary>
        public PaymentType(IPaymentType paymentType)
        {
            Name = paymentType.Name;
        }

        /// <summary>
        /// Название способа оплаты
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Заказы с этим способом оплаты передаются в Master Delivery с оплатой картой через терминал
        /// </summary>
        public bool Selected { get; set; }
    }
}
