using Client.MasterDelivery.Enums;

namespace Plugin.App.Models
{
    /// <summary>
    /// Вариант выбора статуса, в котором заказ передаётся в Master Delivery
    /// </summary>
    public class CheckOrderStatusToSend
    {
        /// <summary>
        /// The SendOrderInStatus value this option selects, serialized by name as created or
        /// placed.
        /// </summary>
        public SendOrderInStatus Status { get; set; }

        /// <summary>
        /// Название для экрана настроек
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Выбран
        /// </summary>
        public bool IsChecked { get; set; }
    }
}
