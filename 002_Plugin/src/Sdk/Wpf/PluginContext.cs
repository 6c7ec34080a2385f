using Autofac;

namespace Plugin.Sdk.Wpf;

/// <summary>
/// The plugin's built container, for code the host or WPF creates outside it.
/// </summary>
public static class PluginContext
{
    public static IContainer? Container { get; private set; }

    public static void SetContainer(IContainer container)
    {
        Container = container;
    }
}
