/*
 * Converts Point3D values to and from comma-separated text of three numbers, and passes every
 * other type to the base TypeConverter. Both directions use the invariant culture, so the decimal
 * separator is a dot whatever the culture argument.
 */
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using System;
using System.ComponentModel;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports.Converters
{
    public class ClashPointConverter : TypeConverter
    {
        public ClashPointConverter() : base()
        {}

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }
      /// Обработка конвертирования типов
      public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
      {
          string[] coords;
          Point3D d3 = new Point3D();
          if (value is string)
          {
              // For example "1.5,2,-3" yields X 1.5, Y 2, Z -3; parts after the third are ignored,
              // and fewer than three parts throw IndexOutOfRangeException.
              coords = ((string)value).Split(',');
              d3.X = Convert.ToDouble(coords[0], System.Globalization.CultureInfo.InvariantCulture);
              d3.Y = Convert.ToDouble(coords[1], System.Globalization.CultureInfo.InvariantCulture);
              d3.Z = Convert.ToDouble(coords[2], System.Globalization.CultureInfo.InvariantCulture);
              return d3;
          }
          return base.ConvertFrom(context, culture, value);
      }

      public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
      {
          Point3D d3;
          if (destinationType == typeof(string))
          {
              // The value must be a Point3D here; output such as 1.5,2,-3 has the same form that
              // ConvertFrom parses.
              d3 = (Point3D)value;
              return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", d3.X, d3.Y, d3.Z);
          }
          return base.ConvertTo(context, culture, value, destinationType);
      }
    }
}
