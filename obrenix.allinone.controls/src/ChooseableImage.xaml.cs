/*
 * A selectable image tile. A left press or touch down marks it chosen and raises OnChoosed with
 * true, and the release raises OnClick. Its image paths, hover brush and padding scale are
 * dependency properties that the control's markup can bind to, because the control is its own
 * DataContext. The code-behind recolors the inner Border on hover and resizes its padding on each
 * render. Nothing here ever clears IsChoosed; that comes from outside, and doing it through the
 * property raises OnChoosed with false.
 */
using obrenix.allinone.resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace obrenix.allinone.controls
{
    /// <summary>
    /// ChooseableImage.xaml 的交互逻辑
    /// </summary>
    public partial class ChooseableImage : UserControl
    {
        public delegate void ChooseableImageOnChoosedHandler(ChooseableImage sender, bool IsChoosed);
        public delegate void ChooseableImageOnClickHandler(ChooseableImage sender);

        private const string NONE_ICON_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/None.png";

        /// <summary>
        /// Alpha 0 makes this brush fully transparent. It is both the resting Border background and
        /// the default HoverBackgroundBrush, so with no hover brush set, hovering changes nothing
        /// visible.
        /// </summary>
        private static SolidColorBrush DEFAULT_BACKGROUND_BRUSH = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

        public static readonly DependencyProperty IsChoosedProperty = DependencyProperty.Register(
            nameof(IsChoosed),
            typeof(bool),
            typeof(ChooseableImage),
            new PropertyMetadata(false)
        );
        public static readonly DependencyProperty ImagePathProperty = DependencyProperty.Register(
            nameof(ImagePath),
            typeof(string),
            typeof(ChooseableImage),
            new PropertyMetadata(NONE_ICON_PATH)
        );
        public static readonly DependencyProperty ChoosedImagePathProperty = DependencyProperty.Register(
            nameof(ChoosedImagePath),
            typeof(string),
            typeof(ChooseableImage),
            new PropertyMetadata(NONE_ICON_PATH)
        );
        public static readonly DependencyProperty HoverBackgroundBrushProperty = DependencyProperty.Register(
            nameof(HoverBackgroundBrush),
            typeof(SolidColorBrush),
            typeof(ChooseableImage),
            new PropertyMetadata(DEFAULT_BACKGROUND_BRUSH)
        );
        public static readonly DependencyProperty PaddingScaleProperty = DependencyProperty.Register(
            nameof(PaddingScale),
            typeof(double),
            typeof(ChooseableImage),
            new PropertyMetadata(0.36)
        );

        /// <summary>
        /// Only a false value raises OnChoosed here; for true, the press handlers raise it
        /// themselves after setting it. Bindings and styles write the dependency property directly
        /// and skip this wrapper, so they raise nothing.
        /// </summary>
        public bool IsChoosed
        {
            set
            {
                this.SetValue(IsChoosedProperty, value);
                if (!value)
                {
                    this.OnChoosed?.Invoke(this, value);
                }
            }
            get => (bool)GetValue(IsChoosedProperty);
        }
        public string ImagePath
        {
            set => this.SetValue(ImagePathProperty, value);
            get => ((string)GetValue(ImagePathProperty));
        }

        public string ChoosedImagePath
        {
            set => this.SetValue(ChoosedImagePathProperty, value);
            get => ((string)GetValue(ChoosedImagePathProperty));
        }

        public SolidColorBrush HoverBackgroundBrush
        {
            set => SetValue(HoverBackgroundBrushProperty, value);
            get => ((SolidColorBrush)GetValue(HoverBackgroundBrushProperty));
        }

        public double PaddingScale
        {
            set => SetValue(PaddingScaleProperty, value);
            get => ((double)GetValue(PaddingScaleProperty));
        }

        public event ChooseableImageOnChoosedHandler? OnChoosed;
        public event ChooseableImageOnClickHandler? OnClick;

        public ChooseableImage()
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
            // The value is set before the event, so handlers already read true. Pressing a tile
            // that is already chosen raises OnChoosed with true again.
            this.IsChoosed = true;
            this.OnChoosed?.Invoke(this, true);
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // A real mouse has no StylusDevice, so the null-conditional yields null and the
            // release goes on to OnClick, whether or not the tile is chosen.
            if (e.StylusDevice?.TabletDevice.Type == System.Windows.Input.TabletDeviceType.Touch) return;
            this.OnClick?.Invoke(this);
        }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            Border.Background = this.HoverBackgroundBrush;
        }

        protected override void OnTouchEnter(System.Windows.Input.TouchEventArgs e)
        {
            base.OnTouchEnter(e);
            // A hover brush set by a finger is cleared by OnTouchUp or OnMouseLeave.
            Border.Background = this.HoverBackgroundBrush;
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            Border.Background = DEFAULT_BACKGROUND_BRUSH;
        }

        protected override void OnTouchDown(System.Windows.Input.TouchEventArgs e)
        {
            base.OnTouchDown(e);
            this.IsChoosed = true;
            this.OnChoosed?.Invoke(this, true);
        }

        protected override void OnTouchUp(System.Windows.Input.TouchEventArgs e)
        {
            base.OnTouchUp(e);
            this.OnClick?.Invoke(this);
            Border.Background = DEFAULT_BACKGROUND_BRUSH;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Example: a 100 by 50 control with the default 0.36 gets 36 on the left and right and
            // 18 on top and bottom, so the padding takes 72% of each dimension. It is recomputed
            // on every render so it tracks resizing.
            double horizontalSpace = this.ActualWidth * PaddingScale;
            double verticalSpace = this.ActualHeight * PaddingScale;
            Border.Padding = new Thickness(
                horizontalSpace, verticalSpace,
                horizontalSpace, verticalSpace
            );
        }
    }
}
