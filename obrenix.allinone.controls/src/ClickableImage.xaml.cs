/*
 * An image button that tracks press and hover for mouse and touch. A left press or touch down sets
 * IsPressing and raises OnPressing with true; the release raises OnClick, then clears IsPressing
 * and raises OnPressing with false. Entering sets IsHover and paints the inner Border with
 * HoverBackgroundBrush. Leaving clears hover and press, raises OnPressing with false and restores
 * the transparent background. The paths, brush and padding scale are dependency properties the
 * control's markup can bind to, because DataContext is the control itself, and the padding follows
 * the control's size on each render.
 */
using obrenix.allinone.resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace obrenix.allinone.controls
{
    /// <summary>
    /// ClickableImage.xaml 的交互逻辑
    /// </summary>
    public partial class ClickableImage : UserControl
    {
        public delegate void ClickableImageOnPressStatusChangedHandler(ClickableImage sender, bool isPressing);
        public delegate void ClickableImageOnClickHandler(ClickableImage sender);

        private const string NONE_ICON_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/None.png";

        /// <summary>
        /// Fully transparent; this is both the resting background and the default hover brush.
        /// </summary>
        private static SolidColorBrush DEFAULT_BACKGROUND_BRUSH = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

        /// <summary>
        /// IsPressing and IsHover are written by the input handlers below. Writing them raises no
        /// event, so press changes reach listeners only through OnPressing.
        /// </summary>
        public static readonly DependencyProperty IsPressingProperty = DependencyProperty.Register(
            nameof(IsPressing),
            typeof(bool),
            typeof(ClickableImage),
            new PropertyMetadata(false)
        );
        public static readonly DependencyProperty IsHoverProperty = DependencyProperty.Register(
            nameof(IsHover),
            typeof(bool),
            typeof(ClickableImage),
            new PropertyMetadata(false)
        );
        public static readonly DependencyProperty ImagePathProperty = DependencyProperty.Register(
            nameof(ImagePath),
            typeof(string),
            typeof(ClickableImage),
            new PropertyMetadata(NONE_ICON_PATH)
        );
        public static readonly DependencyProperty PressingImagePathProperty = DependencyProperty.Register(
            nameof(PressingImagePath),
            typeof(string),
            typeof(ClickableImage),
            new PropertyMetadata(NONE_ICON_PATH)
        );
        public static readonly DependencyProperty HoverBackgroundBrushProperty = DependencyProperty.Register(
            nameof(HoverBackgroundBrush),
            typeof(SolidColorBrush),
            typeof(ClickableImage),
            new PropertyMetadata(DEFAULT_BACKGROUND_BRUSH)
        );
        /// <summary>
        /// 0.38 per side: a 100-wide control gets 38 left and 38 right, leaving 24 across for the
        /// content.
        /// </summary>
        public static readonly DependencyProperty PaddingScaleProperty = DependencyProperty.Register(
            nameof(PaddingScale),
            typeof(double),
            typeof(ClickableImage),
            new PropertyMetadata(0.38)
        );

        public bool IsPressing
        {
            set => SetValue(IsPressingProperty, value);
            get => ((bool) GetValue(IsPressingProperty));
        }

        public bool IsHover
        {
            set => SetValue(IsHoverProperty, value);
            get => ((bool) GetValue(IsHoverProperty));
        }

        public string ImagePath
        {
            set => SetValue(ImagePathProperty, value);
            get => ((string) GetValue(ImagePathProperty));
        }
        public string PressingImagePath
        {
            set => SetValue(PressingImagePathProperty, value);
            get => ((string) GetValue(PressingImagePathProperty));
        }

        public SolidColorBrush HoverBackgroundBrush
        {
            set => SetValue(HoverBackgroundBrushProperty, value);
            get => ((SolidColorBrush) GetValue(HoverBackgroundBrushProperty));
        }

        public double PaddingScale
        {
            set => SetValue(PaddingScaleProperty, value);
            get => ((double) GetValue(PaddingScaleProperty));
        }

        public event ClickableImageOnPressStatusChangedHandler? OnPressing;
        public event ClickableImageOnClickHandler? OnClick;

        public ClickableImage()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // A finger's tap is taken by the touch handlers; the mouse events it is promoted to
            // are skipped.
            if (e.StylusDevice?.TabletDevice.Type == System.Windows.Input.TabletDeviceType.Touch) return;
            this.IsPressing = true;
            this.OnPressing?.Invoke(this, true);
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (e.StylusDevice?.TabletDevice.Type == System.Windows.Input.TabletDeviceType.Touch) return;
            // This runs before the press is cleared, so handlers still read IsPressing as true. It
            // also runs for a release over the control whose press began elsewhere, when
            // IsPressing is already false.
            this.OnClick?.Invoke(this);
            this.IsPressing = false;
            this.OnPressing?.Invoke(this, false);
        }

        protected override void OnTouchDown(System.Windows.Input.TouchEventArgs e)
        {
            base.OnTouchDown(e);
            this.IsPressing = true;
            this.OnPressing?.Invoke(this, true);
        }

        protected override void OnTouchUp(System.Windows.Input.TouchEventArgs e)
        {
            base.OnTouchUp(e);
            // Same order as the mouse release: the click comes first, then the press is cleared
            // and reported.
            this.OnClick?.Invoke(this);
            this.IsPressing = false;
            this.OnPressing?.Invoke(this, false);
        }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            this.IsHover = true;
            Border.Background = this.HoverBackgroundBrush;
        }

        protected override void OnTouchEnter(System.Windows.Input.TouchEventArgs e)
        {
            base.OnTouchEnter(e);
            this.IsHover = true;
            Border.Background = this.HoverBackgroundBrush;
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving also cancels a press. OnPressing with false is raised even when nothing was
            // pressed, so listeners can get a false with no true before it.
            this.IsHover = false;
            this.IsPressing = false;
            this.OnPressing?.Invoke(this, false);
            Border.Background = DEFAULT_BACKGROUND_BRUSH;
        }

        protected override void OnTouchLeave(System.Windows.Input.TouchEventArgs e)
        {
            base.OnTouchLeave(e);
            this.IsHover = false;
            // Same reset for a finger leaving the control. OnTouchUp does not restore the
            // background, so this is where a touch hover ends.
            this.IsPressing = false;
            this.OnPressing?.Invoke(this, false);
            Border.Background = DEFAULT_BACKGROUND_BRUSH;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Example: 200 by 100 with 0.38 gives 76 left and right and 38 top and bottom. It is
            // recomputed each render so it follows resizing.
            double horizontalSpace = this.ActualWidth * PaddingScale;
            double verticalSpace = this.ActualHeight * PaddingScale;
            Border.Padding = new Thickness(
                horizontalSpace, verticalSpace,
                horizontalSpace, verticalSpace
            );
        }
    }
}
