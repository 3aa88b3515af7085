/*
 * Supplies this plugin's container registrations and its startup action. Configuration registers a
 * cache, the delivery config, an order stack service, a view service and the delivery client
 * module. Run adds a "Master Delivery" entry to the plugins menu that opens the configuration
 * view. Stop does nothing, and GetTags returns an empty dictionary.
 */
using Autofac;
using LazyCache;
using Plugin.App.Interfaces;
using Plugin.App.Services;
using Client.MasterDelivery;
using Client.MasterDelivery.Models;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using System.Reactive.Disposables;

namespace Plugin;

public class FrontPlugin : Sdk.Interfaces.IFrontPlugin
{
    public void Configuration(ContainerBuilder builder)
    {
        builder.Register(_ => new CachingService()).As<IAppCache>().SingleInstance();
        
        // Not a singleton: each resolution calls Get() again, so consumers receive the config as
        // currently stored.
        builder.Register(ctx => ctx.Resolve<BaseConfigurationService<MasterDeliveryConfig>>()?.Get())
            .AsSelf();

        builder.RegisterType<MDOrderStackService>()
            .As<IMDOrderStackService>()
            .SingleInstance();

        builder.RegisterType<ViewService>()
            .As<IViewService>();

        builder.RegisterModule<MasterDeliveryClientModule>();
    }

    public void Run(IContainer container, CompositeDisposable subscription)
    {
        // IViewService is resolved on each click, so every click gets a new ViewService; the menu
        // button is removed when the subscription is disposed.
        container.Resolve<IPluginIntegrationService>()
            .AddButtonToPluginsMenu("Master Delivery", viewManager => container.Resolve<IViewService>().ShowConfiguration(viewManager))
            .DisposeWith(subscription);
    }

    public void Stop(IContainer container)
    {

    }

    public Dictionary<string, string> GetTags(IComponentContext context)
    {
        return new Dictionary<string, string>();
    }
}
