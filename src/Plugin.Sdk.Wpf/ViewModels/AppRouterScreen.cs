/*
 * Hosts ReactiveUI routing in one auto-sized, centred window. On every change of the router's
 * current view model, the located view receives that view model and becomes the window's content.
 * When no view is found, or the navigation stack is empty, the content is cleared. Because a
 * Window is created in the constructor, construction must happen on a WPF STA thread.
 */
using System;
using System.Windows;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.ViewModels
{
    public class AppRouterScreen : ReactiveObject, IScreen
    {
        public AppRouterScreen()
        {
            View = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };
            Router.CurrentViewModel.Subscribe(viewModel =>
            {
                var view = viewModel is null ? null : ViewLocator.Current.ResolveView(viewModel);
                if (view is not null)
                {
                    view.ViewModel = viewModel;
                }

                View.Content = view;
            });
        }

        public RoutingState Router { get; } = new RoutingState();

        public Window View { get; }
    }
}
