/*
 * Configures the SDK WPF resource service with the dark and light theme colour dictionaries,
 * reports IsDarkTheme as false and calls Load when the service is constructed.
 */
using System.Windows;
using Plugin.Sdk.Wpf.Services;

namespace Plugin.App.Services {
    public class ResourceService : Sdk.Wpf.Services.ResourceService {
        protected override string DarkThemeUri  => "/Plugin.Sdk.Wpf;component/Styles/theme.colors.dark.xaml";
        protected override string LightThemeUri => "/Plugin.Sdk.Wpf;component/Styles/theme.colors.light.xaml";
        public ResourceService() {
            Load();
        }
        protected override bool IsDarkTheme => false;
    }
}
