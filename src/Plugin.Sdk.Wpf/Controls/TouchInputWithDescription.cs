/*
 * A TextBox that opens the host's on-screen keyboard through the bound IViewManager when a mouse
 * button or a touch is released. The keyboard is titled with Name and seeded with Text; a null
 * result, which also comes when no ViewManager is set, leaves Text as it is.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Resto.Front.Api.UI;

namespace Plugin.Sdk.Wpf.Controls
{
    public class TouchInputWithDescription : TextBox
    {
        public static readonly DependencyProperty ViewManagerProperty =
            DependencyProperty.Register(nameof(ViewManager), typeof(IViewManager), typeof(TouchInputWithDescription));

        public IViewManager? ViewManager
        {
            get => (IViewManager?)GetValue(ViewManagerProperty);
            set => SetValue(ViewManagerProperty, value);
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            ShowKeyboard();
        }

        protected override void OnPreviewTouchUp(TouchEventArgs e)
        {
            base.OnPreviewTouchUp(e);
            // Handling the touch stops WPF from promoting it to mouse events, which would open the
            // keyboard again.
            e.Handled = true;
            ShowKeyboard();
        }

        private void ShowKeyboard()
        {
            var text = ViewManager?.ShowKeyboard(Name, Text, false);
            if (text is not null)
            {
                Text = text;
            }
        }
    }
}
