using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Client.MasterDelivery.Enums
{
    /// <summary>
    /// Код причины отмены заказа (передаётся строкой)
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CancelCode
    {
        /// <summary>
        /// Заказ отменён службой доставки (рестораном)
        /// </summary>
        DeliveryAgencyCanceled
    }
}
