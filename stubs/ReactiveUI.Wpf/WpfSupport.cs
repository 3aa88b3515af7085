// Stand-in for ReactiveUI.WPF: activation of WPF views, observing dependency properties for bindings,
// and RxApp.MainThreadScheduler on the WPF application's dispatcher. WPF does not run under Mono; this runs on Windows.
using System;
using System.ComponentModel;
using Expression = System.Linq.Expressions.Expression;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows;
using Splat;

namespace ReactiveUI.Wpf
{
    public static class WpfSupport
    {
        /// <summary>Registers the WPF support with ReactiveUI for the views of this application.</summary>
        public static void Register(Application application)
        {
            RxApp.MainThreadScheduler = new DispatcherScheduler(application.Dispatcher);
            Locator.CurrentMutable.RegisterConstant(new ActivationForViewFetcher(), typeof(IActivationForViewFetcher));
            Locator.CurrentMutable.RegisterConstant(new DependencyObjectObservableForProperty(), typeof(ICreatesObservableForProperty));
        }
    }

    /// <summary>A FrameworkElement is activated when it is loaded and deactivated when it is unloaded.</summary>
    public class ActivationForViewFetcher : IActivationForViewFetcher
    {
        public int GetAffinityForView(Type view) => typeof(FrameworkElement).IsAssignableFrom(view) ? 10 : 0;

        public IObservable<bool> GetActivationForView(IActivatableView view)
        {
            var element = (FrameworkElement)view;
            var loaded = Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(h => element.Loaded += h, h => element.Loaded -= h);
            var unloaded = Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(h => element.Unloaded += h, h => element.Unloaded -= h);
            return loaded.Select(_ => true).Merge(unloaded.Select(_ => false)).DistinctUntilChanged();
        }
    }

    /// <summary>Changes of a dependency property (the static field "{Name}Property" of the type).</summary>
    public class DependencyObjectObservableForProperty : ICreatesObservableForProperty
    {
        public int GetAffinityForObject(Type type, string propertyName, bool beforeChanged = false) =>
            !beforeChanged && FindProperty(type, propertyName) != null ? 4 : 0;

        public IObservable<IObservedChange<object, object>> GetNotificationForProperty(object sender, Expression expression,
            string propertyName, bool beforeChanged = false, bool suppressWarnings = false)
        {
            var descriptor = DependencyPropertyDescriptor.FromProperty(FindProperty(sender.GetType(), propertyName), sender.GetType());
            return Observable.Create<IObservedChange<object, object>>(observer =>
            {
                EventHandler changed = (_, _) => observer.OnNext(new ObservedChange<object, object>(sender, expression, default));
                descriptor.AddValueChanged(sender, changed);
                return Disposable.Create(() => descriptor.RemoveValueChanged(sender, changed));
            });
        }

        private static DependencyProperty FindProperty(Type type, string propertyName) =>
            typeof(DependencyObject).IsAssignableFrom(type)
                ? type.GetField(propertyName + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as DependencyProperty
                : null;
    }
}
