/*
 * Code-behind that joins TipsView to TipsViewModel, using the same dependency-property pattern as
 * the configuration view. On activation it also copies the view model into DataContext. It feeds
 * Buttons one way into ButtonSource and binds Amount, OrderSum and TipAmount text both ways.
 * ExactAmountCommand and PayCommand are wired to their buttons, and all bindings are disposed when
 * the view deactivates.
 */
using System.Reactive.Disposables;
using System.Windows;
using Plugin.App.Services;
using Plugin.App.Wpf.ViewModels;
using ReactiveUI;
using Splat;

namespace Plugin.App.Wpf.Views
{
    public partial class TipsView: IViewFor<TipsViewModel>
    {
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register(nameof(ViewModel), typeof(TipsViewModel),
                typeof(TipsView));

        object IViewFor.ViewModel
        {
            get => ViewModel;
            // A direct cast, so assigning any other non-null type throws InvalidCastException.
            set => ViewModel = (TipsViewModel) value;
        }

        public TipsViewModel ViewModel
        {
            get => (TipsViewModel) GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        public TipsView()
        {
            InitializeComponent();

            // Besides the code bindings, DataContext follows ViewModel here, so markup bindings
            // resolve against the same object.
            this.WhenActivated(d =>
            {
                /* Handle view activation and deactivation in MVVM. http://reactiveui.net/docs/handbook/view-models/ */

                d(this.WhenAnyValue(v => v.ViewModel).BindTo(this, v => v.DataContext));
                

                /* Stream events from UI controls to methods using ReactiveCommand. http://reactiveui.net/docs/handbook/commands/ */

                /* Wire up ViewModel properties and UI control events. http://reactiveui.net/docs/handbook/data-binding/ */

                d(this.OneWayBind(ViewModel,
                    vm => vm.Buttons,
                    v => v.ButtonSource.ItemsSource));
                
                // The three amount fields bind two-way as text, so whatever the view model exposes
                // is shown and edited as a string.
                d(this.Bind(ViewModel,
                    vm => vm.Amount,
                    v => v.Amount.Text));
                d(this.Bind(ViewModel,
                    vm => vm.OrderSum,
                    v => v.OrderSum.Text));
                d(this.Bind(ViewModel,
                    vm => vm.TipAmount,
                    v => v.TipAmount.Text));

                // Each BindCommand links a button's click and enabled state to the command's
                // execute and CanExecute.
                d(this.BindCommand(ViewModel,
                    vm => vm.ExactAmountCommand,
                    v => v.ExactAmountButton));
                d(this.BindCommand(ViewModel,
                    vm => vm.PayCommand,
                    v => v.PayButton));
            });
            
            // Applies theme resources only when a ResourceService is registered with the locator.
            Locator.Current.GetService<ResourceService>()?.SetTheme(Resources);
        }
    }
}
