/*
 * Is the base for a service that chooses a dark or light resource dictionary from relative URIs,
 * based on the subclass's theme flag. Load must run before SetTheme, which merges the chosen
 * dictionary into the resources it is given.
 */
using System;
using System.Windows;

namespace Plugin.Sdk.Wpf.Services
{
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
            resources.MergedDictionaries.Add(_theme);
        }
    }
}
