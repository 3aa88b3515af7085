/*
 * Opens the Master Delivery settings screen. A new router window is created, and the configuration
 * view model is resolved from the Autofac scope with that window as its IScreen and the iiko view
 * manager as typed parameters. The router navigates to the view model, and the window is shown as
 * a dialog.
 */
using Autofac;
using Plugin.App.Interfaces;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using Resto.Front.Api.UI;

namespace Plugin.App.Services
{
    /// <summary>
    /// Показывает экраны плагина в окне <see cref="AppRouterScreen"/>
    /// </summary>
    public class ViewService : IViewService
    {
        private readonly ILifetimeScope _scope;

        public ViewService(ILifetimeScope scope)
        {
            _scope = scope;
        }

        public void ShowConfiguration(IViewManager viewManager)
        {
            var screen = new AppRouterScreen();
            var viewModel = _scope.Resolve<MasterDeliveryConfigurationViewModel>(
                TypedParameter.From<IScreen>(screen),
                TypedParameter.From(viewManager));

            // ReactiveCommand.Execute returns a cold observable, so the empty Subscribe is what
            // actually runs the navigation before the window opens.
            screen.Router.Navigate.Execute(viewModel).Subscribe();
            screen.View.ShowDialog();
        }
    }
}
