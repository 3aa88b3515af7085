// Stand-in for the maker's plug-in SDK: the steps that fill the plug-in's container.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reflection;
using Autofac;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Interfaces;
using ReactiveUI;
using Serilog;

namespace Plugin.Sdk.Extensions.Builder
{
    public static class ContainerBuilderExtensions
    {
        /// <summary>Serilog <see cref="ILogger"/> (also <see cref="Log.Logger"/>) writing to the console, enriched with the plug-in's tags.</summary>
        public static ContainerBuilder AddLogger(this ContainerBuilder builder, Func<LoggerConfiguration> configuration,
            Func<IComponentContext, Dictionary<string, string>> tags)
        {
            builder.Register(ctx =>
            {
                var config = configuration();
                foreach (var tag in tags(ctx))
                {
                    config.Enrich.WithProperty(tag.Key, tag.Value);
                }
                return Log.Logger = config.WriteTo.Console().CreateLogger();
            }).As<ILogger>().SingleInstance();
            return builder;
        }

        /// <summary>Each <see cref="IWorker"/> of the assembly, one instance, disposed with the subscription.</summary>
        public static ContainerBuilder AddAndRegisterWorkers(this ContainerBuilder builder, Assembly assembly, CompositeDisposable subscription) =>
            builder.RegisterDisposables(assembly.LoadableTypes().Where(t => typeof(IWorker).IsAssignableFrom(t)), subscription);

        /// <summary>Each class of the assembly's *.Handlers namespaces, one instance, disposed with the subscription.</summary>
        public static ContainerBuilder AddAndRegisterHandlers(this ContainerBuilder builder, Assembly assembly, CompositeDisposable subscription) =>
            builder.RegisterDisposables(assembly.LoadableTypes().Where(t => t.Namespace?.EndsWith(".Handlers") == true), subscription);

        public static ContainerBuilder AddPluginConfigurations(this ContainerBuilder builder, IFrontPlugin frontPlugin)
        {
            frontPlugin.Configuration(builder);
            return builder;
        }

        public static ContainerBuilder AddGeneralConstantsService<T>(this ContainerBuilder builder) where T : IGeneralConstantsService
        {
            builder.RegisterType<T>().As<IGeneralConstantsService>().SingleInstance();
            return builder;
        }

        /// <summary>The assembly's view models and views (as IViewFor of their view model), and the SDK's dialogs.</summary>
        public static ContainerBuilder RegisterScreens(this ContainerBuilder builder, Assembly assembly)
        {
            var types = assembly.LoadableTypes().ToList();
            builder.RegisterTypes(types.Where(t => typeof(IRoutableViewModel).IsAssignableFrom(t)).ToArray()).AsSelf();
            builder.RegisterTypes(types.ToArray()).AsClosedTypesOf(typeof(IViewFor<>));
            builder.RegisterType<Wpf.DialogService>().As<IDialogService>().SingleInstance();
            return builder;
        }

        /// <summary>
        /// The classes of the assembly's *.Services namespaces, one instance each, as themselves, their interfaces
        /// and, for settings, their <see cref="BaseConfigurationService{T}"/>; what the plug-in registered itself is kept.
        /// </summary>
        public static ContainerBuilder RegisterServices(this ContainerBuilder builder, Assembly assembly)
        {
            foreach (var type in assembly.LoadableTypes().Where(t => t.Namespace?.EndsWith(".Services") == true))
            {
                var registration = builder.RegisterType(type).AsSelf().AsImplementedInterfaces().SingleInstance().PreserveExistingDefaults();
                if (type.BaseType is { IsGenericType: true } baseType && baseType.GetGenericTypeDefinition() == typeof(BaseConfigurationService<>))
                {
                    registration.As(baseType);
                }
            }
            return builder;
        }

        private static ContainerBuilder RegisterDisposables(this ContainerBuilder builder, IEnumerable<Type> types, CompositeDisposable subscription)
        {
            builder.RegisterTypes(types.ToArray())
                .AsSelf()
                .AsImplementedInterfaces()
                .SingleInstance()
                .OnActivated(e => (e.Instance as IDisposable)?.DisposeWith(subscription));
            return builder;
        }

        /// <summary>
        /// Public classes of the assembly that can be loaded (under Mono the WPF views cannot).
        /// </summary>
        private static IEnumerable<Type> LoadableTypes(this Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types;
            }
            return types.Where(t => t != null && t.IsPublic && t.IsClass && !t.IsAbstract);
        }
    }
}
