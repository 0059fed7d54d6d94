/*
 * Holds one name and value string pair, which XmlSerializer writes as name and value child
 * elements inside an objectattribute element. When either string is null, XmlSerializer leaves its
 * element out.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    [Serializable]
    [XmlRoot("objectattribute")]
    [XmlType("objectattribute")]
    public class ObjectAttribute
    {
        string sName;
        string sValue;
        /// <summary>
        /// Default constructor
        /// </summary>
        public ObjectAttribute()
        {

        }
        /// <summary>
        /// Nombre del objeto
        /// </summary>
        [XmlElement(ElementName = "name")]
        public string Name { get { return this.sName; } set { this.sName = value; } }
        /// <summary>
        /// valor del objeto
        /// </summary>
        [XmlElement(ElementName = "value")]
        public string Value { get { return this.sValue; } set { this.sValue = value; } }
    }
}
