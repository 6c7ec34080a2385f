/*
 * Supplies the base resource service with this plugin's dark and light theme dictionary paths and
 * decides between them from the DarkMode flag of the UI configuration, which is re-read on every
 * IsDarkTheme evaluation.
 */
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Services;

namespace Plugin.App.Services
{
    /// <inheritdoc />
    public class SimpleResourceService : ResourceService
    {
        /// <summary>
        /// Сервис конфигурации
        /// </summary>
        private readonly ConfigurationService<UiConfig> _config;


        /// <inheritdoc />
        protected override string DarkThemeUri { get; } = "/Plugin;component/App/Wpf/Styles/Theme.Colors.Dark.xaml";
        
        /// <inheritdoc />
        protected override string LightThemeUri { get; } = "/Plugin;component/App/Wpf/Styles/Theme.Colors.Light.xaml";


        /// <inheritdoc />
        public SimpleResourceService(ConfigurationService<UiConfig> config)
        {
            // Assigned before Load() so that IsDarkTheme, which reads through _config, has a
            // configuration if consulted during loading.
            _config = config;
            Load();
        }
        
        /// <inheritdoc />
        protected override bool IsDarkTheme => _config.Get().DarkMode;
    }
}
