/*
 * Starts the plugin when EntryPoint is constructed. It builds an Autofac container in a fixed
 * order: SDK and screen registrations first, then logging, services, workers, handlers, caches,
 * configurations and constants. After Build, the container is handed to the locator and reactive
 * scope, attributed types are pre-created, and the plugin is run. Every subscription made during
 * registration goes into one CompositeDisposable owned by EntryPoint. Dispose stops the plugin,
 * then disposes the container and then the subscriptions, logging each failure instead of
 * throwing. FrontPlugin supplies an empty tag set, the client registrations and empty run and stop
 * hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Autofac;
using LazyCache;
using Plugin.App.Services;
using Plugin.Sdk.Extensions.Builder;
using Plugin.Sdk.Extensions.Container;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Extensions;
using Plugin.Sdk.Wpf.Services;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Serilog;
using Serilog.Core;

namespace Plugin;

[PluginLicenseModuleId(21016318)]
public sealed class EntryPoint : IFrontPlugin
{
    /// <summary>
    /// Assigned only in the constructor; if startup throws before Build it stays null, and Dispose
    /// then catches and logs the resulting failure.
    /// </summary>
    private readonly IContainer _container;
    private readonly Plugin.Sdk.Interfaces.IFrontPlugin _frontPlugin;
    /// <summary>
    /// Created before PreBuild because PreBuild and the later registration steps add subscriptions
    /// to it.
    /// </summary>
    private readonly CompositeDisposable _subscription;

    public EntryPoint()
    {
        try
        {
            var executingAssembly = GetType().Assembly;
            System.Windows.Application.Current.Initialize();
            _subscription = new CompositeDisposable();
            _frontPlugin = new FrontPlugin();
            // AddLogger receives EntryPoint's own log methods, so SDK log output is routed to
            // PluginContext.Log; Info fills three slots and Error two.
            var builder = PreBuild(new ContainerBuilder(), executingAssembly)
                .AddLogger(() => new LoggerConfiguration(), _frontPlugin.GetTags, Error, Warn, Info, Info, Info, Error)
                .RegisterServices(executingAssembly)
                .AddAndRegisterWorkers(executingAssembly, _subscription)
                .AddAndRegisterHandlers(executingAssembly, _subscription);

            // Both caches are single instances shared across the whole container.
            builder.Register(context => new CachingService()).AsSelf().SingleInstance();
            builder.RegisterType<SdkAppCache>().As<IAppCache>().SingleInstance();
            builder = builder.AddPluginConfigurations(_frontPlugin);
            builder = builder.AddGeneralConstantsService<GeneralConstantsService>();
            _container = builder.Build();

            // AfterBuild and CreateAllWithPrecreationAttribute hand back the same container they
            // receive, so these reassignments only chain the steps.
            _container = AfterBuild(_container);

            _container = CreateAllWithPrecreationAttribute(_container)
                .RunPlugin(_frontPlugin, _subscription);
        }
        catch (Exception ex)
        {
            Error(ex.Message, ex);
        }
    }

    public IContainer CreateAllWithPrecreationAttribute(IContainer container)
    {
        var logger = container.Resolve<ILogger>();

        // Each registration's concrete type is checked for PrecreationAttribute and resolved
        // eagerly, except types named TerminalConnectionWorker. ToList forces every resolution to
        // happen before any log line is written.
        container.ComponentRegistry.Registrations
            .Select(item => item.Activator.LimitType)
            .Where(item => item.Name != "TerminalConnectionWorker")
            .Where(item => Attribute.IsDefined(item, typeof(Plugin.Sdk.Attributes.PrecreationAttribute)))
            .Select(item => container.Resolve(item))
            .ToList()
            .ForEach(item => { logger.Information("An object of type {TypeName} was pre-created automatically.", item.GetType().Name); });

        return container;
    }

    public IContainer AfterBuild(IContainer container)
    {
        // This must follow Build because it needs the finished container; views that call
        // Locator.Current for ResourceService rely on it.
        container
            .SetContainerToLocator(Plugin.Sdk.Wpf.PluginContext.SetContainer)
            .SetReactiveLifetimeScope();

        return container;
    }

    public ContainerBuilder PreBuild(ContainerBuilder builder, System.Reflection.Assembly assembly)
    {
        builder
            .AddIiko()
            .AddAndRegisterPaymentProcessors(assembly, _subscription)
            .AddAndRegisterChequeTaskProcessor(assembly, _subscription)
            .AddAndRegisterSdkServices(assembly, _subscription)
            .RegisterScreens(assembly);

        return builder;
    }

    public void Dispose()
    {
        try
        {
            // Each teardown step has its own try, so a failure in one still lets the later ones
            // run. COM object errors are logged as warnings and all others as errors.
            _frontPlugin.Stop(_container);
        }
        catch (System.Runtime.InteropServices.InvalidComObjectException coex)
        {
            Warn(coex.Message);
        }
        catch (Exception ex)
        {
            Error(ex.Message, ex);
        }

        try
        {
            _container.Dispose();
        }
        catch (System.Runtime.InteropServices.InvalidComObjectException coex)
        {
            Warn(coex.Message);
        }
        catch (Exception ex)
        {
            Error(ex.Message, ex);
        }

        try
        {
            _subscription.Dispose();
        }
        catch (System.Runtime.InteropServices.InvalidComObjectException coex)
        {
            Warn(coex.Message);
        }
        catch (Exception ex)
        {
            Error(ex.Message, ex);
        }

        // Serilog is flushed only after the container and subscriptions are gone, and the last
        // message goes to the host log through PluginContext.
        Log.CloseAndFlush();
        Info("Plugin stopped.");
    }

    public void Info(string msg)
    {
        PluginContext.Log.Info(msg);
    }

    public void Warn(string msg)
    {
        PluginContext.Log.Warn(msg);
    }

    public void Error(string msg, Exception ex)
    {
        // A null exception falls back to the message-only overload, which is how Error(string) is
        // served.
        if (ex is null)
            PluginContext.Log.Error(msg);
        else
            PluginContext.Log.Error(msg, ex);
    }

    public void Error(string msg)
    {
        Error(msg, null);
    }
}

public class FrontPlugin : Plugin.Sdk.Interfaces.IFrontPlugin
{
    public Dictionary<string, string> GetTags(IComponentContext context)
    {
        // Returns a new empty dictionary on every call, so no tags are added.
        return new Dictionary<string, string>();
    }

    /// <summary>
    /// With no lifetime given, ZendeNixConfig is fetched from ConfigurationService on every
    /// resolution. The web socket client is one shared instance; the other clients are new for each
    /// resolution.
    /// </summary>
    public void Configuration(ContainerBuilder builder)
    {
        builder
            .Register(context => context.Resolve<ConfigurationService<Clients.ZendeNix.Models.ZendeNixConfig>>().Get())
            .AsSelf();

        builder.RegisterType<Clients.ZendeNix.WebSocket.ZendeNixWebSocketClient>()
            .As<Clients.ZendeNix.WebSocket.IZendeNixWebSocketClient>()
            .SingleInstance();

        builder.RegisterType<Clients.ZendeNix.Payment.PaymentClient>()
            .As<Clients.ZendeNix.Payment.IPaymentClient>();

        builder.RegisterType<Clients.ZendeNix.Pos.PosClient>()
            .As<Clients.ZendeNix.Pos.IPosClient>();

        builder.RegisterType<Clients.ZendeNix.StaffClient.StaffClient>()
            .As<Clients.ZendeNix.StaffClient.IStaffClient>();
    }

    /// <summary>
    /// Run and Stop are empty, so EntryPoint's RunPlugin and Dispose calls add no plugin-specific
    /// work here.
    /// </summary>
    public void Run(IContainer container, CompositeDisposable subscription)
    {
    }

    public void Stop(IContainer container)
    {
    }
}
