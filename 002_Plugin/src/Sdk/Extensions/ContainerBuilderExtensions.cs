using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reflection;
using Autofac;
using Plugin.Sdk.Logging;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Services;
using Resto.Front.Api;
using Serilog;

namespace Plugin.Sdk.Extensions.Builder;

/// <summary>
/// The registrations of the plugin's start, chained on one builder.
/// </summary>
public static class ContainerBuilderExtensions
{
    /// <summary>
    /// The host's services that the plugin's registrations use.
    /// </summary>
    public static ContainerBuilder AddIiko(this ContainerBuilder builder)
    {
        builder.RegisterInstance(PluginContext.Operations).As<IOperationService>();
        return builder;
    }

    /// <summary>
    /// Each payment processor of the assembly is created with the container and registered with the host
    /// until the plugin stops.
    /// </summary>
    public static ContainerBuilder AddAndRegisterPaymentProcessors(this ContainerBuilder builder, Assembly assembly, CompositeDisposable subscription)
    {
        return builder.AddAndRegister(assembly, type => typeof(IPaymentProcessor).IsAssignableFrom(type),
            (scope, processor) => subscription.Add(scope.Resolve<IOperationService>().RegisterPaymentSystem((IPaymentProcessor)processor)));
    }

    public static ContainerBuilder AddAndRegisterChequeTaskProcessor(this ContainerBuilder builder, Assembly assembly, CompositeDisposable subscription)
    {
        return builder.AddAndRegister(assembly, type => type.Name.EndsWith("ChequeTaskProcessor"));
    }

    public static ContainerBuilder AddAndRegisterWorkers(this ContainerBuilder builder, Assembly assembly, CompositeDisposable subscription)
    {
        return builder.AddAndRegister(assembly, type => type.Name.EndsWith("Worker"));
    }

    public static ContainerBuilder AddAndRegisterHandlers(this ContainerBuilder builder, Assembly assembly, CompositeDisposable subscription)
    {
        return builder.AddAndRegister(assembly, type => type.Name.EndsWith("Handler"));
    }

    /// <summary>
    /// The assembly's implementations of the SDK's own services stand for them.
    /// </summary>
    public static ContainerBuilder AddAndRegisterSdkServices(this ContainerBuilder builder, Assembly assembly, CompositeDisposable subscription)
    {
        builder.RegisterAssemblyTypes(assembly).Where(type => type.IsSubclassOf(typeof(ResourceService))).As<ResourceService>().SingleInstance();
        return builder;
    }

    public static ContainerBuilder RegisterServices(this ContainerBuilder builder, Assembly assembly)
    {
        builder.RegisterAssemblyTypes(assembly).Where(type => type.Namespace?.EndsWith(".Services") == true && type.Name.EndsWith("Service")).AsSelf();
        return builder;
    }

    /// <summary>
    /// The Serilog logger of the plugin: each event goes to the host's log method of its level, tagged
    /// with the plugin's tags.
    /// </summary>
    public static ContainerBuilder AddLogger(this ContainerBuilder builder, Func<LoggerConfiguration> configuration,
        Func<IComponentContext, Dictionary<string, string>> getTags, Action<string, Exception> error, Action<string> warning,
        Action<string> information, Action<string> debug, Action<string> verbose, Action<string, Exception> fatal)
    {
        builder.Register(context => Log.Logger = configuration()
                .WriteTo.Sink(new FrontLogSink(getTags(context), error, warning, information, debug, verbose, fatal))
                .CreateLogger())
            .As<ILogger>()
            .SingleInstance();
        return builder;
    }

    public static ContainerBuilder AddPluginConfigurations(this ContainerBuilder builder, Interfaces.IFrontPlugin frontPlugin)
    {
        builder.RegisterGeneric(typeof(ConfigurationService<>)).AsSelf().SingleInstance();
        frontPlugin.Configuration(builder);
        return builder;
    }

    public static ContainerBuilder AddGeneralConstantsService<T>(this ContainerBuilder builder) where T : class
    {
        builder.RegisterType<T>().AsSelf().SingleInstance();
        return builder;
    }

    /// <summary>
    /// Registers the assembly's classes of one kind as single instances, created when the container is
    /// built and then handed to register.
    /// </summary>
    private static ContainerBuilder AddAndRegister(this ContainerBuilder builder, Assembly assembly, Func<Type, bool> kind,
        Action<ILifetimeScope, object>? register = null)
    {
        var types = assembly.GetTypes().Where(type => type.IsClass && !type.IsAbstract && kind(type)).ToList();
        types.ForEach(type => builder.RegisterType(type).AsSelf().AsImplementedInterfaces().SingleInstance());
        builder.RegisterBuildCallback(scope => types.ForEach(type => register?.Invoke(scope, scope.Resolve(type))));
        return builder;
    }
}
