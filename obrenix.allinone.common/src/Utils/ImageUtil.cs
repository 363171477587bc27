/*
 * Recolours an image as a silhouette: it converts the image to 32-bit BGRA, overwrites the colour
 * bytes of every pixel, and rebuilds a bitmap at the source's DPI.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace obrenix.allinone.common.Utils
{
    public static class ImageUtil
    {
        /// <summary>
        /// Paints every pixel of the image in the given colour, keeping its alpha.
        /// </summary>
        public static BitmapSource ChangePngImageColor(BitmapSource source, Color color)
        {
            // Converting first fixes the byte order at B, G, R, A whatever the source format, so
            // the loop can write by offset.
            var bitmap = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);
            int stride = bitmap.PixelWidth * 4;
            var pixels = new byte[stride * bitmap.PixelHeight];
            bitmap.CopyPixels(pixels, stride, 0);
            // The step of 4 leaves every fourth byte, the alpha, untouched, so transparency
            // survives.
            for (int i = 0; i < pixels.Length; i += 4)
            {
                pixels[i] = color.B;
                pixels[i + 1] = color.G;
                pixels[i + 2] = color.R;
            }
            return BitmapSource.Create(bitmap.PixelWidth, bitmap.PixelHeight, source.DpiX, source.DpiY, PixelFormats.Bgra32, null, pixels, stride);
        }
    }
}
