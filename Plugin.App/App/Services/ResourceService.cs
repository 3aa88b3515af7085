using System.Windows;
using Plugin.Sdk.Wpf.Extensions;

namespace Plugin.App.Services
{
    /// <summary>
    /// Ресурсы оформления для экранов плагина
    /// </summary>
    public class ResourceService
    {
        /// <summary>
        /// Добавляет в ресурсы экрана тему приложения iikoFront, с которым инициализирован SDK
        /// </summary>
        public void SetTheme(ResourceDictionary resources)
        {
            // Without an initialized SDK application there is no theme to merge, so the screen
            // keeps only its own resources.
            if (ViewExtensions.Application != null)
            {
                resources.MergedDictionaries.Add(ViewExtensions.Application.Resources);
            }
        }
    }
}
