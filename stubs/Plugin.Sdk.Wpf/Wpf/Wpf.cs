// Stand-in for the maker's plug-in SDK: its WPF side (the container for views, the host application,
// dialogs and the routed window). WPF does not run under Mono; this compiles here and runs on Windows.
using System;
using System.Windows;
using Autofac;
using ReactiveUI;

namespace Plugin.Sdk.Wpf
{
    /// <summary>The plug-in's container, for view models that look services up themselves.</summary>
    public static class PluginContext
    {
        public static IContainer Container { get; private set; }

        public static void SetContainer(IContainer container) => Container = container;
    }

    public class DialogService : Interfaces.IDialogService
    {
        public void ShowNotification(string title, string message, string buttonText) =>
            Application.Current?.Dispatcher.Invoke(() => MessageBox.Show(message, title, MessageBoxButton.OK));
    }
}

namespace Plugin.Sdk.Wpf.Interfaces
{
    public interface IDialogService
    {
        void ShowNotification(string title, string message, string buttonText);
    }
}

namespace Plugin.Sdk.Wpf.Extensions
{
    public static class ViewExtensions
    {
        /// <summary>The host application whose resources (theme) the plug-in's views take.</summary>
        public static Application Application { get; private set; }

        /// <summary>Takes iikoFront's application and registers ReactiveUI's WPF support for the plug-in's views.</summary>
        public static void Initialize(Application application)
        {
            Application = application;
            ReactiveUI.Wpf.WpfSupport.Register(application);
        }
    }
}

namespace Plugin.Sdk.Wpf.ViewModels
{
    /// <summary>A window that shows the view of the view model that its router is on.</summary>
    public class AppRouterScreen : IScreen
    {
        public AppRouterScreen()
        {
            View = new Window { Width = 900, Height = 600, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            Router.CurrentViewModel.Subscribe(viewModel => View.Dispatcher.Invoke(() =>
            {
                var view = viewModel == null ? null : ViewLocator.Current.ResolveView(viewModel);
                if (view != null)
                {
                    view.ViewModel = viewModel;
                }
                View.Content = view;
            }));
        }

        public RoutingState Router { get; } = new RoutingState();

        public Window View { get; }
    }
}
