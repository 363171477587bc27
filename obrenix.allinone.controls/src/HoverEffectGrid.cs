/*
 * A Grid that tracks hover from mouse or touch and exposes text styling through its own Foreground
 * and FontSize properties. Entering or leaving the grid, or a call to SetHover, first sets
 * TextColor to HoverTextColor or DefaultTextColor and then sets IsHover. The IsHover callback
 * copies TextColor into Foreground and raises OnHoverEffectGridHoverStatusChanged, so TextColor
 * must already hold the new color when IsHover changes. A disabled grid ignores all hover input,
 * and FontSize follows DefaultTextSize.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using obrenix.allinone.interfaces;


namespace obrenix.allinone.controls
{
    public class HoverEffectGrid : Grid, IHoverableControl
    {
        /// <summary>
        /// Resolved from application resources the first time the type is used; FindResource throws
        /// when a key is missing.
        /// </summary>
        private static readonly SolidColorBrush DEFAULT_TEXT_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppTextColor");
        private static readonly SolidColorBrush HOVER_TEXT_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppTextSelectColor");
        private static readonly double DEFAULT_FONT_SIZE = 14;

        public HoverEffectGrid()
        {
            // Goes through the DefaultTextSize getter, so FontSize starts at 14 unless
            // DefaultTextSize was already given another value. Values given in markup are applied
            // on Loaded.
            Foreground = DefaultTextColor;
            FontSize = DefaultTextSize;
            Loaded += (_, _) =>
            {
                Foreground = DefaultTextColor;
                FontSize = DefaultTextSize;
            };
        }

        /// <summary>
        /// Runs only when IsHover really changes, so repeating the same state, such as
        /// SetHover(true) twice, does not refresh Foreground even if TextColor changed in between.
        /// </summary>
        private static void OnHoverStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HoverEffectGrid grid = (HoverEffectGrid)d;
            grid.Foreground = grid.TextColor;
            grid.OnHoverEffectGridHoverStatusChanged?.Invoke(grid, grid.IsHover);
        }

        #region 依赖属性

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }


        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text",
            typeof(string), typeof(HoverEffectGrid), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Panel defines no Foreground, so this is a property of this type only; it is registered
        /// without inheritance, so child elements do not pick it up on their own.
        /// </summary>
        public SolidColorBrush Foreground
        {
            get => (SolidColorBrush)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }


        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground",
            typeof(SolidColorBrush), typeof(HoverEffectGrid), new PropertyMetadata(DEFAULT_TEXT_BRUSH));

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }


        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize",
            typeof(double), typeof(HoverEffectGrid), new PropertyMetadata(DEFAULT_FONT_SIZE));

        public bool IsHover
        {
            get => (bool)GetValue(IsHoverProperty);
            set => SetValue(IsHoverProperty, value);
        }


        public static readonly DependencyProperty IsHoverProperty = DependencyProperty.Register("IsHover",
            typeof(bool), typeof(HoverEffectGrid), new PropertyMetadata(false, OnHoverStatusChanged));

        public double DefaultTextSize
        {
            get => (double)GetValue(DefaultTextSizeProperty);
            // Assigning through this wrapper updates FontSize at once; values set by the property
            // system, as from markup, bindings or styles, skip this setter and reach FontSize only
            // on Loaded.
            set
            {
                SetValue(DefaultTextSizeProperty, value);
                this.FontSize = value;
            }
        }

        public static readonly DependencyProperty DefaultTextSizeProperty = DependencyProperty.Register("DefaultTextSize",
            typeof(double), typeof(HoverEffectGrid), new PropertyMetadata(DEFAULT_FONT_SIZE));

        /// <summary>
        /// Changing this later does not update Foreground by itself; the new color shows after the
        /// next hover change or on Loaded.
        /// </summary>
        public SolidColorBrush DefaultTextColor
        {
            get => (SolidColorBrush)GetValue(DefaultTextColorProperty);
            set => SetValue(DefaultTextColorProperty, value);
        }


        public static readonly DependencyProperty DefaultTextColorProperty = DependencyProperty.Register("DefaultTextColor",
            typeof(SolidColorBrush), typeof(HoverEffectGrid), new PropertyMetadata(DEFAULT_TEXT_BRUSH));

        public SolidColorBrush HoverTextColor
        {
            get => (SolidColorBrush)GetValue(HoverTextColorProperty);
            set => SetValue(HoverTextColorProperty, value);
        }


        public static readonly DependencyProperty HoverTextColorProperty = DependencyProperty.Register("HoverTextColor",
            typeof(SolidColorBrush), typeof(HoverEffectGrid), new PropertyMetadata(HOVER_TEXT_BRUSH));

        /// <summary>
        /// Pending color for the hover callback; it reaches Foreground only when IsHover changes.
        /// </summary>
        public SolidColorBrush TextColor
        {
            get => (SolidColorBrush)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }


        public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register("TextColor",
            typeof(SolidColorBrush), typeof(HoverEffectGrid), new PropertyMetadata(DEFAULT_TEXT_BRUSH));
        #endregion

        #region 事件
        public delegate void HoverEffectGridHoverStatusChangedHandler(HoverEffectGrid sender, bool isHover);
        [SuppressMessage("Usage", "CA2211:Non-constant fields should not be visible")]
        public event HoverEffectGridHoverStatusChangedHandler OnHoverEffectGridHoverStatusChanged;

        #endregion

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // The base handler runs even when disabled; only the color and hover state are
            // skipped.
            if (IsEnabled)
            {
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


        /// <summary>
        /// Lets code drive the same hover state as pointer input; unlike DPISetterItem.SetHover it
        /// has no selected state to prefer.
        /// </summary>
        public void SetHover(bool flag)
        {
            if (IsEnabled)
            {
                TextColor = flag ? HoverTextColor : DefaultTextColor;
                IsHover = flag;
            }
        }
    }
}
