using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using Autofac;
using Autofac.Core;
using ReactiveUI;
using Splat;

namespace Plugin.Sdk.Wpf.Extensions;

public static class WpfExtensions
{
    /// <summary>
    /// Makes sure the process has a WPF application, which the views and their pack URIs need.
    /// </summary>
    public static void Initialize(this Application? application)
    {
        if (application is null)
            _ = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
    }

    /// <summary>
    /// Hands the container on, and lets the locator (Locator.Current) resolve every service it holds.
    /// </summary>
    public static IContainer SetContainerToLocator(this IContainer container, Action<IContainer> setContainer)
    {
        setContainer(container);
        foreach (var service in container.ComponentRegistry.Registrations.SelectMany(r => r.Services).OfType<TypedService>())
            Locator.CurrentMutable.Register(() => container.Resolve(service.ServiceType), service.ServiceType);
        return container;
    }

    /// <summary>
    /// Each view as the IViewFor of its view model, and each view model as itself.
    /// </summary>
    public static ContainerBuilder RegisterScreens(this ContainerBuilder builder, Assembly assembly)
    {
        builder.RegisterAssemblyTypes(assembly).AsClosedTypesOf(typeof(IViewFor<>));
        builder.RegisterAssemblyTypes(assembly).Where(type => type.Name.EndsWith("ViewModel")).AsSelf();
        return builder;
    }
}
