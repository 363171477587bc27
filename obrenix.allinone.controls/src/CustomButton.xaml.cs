/*
 * A user control acting as a text button with hover colouring and press feedback. Mouse
 * enter/leave, touch enter/leave and SetHover each assign TextColor first and then IsHover. The
 * IsHover change callback copies TextColor into Foreground, so the colour must already be in place
 * when the flag flips. GridClick and GridPressStatusChanged take events from a ClickEffectGrid and
 * re-raise them as OnClick and OnPressStatusChanged, with this button as the sender. A press also
 * shrinks the font. Default brushes are looked up once from application resources and shared by
 * every instance.
 */
using obrenix.allinone.interfaces;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;
namespace obrenix.allinone.controls
{
    /// <summary>
    /// CustomButton.xaml 的交互逻辑
    /// </summary>
    public partial class CustomButton : UserControl, IHoverableControl
    {
        /// <summary>
        /// These resolve when the type is first used. FindResource throws if a key is missing, and
        /// the cast throws if the resource is not a SolidColorBrush.
        /// </summary>
        private static readonly SolidColorBrush DEFAULT_BACKGROUND_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppForegroundColor");
        private static readonly SolidColorBrush DEFAULT_TEXT_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppTextColor");
        private static readonly SolidColorBrush HOVER_TEXT_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppTextSelectColor");
        private static readonly double DEFAULT_FONT_SIZE = 14;
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(CustomButton), new PropertyMetadata(string.Empty));
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }
        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register(nameof(BackgroundColor), typeof(SolidColorBrush), typeof(CustomButton), new PropertyMetadata(DEFAULT_BACKGROUND_BRUSH));
        public SolidColorBrush BackgroundColor
        {
            get
            {
                return (SolidColorBrush)GetValue(BackgroundColorProperty);
            }
            set
            {
                SetValue(BackgroundColorProperty, value);
            }
        }
        /// <summary>
        /// The change callback runs only when the value really changes, so setting true twice
        /// updates Foreground once.
        /// </summary>
        public static readonly DependencyProperty IsHoverProperty = DependencyProperty.Register(nameof(IsHover), typeof(bool), typeof(CustomButton), new PropertyMetadata(false, OnHoverStatusChanged));

        public bool IsHover
        {

            get
            {
                return (bool)GetValue(IsHoverProperty);
            }
            set
            {
                SetValue(IsHoverProperty, value);
            }
        }
        public static readonly DependencyProperty DefaultTextSizeProperty = DependencyProperty.Register(nameof(DefaultTextSize), typeof(double), typeof(CustomButton), new PropertyMetadata(DEFAULT_FONT_SIZE));
        public double DefaultTextSize
        {
            get
            {
                return (double)GetValue(DefaultTextSizeProperty);
            }
            set
            {
                SetValue(DefaultTextSizeProperty, value);
                // Only a CLR-setter assignment also updates FontSize. XAML or binding values go
                // through the dependency property directly and skip this line, which is why Loaded
                // re-applies the size.
                FontSize = value;
            }
        }
        public static readonly DependencyProperty DefaultTextColorProperty = DependencyProperty.Register(nameof(DefaultTextColor), typeof(SolidColorBrush), typeof(CustomButton), new PropertyMetadata(DEFAULT_TEXT_BRUSH));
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

        public static readonly DependencyProperty HoverTextColorProperty = DependencyProperty.Register(nameof(HoverTextColor), typeof(SolidColorBrush), typeof(CustomButton), new PropertyMetadata(HOVER_TEXT_BRUSH));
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

        /// <summary>
        /// TextColor starts as the hover brush. Until IsHover first changes, Foreground comes from
        /// DefaultTextColor instead, set in the constructor and in Loaded.
        /// </summary>
        public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register(nameof(TextColor), typeof(SolidColorBrush), typeof(CustomButton), new PropertyMetadata(HOVER_TEXT_BRUSH));
        public SolidColorBrush TextColor
        {
            get
            {
                return (SolidColorBrush)GetValue(TextColorProperty);
            }
            set
            {
                SetValue(TextColorProperty, value);
            }
        }
        public delegate void CustomButtonOnClickHandler(CustomButton sender);
        public delegate void CustomButtonOnPressStatusChangedHandler(CustomButton sender, bool isPressing);
        public event CustomButtonOnPressStatusChangedHandler? OnPressStatusChanged;
        public event CustomButtonOnClickHandler? OnClick;
        public CustomButton()
        {
            InitializeComponent();
            // Property values from markup arrive after the constructor runs, so these are the
            // registered defaults here. They are applied again on Loaded.
            Foreground = DefaultTextColor;
            FontSize = DefaultTextSize;
            Loaded += CustomButton_Loaded;
        }

        private void CustomButton_Loaded(object sender, RoutedEventArgs e)
        {
            Foreground = DefaultTextColor;
            FontSize = DefaultTextSize;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // Ordering matters: the IsHover callback reads TextColor, so TextColor is assigned
            // before the flag.
            TextColor = HoverTextColor;
            IsHover = true;
        }
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            TextColor = DefaultTextColor;
            IsHover = false;
        }
        /// <summary>
        /// Touch mirrors the mouse handlers, so finger contact gets the same hover colouring.
        /// </summary>
        protected override void OnTouchEnter(TouchEventArgs e)
        {
            base.OnTouchEnter(e);
            TextColor = HoverTextColor;
            IsHover = true;
        }
        protected override void OnTouchLeave(TouchEventArgs e)
        {
            base.OnTouchLeave(e);
            TextColor = DefaultTextColor;
            IsHover = false;
        }
        /// <summary>
        /// The grid sender is dropped, so subscribers receive the button rather than its inner
        /// grid.
        /// </summary>
        public void GridClick(ClickEffectGrid sender)
        {
            OnClick?.Invoke(this);
        }
        public void GridPressStatusChanged(ClickEffectGrid sender, bool isPressing)
        {
            // FontSize is set directly and DefaultTextSize is left alone. With the default of 14,
            // the text shows at 12 while pressed and returns to 14 on release.
            FontSize = isPressing ? DefaultTextSize - 2 : DefaultTextSize;
            OnPressStatusChanged?.Invoke(this, isPressing);
        }

        private static void OnHoverStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = (CustomButton)d;
            target.Foreground = target.TextColor;
        }
        /// <summary>
        /// Ignored while the control is disabled, so a disabled button keeps whatever hover state
        /// and colour it had.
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
