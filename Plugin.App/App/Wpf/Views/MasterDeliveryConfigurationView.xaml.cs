/*
 * Code-behind for a WPF user control that edits the delivery settings held by its view model. Once
 * the view is activated, it two-way binds the server, token and delivery-source text fields, along
 * with each field's ViewManager. It also one-way binds three lists and wires three buttons to view
 * model commands. After the XAML loads, the constructor applies theme resources from a
 * ResourceService resolved through the Splat locator.
 */
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using Plugin.App.Services;
using Plugin.App.Wpf.ViewModels;
using ReactiveUI;
using Splat;

namespace Plugin.App.Wpf.Views;

public partial class MasterDeliveryConfigurationView : UserControl, IViewFor<MasterDeliveryConfigurationViewModel>
{
    #region Dependency Properties

    /// <summary>
    /// Backed by a dependency property so that WhenAnyValue can observe reassignments and copy them
    /// into DataContext.
    /// </summary>
    public MasterDeliveryConfigurationViewModel ViewModel
    {
        get => (MasterDeliveryConfigurationViewModel)GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    /// <summary>
    /// The non-generic interface setter casts its value, so assigning an object of another type
    /// throws InvalidCastException.
    /// </summary>
    object IViewFor.ViewModel
    {
        get => ViewModel;
        set => ViewModel = (MasterDeliveryConfigurationViewModel)value;
    }

    public static readonly DependencyProperty ViewModelProperty =
        DependencyProperty.Register(nameof(ViewModel), typeof(MasterDeliveryConfigurationViewModel),
            typeof(MasterDeliveryConfigurationView));

    #endregion

    public MasterDeliveryConfigurationView()
    {
        InitializeComponent();

        // Bindings exist only while the view is active; DisposeWith removes them on deactivation,
        // and they are rebuilt on the next activation.
        this.WhenActivated(disposable =>
        {
            // Mirrors ViewModel into DataContext so that XAML bindings target the same object as
            // these code-behind bindings.
            this.WhenAnyValue(v => v.ViewModel)
                .BindTo(this, v => v.DataContext)
                .DisposeWith(disposable);

            this.Bind(ViewModel, vm => vm.Server, v => v.ServerInput.Text)
                .DisposeWith(disposable);

            this.Bind(ViewModel, vm => vm.Token, v => v.Token.Text)
                .DisposeWith(disposable);

            this.Bind(ViewModel, vm => vm.DeliverySource, v => v.DeliverySource.Text)
                .DisposeWith(disposable);

            // The same ViewModel.ViewManager goes into all three input controls; because the
            // binding is two-way, a control that changes it writes the new value back.
            this.Bind(ViewModel,
                    vm => vm.ViewManager,
                    v => v.ServerInput.ViewManager)
                .DisposeWith(disposable);

            this.Bind(ViewModel,
                    vm => vm.ViewManager,
                    v => v.Token.ViewManager)
                .DisposeWith(disposable);

            this.Bind(ViewModel,
                    vm => vm.ViewManager,
                    v => v.DeliverySource.ViewManager)
                .DisposeWith(disposable);

            // One-way bindings: these lists only flow from the view model into the view.
            this.OneWayBind(ViewModel, vm => vm.CheckOrderStatusToSends, v => v.CheckStatusOrderToSend.ItemsSource)
                .DisposeWith(disposable);

            this.OneWayBind(ViewModel, vm => vm.DeliveryOrderSource, v => v.DeliverySourceList.ItemsSource)
                .DisposeWith(disposable);

            this.OneWayBind(ViewModel, vm => vm.PaymentTypes, v => v.PaymentTypesList.ItemsSource)
                .DisposeWith(disposable);

            // BindCommand runs the command on click and ties each button's enabled state to the
            // command's ability to execute.
            this.BindCommand(ViewModel, vm => vm.SaveCommand, v => v.SaveButton).DisposeWith(disposable);

            this.BindCommand(ViewModel, vm => vm.CloseCommand, v => v.CloseButton).DisposeWith(disposable);

            this.BindCommand(ViewModel, vm => vm.AddDeliverySourceCommand, v => v.AddDeliverySourceButton)
                .DisposeWith(disposable);
        });

        // Обрати внимание тут для загрузки тем
        Splat.Locator.Current?.GetService<ResourceService>()?.SetTheme(Resources);
    }
}
