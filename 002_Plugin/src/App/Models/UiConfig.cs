namespace Plugin.App.Models;

/// <summary>
/// Настройки интерфейса (UiConfig.json)
/// </summary>
public class UiConfig
{
    /// <summary>
    /// Тёмная тема
    /// </summary>
    public bool DarkMode { get; set; }
}
