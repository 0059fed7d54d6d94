using System.ComponentModel;
using Brasatro.Talsavio.CMSGlobal.ClashReports;

namespace Brasatro.Talsavio.CMSGlobal.Controls.Converters
{
    /// <summary>
    /// Converts between a clash status and its name, in any letter case.
    /// </summary>
    public class StringToStatusConverter : EnumConverter
    {
        public StringToStatusConverter()
            : base(typeof(Status))
        {
        }
    }
}
