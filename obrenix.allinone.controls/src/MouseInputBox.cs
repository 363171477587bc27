/*
 * Records a mouse button in two steps. The first press selects the box, takes keyboard focus and
 * highlights the border. While selected, a button press or a wheel turn stores its number in
 * MouseButton and shows the name EnumUtility gives for its HidKey. Losing focus ends the selection
 * and restores the theme border.
 */
using obrenix.allinone.common.Enum;
using obrenix.allinone.common.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace obrenix.allinone.controls
{
    /// <summary>
    /// Takes a mouse button: a click selects the box, the next press names the button. MouseButton
    /// holds the number HidKeyMap.MouseButtonToHidKey maps; 5 and 6 are the wheel, 7 and 8 the
    /// tilt that the page sets.
    /// </summary>
    public class MouseInputBox : UserControl
    {
        private readonly Border _border = new() { BorderThickness = new Thickness(1) };
        private readonly TextBlock _text = new() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };

        public MouseInputBox()
        {
            _border.Child = _text;
            _border.Background = Brushes.Transparent;
            _border.SetResourceReference(Border.BorderBrushProperty, "AppTextColor");
            Content = _border;
            // Without this, Keyboard.Focus fails and OnLostFocus never runs to end the selection.
            Focusable = true;
        }

        public bool IsSelected { get; private set; }

        public int MouseButton { get; set; }

        public void SetText(string text)
        {
            _text.Text = text;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (!IsSelected)
            {
                IsSelected = true;
                Keyboard.Focus(this);
                // This one-time lookup replaces the resource reference, which is why OnLostFocus
                // sets the reference again.
                _border.BorderBrush = (SolidColorBrush)Application.Current.FindResource("AppPrimaryColor");
                return;
            }
            // The MouseButton enum runs Left 0, Middle 1, Right 2, XButton1 3 and XButton2 4, the
            // same numbers MouseButtonToHidKey takes; a right press stores 2 and shows the name of
            // key_r_button.
            SetButton((int)e.ChangedButton);
            e.Handled = true;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!IsSelected) return;
            // A positive delta is a turn up and stores 5; any other delta, zero included, stores
            // 6.
            SetButton(e.Delta > 0 ? 5 : 6);
            e.Handled = true;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            IsSelected = false;
            _border.SetResourceReference(Border.BorderBrushProperty, "AppTextColor");
        }

        private void SetButton(int button)
        {
            MouseButton = button;
            SetText(EnumUtility.GetName(HidKeyMap.MouseButtonToHidKey(button)));
        }
    }
}
