using System.Collections.Generic;
using System.Reactive.Disposables;
using Autofac;

namespace Plugin.Sdk.Interfaces;

/// <summary>
/// The plugin's own part of the start: its registrations, its log tags, its run and its stop.
/// </summary>
public interface IFrontPlugin
{
    Dictionary<string, string> GetTags(IComponentContext context);

    void Configuration(ContainerBuilder builder);

    void Run(IContainer container, CompositeDisposable subscription);

    void Stop(IContainer container);
}
