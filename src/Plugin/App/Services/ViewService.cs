/*
 * Opens a view model's dialog on the WPF dispatcher thread. Each call makes a new AppRouterScreen
 * and resolves the view model from the Autofac scope, passing that screen as IScreen plus one
 * extra typed argument (the view manager or the order). It then navigates the router to the view
 * model and shows the screen's view modally.
 */
using System;
using System.Windows;
using Autofac;
using Autofac.Core;
using Plugin.App.Interfaces;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Plugin.App.Services {
    public class ViewService : IViewService {
        private readonly ILifetimeScope _scope;

        public ViewService(ILifetimeScope scope) {
            _scope = scope;
        }

        public void ShowConfiguration(IViewManager viewManager) {
            Show<ConfigurationViewModel>(new TypedParameter(typeof(IViewManager), viewManager));
        }

        public void ShowTips(IOrder order) {
            Show<TipsViewModel>(new TypedParameter(typeof(IOrder), order));
        }

        private void Show<TViewModel>(Parameter parameter) where TViewModel : IRoutableViewModel {
            // Invoke blocks the caller until the modal dialog closes.
            Application.Current.Dispatcher.Invoke(() => {
                var screen    = new AppRouterScreen();
                var viewModel = _scope.Resolve<TViewModel>(new TypedParameter(typeof(IScreen), screen), parameter);
                screen.Router.Navigate.Execute(viewModel).Subscribe();
                screen.View.ShowDialog();
            });
        }
    }
}
