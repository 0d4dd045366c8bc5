/*
 * Code-behind that joins ConfigurationView to ConfigurationViewModel through a dependency
 * property. On activation it binds the Server and Port text both ways and hands the view model's
 * ViewManager to both input controls. It also wires the continue button to SaveCommand. Each
 * binding is passed to d, so it is released when the view deactivates, and the theme is applied
 * once at construction.
 */
using System.Reactive.Disposables;
using System.Windows;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Wpf.Services;
using ReactiveUI;
using Splat;

namespace Plugin.App.Wpf.Views
{
    public partial class ConfigurationView: IViewFor<ConfigurationViewModel>
    {
        /// <summary>
        /// Backing store for both ViewModel accessors, so ReactiveUI routing and XAML see the same
        /// instance.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(nameof(ViewModel), typeof(ConfigurationViewModel),
                typeof(ConfigurationView));

        object IViewFor.ViewModel
        {
            get => ViewModel;
            // A direct cast, so assigning any other non-null type throws InvalidCastException.
            set => ViewModel = (ConfigurationViewModel) value;
        }

        public ConfigurationViewModel ViewModel
        {
            get => (ConfigurationViewModel) GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        public ConfigurationView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                /* Handle view activation and deactivation in MVVM. http://reactiveui.net/docs/handbook/view-models/ */

                /* Stream events from UI controls to methods using ReactiveCommand. http://reactiveui.net/docs/handbook/commands/ */

                /* Wire up ViewModel properties and UI control events. http://reactiveui.net/docs/handbook/data-binding/ */

                d(this.Bind(ViewModel,
                    vm => vm.Server,
                    v => v.Server.Text));
                d(this.Bind(ViewModel,
                    vm => vm.Port,
                    v => v.Port.Text));

                // Bind is two-way, so if either control replaces its ViewManager the view model's
                // value changes too.
                d(this.Bind(ViewModel,
                    vm => vm.ViewManager,
                    v => v.Server.ViewManager));
                d(this.Bind(ViewModel,
                    vm => vm.ViewManager,
                    v => v.Port.ViewManager));

                // Ties the button's click to SaveCommand and its enabled state to the command's
                // CanExecute.
                d(this.BindCommand(ViewModel,
                    vm => vm.SaveCommand,
                    v => v.ContinueButton));
            });
            
            // Applies theme resources only when a ResourceService is registered with the locator;
            // otherwise the call is skipped.
            Locator.Current.GetService<ResourceService>()?.SetTheme(Resources);
        }

    }
}
