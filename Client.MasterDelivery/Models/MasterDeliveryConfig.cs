using System.Collections.Generic;
using Client.MasterDelivery.Enums;

namespace Client.MasterDelivery.Models
{
    /// <summary>
    /// The lists have no initializer, so they stay null until assigned; check before iterating
    /// them.
    /// </summary>
    public class MasterDeliveryConfig
    {
        /// <summary>
        /// Адрес сервера, c которым работает приложение
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// Токен для получения доступа к Master
        /// </summary>
        public string Token { get; set; }
        
        /// <summary>
        /// Идентификаторы источников, из которых будет создаваться заказ в мастер доставки
        /// </summary>
        public List<string> DeliverySources { get; set; }
        
        /// <summary>
        /// Способы оплаты, которые будут создаваться в мастер доставке
        /// </summary>
        public List<string> PaymentTypes { get; set; }
        /// <summary>
        /// Left unset, this holds the enum's zero member.
        /// </summary>
        public SendOrderInStatus SendOrderInStatus { get; set; }
    }
}
