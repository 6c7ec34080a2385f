using System;
using System.Windows;

namespace Plugin.Sdk.Wpf.Services;

/// <summary>
/// The plugin's theme: the dark or the light dictionary, merged into each view's resources.
/// </summary>
public abstract class ResourceService
{
    private ResourceDictionary? _theme;

    protected abstract string DarkThemeUri { get; }

    protected abstract string LightThemeUri { get; }

    protected abstract bool IsDarkTheme { get; }

    protected void Load()
    {
        _theme = new ResourceDictionary { Source = new Uri(IsDarkTheme ? DarkThemeUri : LightThemeUri, UriKind.Relative) };
    }

    public void SetTheme(ResourceDictionary resources)
    {
        if (_theme != null)
            resources.MergedDictionaries.Add(_theme);
    }
}
