/*
 * Slider exposing thumb and track sizes and brushes as dependency properties; nothing in this
 * class reads them itself. It also raises SliderDragCompleted whenever the user finishes dragging
 * the thumb. It does this by finding the template's PART_Track once the control has loaded and
 * subscribing to its thumb's DragCompleted.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Application = System.Windows.Application;
using Slider = System.Windows.Controls.Slider;
namespace obrenix.allinone.controls
{
    public class CustomSlider : Slider
    {
        /// <summary>
        /// Thumb and decrease-line defaults resolve to the same AppPrimaryColor resource, looked up
        /// once when the type is first used.
        /// </summary>
        private static readonly SolidColorBrush THUMB_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppPrimaryColor");
        private static readonly SolidColorBrush DECREASE_LINE_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppPrimaryColor");

        /// <summary>
        /// This one black brush instance is the default for both DefaultLineBrush and
        /// DefaultLineBorderBrush. It is shared by every slider that does not set them.
        /// </summary>
        private static readonly SolidColorBrush DEFAULT_LINE_BRUSH = new SolidColorBrush(Color.FromRgb(0, 0, 0));

        /// <summary>
        /// The default must be the double 17.0. WPF rejects metadata whose default type differs
        /// from the registered property type, so an int 17 would throw at registration.
        /// </summary>
        public static readonly DependencyProperty ThumbHeightProperty = DependencyProperty.Register(nameof(ThumbHeight), typeof(double), typeof(CustomSlider), new PropertyMetadata(17.0));
        public double ThumbHeight
        {
            get
            {
                return (double)GetValue(ThumbHeightProperty);
            }
            set
            {
                SetValue(ThumbHeightProperty, value);
            }
        }
        public static readonly DependencyProperty LineHeightProperty = DependencyProperty.Register(nameof(LineHeight), typeof(double), typeof(CustomSlider), new PropertyMetadata(5.0));
        public double LineHeight
        {
            get
            {
                return (double)GetValue(LineHeightProperty);
            }
            set
            {
                SetValue(LineHeightProperty, value);
            }
        }
        public static readonly DependencyProperty ThumbBrushProperty = DependencyProperty.Register(nameof(ThumbBrush), typeof(SolidColorBrush), typeof(CustomSlider), new PropertyMetadata(THUMB_BRUSH));
        public SolidColorBrush ThumbBrush
        {
            get
            {
                return (SolidColorBrush)GetValue(ThumbBrushProperty);
            }
            set
            {
                SetValue(ThumbBrushProperty, value);
            }
        }
        public static readonly DependencyProperty DecreaseLineBrushProperty = DependencyProperty.Register(nameof(DecreaseLineBrush), typeof(SolidColorBrush), typeof(CustomSlider), new PropertyMetadata(DECREASE_LINE_BRUSH));
        public SolidColorBrush DecreaseLineBrush
        {
            get
            {
                return (SolidColorBrush)GetValue(DecreaseLineBrushProperty);
            }
            set
            {
                SetValue(DecreaseLineBrushProperty, value);
            }
        }
        public static readonly DependencyProperty DefaultLineBrushProperty = DependencyProperty.Register(nameof(DefaultLineBrush), typeof(SolidColorBrush), typeof(CustomSlider), new PropertyMetadata(DEFAULT_LINE_BRUSH));
        public SolidColorBrush DefaultLineBrush
        {
            get
            {
                return (SolidColorBrush)GetValue(DefaultLineBrushProperty);
            }
            set
            {
                SetValue(DefaultLineBrushProperty, value);
            }
        }
        public static readonly DependencyProperty DefaultLineBorderBrushProperty = DependencyProperty.Register(nameof(DefaultLineBorderBrush), typeof(SolidColorBrush), typeof(CustomSlider), new PropertyMetadata(DEFAULT_LINE_BRUSH));
        public SolidColorBrush DefaultLineBorderBrush
        {
            get
            {
                return (SolidColorBrush)GetValue(DefaultLineBorderBrushProperty);
            }
            set
            {
                SetValue(DefaultLineBorderBrushProperty, value);
            }
        }
        /// <summary>
        /// Raised with the thumb's DragCompletedEventArgs passed as plain EventArgs. Listeners can
        /// cast it to check Canceled.
        /// </summary>
        public event EventHandler? SliderDragCompleted;
        public CustomSlider()
        {
            // Hooking waits for Loaded because the template, and so PART_Track, exists by then.
            Loaded += CustomSlider_Loaded;
        }
        private void CustomSlider_Loaded(object sender, RoutedEventArgs e)
        {
            // Returns null when the template has no element of that name or it is not a Track;
            // then no drag event is hooked.
            var track = Template.FindName("PART_Track", this) as Track;
            if (track != null)
            {
                // Loaded can fire again each time the slider re-enters the visual tree. Removing
                // before adding keeps exactly one subscription, so the event is not raised twice.
                track.Thumb.DragCompleted -= Thumb_DragCompleted;
                track.Thumb.DragCompleted += Thumb_DragCompleted;
            }
        }
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Fires only for thumb drags. Clicking the track or using the keyboard changes Value
            // without raising this.
            SliderDragCompleted?.Invoke(this, e);
        }
    }
}
