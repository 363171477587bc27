/*
 * Text block that switches its foreground between a default and a hover brush as a mouse or touch
 * enters or leaves it, or when SetHover is called. Each path stores the chosen brush in TextColor
 * and then sets IsHover. Only the IsHover change callback and the Loaded handler copy TextColor
 * into Foreground. Default brushes come from application resources, and Loaded reapplies the
 * default colour and size once XAML values are set.
 */
using obrenix.allinone.interfaces;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace obrenix.allinone.controls
{
    public class HoverEffectText : TextBlock, IHoverableControl
    {
        /// <summary>
        /// Read once, when the type is first used. Application.Current must exist and both resource
        /// keys must resolve, or FindResource throws and the type fails to initialise.
        /// </summary>
        private static readonly SolidColorBrush DEFAULT_TEXT_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppTextColor");
        private static readonly SolidColorBrush HOVER_TEXT_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppTextSelectColor");

        private static readonly double DEFAULT_FONT_SIZE = 14;
        /// <summary>
        /// Its callback repaints only when the value actually changes, so setting IsHover to the
        /// value it already holds leaves Foreground untouched.
        /// </summary>
        public static readonly DependencyProperty IsHoverProperty = DependencyProperty.Register(nameof(IsHover), typeof(bool), typeof(HoverEffectText), new PropertyMetadata(false, OnHoverStatusChanged));
        public static readonly DependencyProperty DefaultTextSizeProperty = DependencyProperty.Register(nameof(DefaultTextSize), typeof(double), typeof(HoverEffectText), new PropertyMetadata(DEFAULT_FONT_SIZE));
        public static readonly DependencyProperty DefaultTextColorProperty = DependencyProperty.Register(nameof(DefaultTextColor), typeof(SolidColorBrush), typeof(HoverEffectText), new PropertyMetadata(DEFAULT_TEXT_BRUSH));
        public static readonly DependencyProperty HoverTextColorProperty = DependencyProperty.Register(nameof(HoverTextColor), typeof(SolidColorBrush), typeof(HoverEffectText), new PropertyMetadata(HOVER_TEXT_BRUSH));
        public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register(nameof(TextColor), typeof(SolidColorBrush), typeof(HoverEffectText), new PropertyMetadata(DEFAULT_TEXT_BRUSH));

        public HoverEffectText()
        {
            // Runs before XAML attributes are applied, so these are still the metadata defaults.
            Foreground = DefaultTextColor;
            FontSize = DefaultTextSize;
            Loaded += HoverEffectText_Loaded;
        }

        private void HoverEffectText_Loaded(object sender, RoutedEventArgs e)
        {
            TextColor = DefaultTextColor;
            Foreground = TextColor;
            // Needed because XAML assigns DefaultTextSize with SetValue and skips the CLR setter
            // that updates FontSize. Each Loaded also resets the colour to the default, whatever
            // IsHover holds.
            FontSize = DefaultTextSize;
        }

        public bool IsHover
        {
            get { return (bool)GetValue(IsHoverProperty); }
            set { SetValue(IsHoverProperty, value); }
        }

        public double DefaultTextSize
        {
            get
            {
                return (double)GetValue(DefaultTextSizeProperty);
            }
            set
            {
                SetValue(DefaultTextSizeProperty, value);
                FontSize = value;
            }
        }

        public SolidColorBrush DefaultTextColor
        {
            get
            {
                return (SolidColorBrush)GetValue(DefaultTextColorProperty);
            }
            set
            {
                SetValue(DefaultTextColorProperty, value);
            }
        }

        public SolidColorBrush HoverTextColor
        {
            get
            {
                return (SolidColorBrush)GetValue(HoverTextColorProperty);
            }
            set
            {
                SetValue(HoverTextColorProperty, value);
            }
        }

        public SolidColorBrush TextColor
        {
            get { return (SolidColorBrush)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // While the control is disabled, entering and leaving change neither the colour nor
            // IsHover.
            if (IsEnabled)
            {
                // Order matters because the IsHover callback reads TextColor: entering from
                // IsHover false first sets the hover brush, and then the false-to-true change
                // paints it.
                TextColor = HoverTextColor;
                IsHover = true;
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (IsEnabled)
            {
                TextColor = DefaultTextColor;
                IsHover = false;
            }
        }

        protected override void OnTouchEnter(TouchEventArgs e)
        {
            base.OnTouchEnter(e);
            if (IsEnabled)
            {
                TextColor = HoverTextColor;
                IsHover = true;
            }
        }

        protected override void OnTouchLeave(TouchEventArgs e)
        {
            base.OnTouchLeave(e);
            if (IsEnabled)
            {
                TextColor = DefaultTextColor;
                IsHover = false;
            }
        }

        private static void OnHoverStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HoverEffectText item = (HoverEffectText)d;
            item.Foreground = item.TextColor;
        }

        /// <summary>
        /// Lets other code drive the same hover state as the pointer. It is ignored while disabled,
        /// and passing the current IsHover value repaints nothing even if the brushes changed.
        /// </summary>
        public virtual void SetHover(bool flag)
        {
            if (IsEnabled)
            {
                TextColor = flag ? HoverTextColor : DefaultTextColor;
                IsHover = flag;
            }
        }
    }
}
