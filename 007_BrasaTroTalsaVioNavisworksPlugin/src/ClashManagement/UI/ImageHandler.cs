/*
 * Converts GDI+ bitmaps into WPF images and writes them to disk; both operations fall back without
 * throwing when they fail.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI
{
    class ImageHandler
    {
        internal static System.Windows.Media.Imaging.BitmapImage LoadImage(System.Drawing.Bitmap _ImageToload)
        {
            try 
            {
                // The bitmap is encoded as PNG into memory, and the stream is rewound to 0 so that
                // BitmapImage decodes from its start and not from its end.
                MemoryStream ms = new MemoryStream();
                _ImageToload.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ms.Position = 0;
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.StreamSource = ms;
                bi.EndInit();
                return bi;
            } 
            catch {
                // On any failure an empty, uninitialised BitmapImage is returned, not null.
                BitmapImage _newImage = new BitmapImage();
                return _newImage;
            }
        }
        internal static void SaveImage(Bitmap _ImageToSave, string sFileName)
        {
            try {
                // Encodes as BMP whatever the file extension is; errors are ignored, and the
                // caller gets no result.
                _ImageToSave.Save(sFileName, System.Drawing.Imaging.ImageFormat.Bmp);
            } 
            catch {
            }
        }

        public enum Theme {
            Dark,
            Light
        }
    }
}
