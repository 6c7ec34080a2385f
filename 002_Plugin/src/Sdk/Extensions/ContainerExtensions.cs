using System.Reactive.Disposables;
using Autofac;
using Plugin.Sdk.Interfaces;
using ReactiveUI;
using Splat;

namespace Plugin.Sdk.Extensions.Container;

public static class ContainerExtensions
{
    /// <summary>
    /// ReactiveUI's own services (the views' activation, its schedulers) join the locator that resolves
    /// from the container, before any view is made.
    /// </summary>
    public static IContainer SetReactiveLifetimeScope(this IContainer container)
    {
        Locator.CurrentMutable.InitializeReactiveUI();
        return container;
    }

    public static IContainer RunPlugin(this IContainer container, IFrontPlugin frontPlugin, CompositeDisposable subscription)
    {
        frontPlugin.Run(container, subscription);
        return container;
    }
}
