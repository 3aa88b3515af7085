/*
 * Entry point that the Resto Front API host creates for this plugin. The constructor builds an
 * Autofac container in one fluent chain, sharing one CompositeDisposable with workers, handlers
 * and the plugin's Run. Dispose tears down in a fixed order: it stops the plugin, disposes the
 * container, disposes the subscriptions and flushes Serilog, each in its own try block so one
 * failure does not skip later steps.
 */
using System;
using Autofac;
using Autofac.Builder;
using Autofac.Core;
using System.Reactive.Disposables;
using System.Runtime.InteropServices;
using LazyCache;
using Plugin.App.Services;
using Plugin.Sdk.Extensions.Builder;
using Plugin.Sdk.Extensions.Container;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Serilog;

namespace Plugin;

[PluginLicenseModuleId(21016318)]
public class EntryPoint : IFrontPlugin
{
    private readonly IContainer _container;
    private readonly Sdk.Interfaces.IFrontPlugin _frontPlugin;
    /// <summary>
    /// Collects subscriptions created during startup; it is disposed after the container.
    /// </summary>
    private readonly CompositeDisposable _subscription = new();

    public EntryPoint()
    {
        try
        {
            var appAssembly = System.Reflection.Assembly.GetExecutingAssembly();

            // Hooks view support to the running WPF Application before any screens are registered
            // or created.
            ViewExtensions.Initialize(System.Windows.Application.Current);

            _frontPlugin = new FrontPlugin();

            // Order matters: the locator is set only after Build, so Splat lookups in views can
            // resolve services, and RunPlugin comes last, once precreated instances exist.
            _container = IikoContext.AddIiko(new ContainerBuilder())
                .AddLogger(
                    () => new LoggerConfiguration(),
                    _frontPlugin.GetTags)
                .AddAndRegisterWorkers(appAssembly, _subscription)
                .AddAndRegisterHandlers(appAssembly, _subscription)
                .AddPluginConfigurations(_frontPlugin)
                .AddGeneralConstantsService<GeneralConstantsService>()
                .RegisterScreens(appAssembly)
                .RegisterServices(appAssembly)
                .Build(ContainerBuildOptions.None)
                .SetContainerToLocator(Sdk.Wpf.PluginContext.SetContainer)
                .SetReactiveLifetimeScope()
                .CreateAllWithPrecreationAttribute()
                .RunPlugin(_frontPlugin, _subscription);
        }
        catch (Exception ex)
        {
            // Startup errors are logged and swallowed, so _container or _frontPlugin can stay
            // null; Dispose then fails inside its catch blocks rather than crashing.
            PluginContext.Log.Error(ex.Message, ex);
        }
    }

    public void Dispose()
    {
        try
        {
            // A COM object that is already released only warrants a warning; any other exception
            // is logged as an error.
            _frontPlugin.Stop(_container);
        }
        catch (InvalidComObjectException e)
        {
            PluginContext.Log.Warn(e.Message);
        }
        catch (Exception ex)
        {
            PluginContext.Log.Error(ex.Message, ex);
        }

        try
        {
            _container.Dispose();
        }
        catch (InvalidComObjectException e)
        {
            PluginContext.Log.Warn(e.Message);
        }
        catch (Exception ex)
        {
            PluginContext.Log.Error(ex.Message, ex);
        }

        try
        {
            _subscription.Dispose();
        }
        catch (InvalidComObjectException e)
        {
            PluginContext.Log.Warn(e.Message);
        }
        catch (Exception ex)
        {
            PluginContext.Log.Error(ex.Message, ex);
        }

        // Flushing comes last so that errors logged during teardown are written.
        Serilog.Log.CloseAndFlush();
        PluginContext.Log.Info("Plugin stopped.");
    }
}
