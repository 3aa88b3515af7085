using Newtonsoft.Json;

namespace Client.MasterDelivery.Models.Order
{
    /// <summary>
    /// Optional attributes nested under delivery.attributes. Each applies only to some orders, so
    /// unset ones stay null and ToJson leaves them out.
    /// </summary>
    public class Attributes
    {
        /// <summary>
        /// Короткий код
        /// </summary>
        [JsonProperty("short_code")]
        public string ShortCode { get; set; }
        
        /// <summary>
        /// Пин код (для доставок к другу)
        /// </summary>
        [JsonProperty("pin_code")]
        public string PinCode { get; set; }
        
        /// <summary>
        /// Тип приложения (для оплаты через QR-код)
        /// </summary>
        [JsonProperty("channel")]
        public string Channel { get; set; }
        
        /// <summary>
        /// Номер банковской транзакции (для оплаты через QR-код)
        /// </summary>
        [JsonProperty("bank_transaction_id")]
        public string BankTransactionId { get; set; }
    }
}
