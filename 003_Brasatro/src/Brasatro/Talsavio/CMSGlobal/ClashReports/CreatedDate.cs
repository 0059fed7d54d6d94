/*
 * Wraps a Date so that XmlSerializer writes it as a createddate element with a nested date
 * element, and it can be stamped with the current local time.
 */
using System;
using System.Xml.Serialization;
using System.Xml;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    [Serializable]
    [XmlRoot("createddate")]
    [XmlInclude(typeof(Date))]
    [XmlType("createddate")]
    public class CreatedDate
    {
        private Date dDate;

        #pragma warning disable 1591

        public CreatedDate() { }

        public CreatedDate(bool SetDate)
        {
            // The flag's value is ignored: both true and false store the current local time,
            // truncated to whole seconds by Date.
            this.Date = new Date(DateTime.Now);
        }

        [XmlElement("date")]
        public Date Date
        {
            get { return this.dDate; }
            set { this.dDate = value; }
        }


        public override string ToString()
        {
            string sresult;
            // If Date is null or holds invalid parts, the exception is swallowed and the type name
            // is returned instead.
            try { sresult = this.Date.ToString(); } catch { sresult = base.ToString(); }
            
            return sresult;
        }
        #pragma warning restore
    }
}
