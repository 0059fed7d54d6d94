/*
 * Stores a date and time as six plain int fields, which XmlSerializer writes as year, month, day,
 * hour, minute and second attributes. The DateTime constructor copies those parts, and
 * SystemDateTime rebuilds a DateTime from them. The setters accept any int, so validity is checked
 * only when SystemDateTime builds a value.
 */
using System;
using System.Xml.Serialization;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    [Serializable]
    [XmlType("date")]
    [XmlRoot("date")]
    public class Date
    {
        private int iyear;
        private int imonth;
        private int iday;
        private int ihour;
        private int iminute;
        private int isecond;

        #pragma warning disable 1591

        public Date() { }

        public Date(System.DateTime _DateTime)
        {
            // Milliseconds and the DateTime Kind are dropped, so a round trip keeps whole seconds
            // only.
            this.Year = _DateTime.Year;
            this.Month = _DateTime.Month;
            this.Day = _DateTime.Day;
            this.Hour = _DateTime.Hour;
            this.Minute = _DateTime.Minute;
            this.Second = _DateTime.Second;
        }

        [XmlAttribute(AttributeName = "year")]
        public int Year
        {
            get { return this.iyear; }
            set { this.iyear = value; }
        }

        [XmlAttribute(AttributeName = "month")]
        public int Month
        {
            get { return this.imonth; }
            set { this.imonth = value; }
        }

        [XmlAttribute(AttributeName = "day")]
        public int Day
        {
            get { return this.iday; }
            set { this.iday = value; }
        }

        [XmlAttribute(AttributeName = "hour")]
        public int Hour
        {
            get { return this.ihour; }
            set { this.ihour = value; }
        }

        [XmlAttribute(AttributeName = "minute")]
        public int Minute
        {
            get { return this.iminute; }
            set { this.iminute = value; }
        }

        [XmlAttribute(AttributeName = "second")]
        public int Second
        {
            get { return this.isecond; }
            set { this.isecond = value; }
        }

        public override string ToString()
        {
            string sresult;
            try
            {
                System.DateTime _DateTime = SystemDateTime;
                // hh is a 12-hour clock with a culture AM/PM marker, so hour 14 prints as 02
                // followed by the PM designator; the / and : separators also come from the current
                // culture.
                sresult = _DateTime.ToString("dd/MM/yyyy hh:mm:ss tt"); 
            }
            catch
            {
                // Invalid parts, such as the all-zero fields of a parameterless Date, land here
                // and yield the type name.
                sresult = base.ToString(); 
            }
            return sresult;
           
        }

        public System.DateTime SystemDateTime
        {
            // The DateTime constructor throws ArgumentOutOfRangeException when the stored parts do
            // not form a real date, for example month 13 or year 0.
            get { return new System.DateTime(this.Year, this.Month, this.Day, this.Hour, this.Minute, this.Second); }
        }


    }
    #pragma warning restore
}
