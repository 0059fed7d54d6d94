using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.Serialization.Formatters.Binary;
using Brasatro.Talsavio.Licensing.Licensevalidation.Storage.Events;


namespace EmbeddedResources
{
    /// <summary>
    /// Binding converter from a bitmap to an image source.
    /// </summary>
    internal class BitmapToImageConverter : System.Windows.Data.IValueConverter
    {


        #region Ien Implementation

        /// <summary>
        /// Map Value to Image Source!
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a System.Drawing.Bitmap; anything else, null included, throws at
            // the cast or the save.
            MemoryStream _ms = new MemoryStream();

            ((System.Drawing.Bitmap)value).Save(_ms, System.Drawing.Imaging.ImageFormat.Bmp);

            System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage();

            bitmap.BeginInit();
            // Saving leaves the stream at its end, so it is rewound for the decoder to read from
            // the first byte.
            long position = _ms.Seek(0, SeekOrigin.Begin);
                // The MemoryStream is handed to the image as its source, so it is not disposed
                // here.
                bitmap.StreamSource = _ms;


            bitmap.EndInit();
            return bitmap;
        }

        /// <summary>
        /// Backwards binding.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: binding an image back to a bitmap is not supported.
            throw new System.NotSupportedException();
        }


        /// <summary>
        /// Converts a bitmap to an image source.
        /// </summary>
        /// <param name="inputImage"></param>
        /// <returns></returns>
        public static System.Windows.Media.ImageSource ToImageSource(System.Drawing.Bitmap inputImage)
        {
            // Same steps as Convert, without the cast. BMP is used so the pixels pass through
            // without lossy encoding.
            MemoryStream _ms = new MemoryStream();

            inputImage.Save(_ms, System.Drawing.Imaging.ImageFormat.Bmp);

            System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage();

            bitmap.BeginInit();
            // Rewind after saving, or the image would read from the end of the stream.
            long position = _ms.Seek(0, SeekOrigin.Begin);
            bitmap.StreamSource = _ms;


            bitmap.EndInit();
            return bitmap;
        }
        #endregion
    }
}
