using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Client.MasterDelivery.Enums
{
    /// <summary>
    /// В каком статусе доставочного заказа iiko передавать его в Master Delivery
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SendOrderInStatus
    {
        /// <summary>
        /// Заказ создан
        /// </summary>
        created,

        /// <summary>
        /// Блюда заказа переданы на кухню
        /// </summary>
        placed
    }
}
