/*
 * Shows a modal message window with a single button that closes it. The work is sent to
 * Application.Current's dispatcher with Invoke, so it can be called from any thread. Because
 * Invoke is synchronous and the dialog is modal, the caller blocks until the user closes the
 * window.
 */
using System.Windows;
using System.Windows.Controls;
using Plugin.Sdk.Wpf.Interfaces;

namespace Plugin.Sdk.Wpf.Services
{
    public class DialogService : IDialogService
    {
        public void ShowNotification(string title, string message, string buttonText)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var window = new Window
                {
                    Title = title,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                };
                var button = new Button { Content = buttonText };
                button.Click += (_, _) => window.Close();
                window.Content = new StackPanel
                {
                    Children = { new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 480 }, button },
                };
                window.ShowDialog();
            });
        }
    }
}
