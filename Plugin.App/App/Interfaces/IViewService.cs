using Resto.Front.Api.UI;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Экраны плагина
    /// </summary>
    public interface IViewService
    {
        /// <summary>
        /// Показать экран настроек Master Delivery
        /// </summary>
        void ShowConfiguration(IViewManager viewManager);
    }
}
