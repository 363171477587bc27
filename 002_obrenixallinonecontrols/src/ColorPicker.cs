using System.Windows.Controls;
using System.Windows.Media;

namespace obrenix.allinone.controls
{
    /// <summary>
    /// Picks a colour with a red, a green and a blue slider.
    /// </summary>
    public class ColorPicker : UserControl
    {
        private readonly Slider[] _sliders;

        public delegate void ColorPickerColorChangedHandler(ColorPicker sender, Color color);

        public event ColorPickerColorChangedHandler? OnColorPickerColorChanged;

        public ColorPicker()
        {
            var panel = new StackPanel();
            _sliders = [new Slider(), new Slider(), new Slider()];
            foreach (var slider in _sliders)
            {
                slider.Maximum = 255;
                slider.IsSnapToTickEnabled = true;
                slider.TickFrequency = 1;
                slider.ValueChanged += (s, e) => OnColorPickerColorChanged?.Invoke(this, Color);
                panel.Children.Add(slider);
            }
            Content = panel;
        }

        public Color Color => Color.FromRgb((byte)_sliders[0].Value, (byte)_sliders[1].Value, (byte)_sliders[2].Value);
    }
}
