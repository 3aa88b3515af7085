// Stand-in for the maker's plug-in SDK: the steps after the plug-in's container is built.
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reflection;
using Autofac;
using Autofac.Core;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Splat;

namespace Plugin.Sdk.Extensions.Container
{
    public static class ContainerExtensions
    {
        public static IContainer SetContainerToLocator(this IContainer container, Action<IContainer> setContainer)
        {
            setContainer(container);
            return container;
        }

        /// <summary>Splat's locator, where ReactiveUI looks views and services up, hands out the container's services.</summary>
        public static IContainer SetReactiveLifetimeScope(this IContainer container)
        {
            var services = container.ComponentRegistry.Registrations
                .SelectMany(r => r.Services)
                .OfType<TypedService>()
                .Select(s => s.ServiceType)
                .Distinct();
            foreach (var service in services)
            {
                Locator.CurrentMutable.Register(() => container.Resolve(service), service);
            }
            return container;
        }

        /// <summary>Creates every registered class marked <see cref="PrecreationAttribute"/>.</summary>
        public static IContainer CreateAllWithPrecreationAttribute(this IContainer container)
        {
            var types = container.ComponentRegistry.Registrations
                .Select(r => r.Activator.LimitType)
                .Where(t => t.GetCustomAttribute<PrecreationAttribute>() != null)
                .Distinct();
            foreach (var type in types)
            {
                container.Resolve(type);
            }
            return container;
        }

        public static IContainer RunPlugin(this IContainer container, IFrontPlugin frontPlugin, CompositeDisposable subscription)
        {
            frontPlugin.Run(container, subscription);
            return container;
        }
    }
}
