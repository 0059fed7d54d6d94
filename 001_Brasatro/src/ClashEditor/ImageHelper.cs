using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ClashEditor
{
    /// <summary>
    /// The menu's and the ribbon's images: saved as bitmap files for the CUI macros, or turned into an image source for
    /// the ribbon buttons. ToImageSource is the only member that touches WPF.
    /// </summary>
    internal static class ImageHelper
    {
        public enum AcadTheme
        {
            Dark,
            Light
        }

        /// <summary>
        /// Writes the image as a BMP whatever the file's extension; a failure is swallowed.
        /// </summary>
        internal static void SaveBitmap(Bitmap image, string fileName)
        {
            try
            {
                image.Save(fileName, ImageFormat.Bmp);
            }
            catch
            {
            }
        }

        internal static System.Windows.Media.ImageSource ToImageSource(Bitmap image)
        {
            var ms = new MemoryStream();
            image.Save(ms, ImageFormat.Png);
            ms.Position = 0;
            var bitmap = new System.Windows.Media.Imaging.BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = ms;
            bitmap.EndInit();
            return bitmap;
        }
    }
}
