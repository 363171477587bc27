/*
 * Tile brush that takes its content bounds from the size of a required source image and also
 * carries an old and a new colour as plain, non-dependency properties.
 */
using System.Windows;
using System.Windows.Media;
namespace obrenix.allinone.controls
{
    public class ColorReplacingBrush : TileBrush
    {
        public required ImageSource OriginalImage { get; set; }
        protected override Freezable CreateInstanceCore()
        {
            return new MyFreezable();
        }
        protected override void GetContentBounds(out Rect contentBounds)
        {
            contentBounds = new Rect(0, 0, OriginalImage.Width, OriginalImage.Height);
        }
        public Color OldColor { get; set; } = Colors.Transparent;
        public Color NewColor { get; set; } = Colors.Black;
    }
}
