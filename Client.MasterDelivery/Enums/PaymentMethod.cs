using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Client.MasterDelivery.Enums
{
    /// <summary>
    /// Способ оплаты заказа (передаётся строкой)
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PaymentMethod
    {
        /// <summary>
        /// Наличные
        /// </summary>
        cash,

        /// <summary>
        /// Банковская карта через терминал
        /// </summary>
        terminal,

        /// <summary>
        /// Другой способ
        /// </summary>
        other,

        /// <summary>
        /// Карта через терминал курьера (способы оплаты, выбранные в настройках плагина)
        /// </summary>
        CardTerminal
    }
}
