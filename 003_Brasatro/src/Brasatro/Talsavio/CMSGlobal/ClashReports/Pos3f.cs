/*
 * Holds a 3D position that XmlSerializer writes as a pos3f element with x, y and z attributes; it
 * has no logic beyond the three values.
 */
using System;
using System.Xml.Serialization;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    [Serializable]
    [XmlType("pos3f")]
    [XmlRoot("pos3f")]
    public class Pos3f
    {
        private double dx;
        private double dz;
        private double dy;
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances while reading.
        /// </summary>
        public Pos3f() { }
        [XmlAttribute(AttributeName = "x")]
        public double X { get { return this.dx; } set { this.dx = value; } }

        [XmlAttribute(AttributeName = "y")]
        public double Y { get { return this.dy; } set { this.dy = value; } }
        [XmlAttribute(AttributeName = "z")]
        public double Z { get { return this.dz; } set { this.dz = value; } }
    }
}
