/*
 * Keeps three 0–255 sliders and the Color dependency property in step both ways. Moving a slider
 * rebuilds Color from all three sliders. A new Color, whether from code or a binding, runs
 * OnColorChanged, which writes the sliders back under the _isShowing flag and then raises
 * OnColorPickerColorChanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace obrenix.allinone.controls
{
    /// <summary>
    /// Picks a colour with a red, a green and a blue slider. Color can also be given (or bound),
    /// and the sliders show it.
    /// </summary>
    public class ColorPicker : UserControl
    {
        /// <summary>
        /// Binds two-way by default, so a bound source gets slider changes without Mode=TwoWay; the
        /// default colour is black.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(nameof(Color), typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnColorChanged));

        private readonly Slider[] _sliders;
        /// <summary>
        /// True only while OnColorChanged writes the sliders, so those writes aren't read back as
        /// user moves.
        /// </summary>
        private bool _isShowing;

        public delegate void ColorPickerColorChangedHandler(ColorPicker sender, Color color);

        public event ColorPickerColorChangedHandler? OnColorPickerColorChanged;

        public ColorPicker()
        {
            var panel = new StackPanel();
            _sliders = [new Slider(), new Slider(), new Slider()];
            foreach (var slider in _sliders)
            {
                // Whole steps from 0 to 255, so each value casts to a byte exactly.
                slider.Maximum = 255;
                slider.IsSnapToTickEnabled = true;
                slider.TickFrequency = 1;
                slider.ValueChanged += (s, e) =>
                {
                    // FromRgb sets alpha to 255, so a slider move drops any transparency Color
                    // had.
                    if (!_isShowing) Color = Color.FromRgb((byte)_sliders[0].Value, (byte)_sliders[1].Value, (byte)_sliders[2].Value);
                };
                panel.Children.Add(slider);
            }
            Content = panel;
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker)d;
            var color = (Color)e.NewValue;
            // Without the flag, setting the red slider for a new colour (10, 20, 30) would at once
            // store (10, old green, old blue) as Color before green and blue are set.
            picker._isShowing = true;
            picker._sliders[0].Value = color.R;
            picker._sliders[1].Value = color.G;
            picker._sliders[2].Value = color.B;
            picker._isShowing = false;
            // Raised for every change of Color, slider moves included, after the sliders show the
            // new value.
            picker.OnColorPickerColorChanged?.Invoke(picker, color);
        }
    }
}
