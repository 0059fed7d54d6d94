using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Brasatro.Talsavio.CMSGlobal.Events;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    /// <summary>
    /// One of the objects of a clash, as a clash report lists it: its object attribute (the entity handle), layer,
    /// path link and smart tags (the "FilePath" tag names its model file).
    /// </summary>
    [Serializable]
    [XmlRoot("clashobject")]
    [XmlType("clashobject")]
    public class ClashObject
    {
        public event ClashMemberEventhandler OnCustomHighlightColorEnabled;
        public event ClashMemberEventhandler OnCustomHighlightColorDisabled;
        public event ClashMemberEventhandler OnCustomHighlightColorChanged;

        [XmlElement("objectattribute")]
        public ObjectAttribute ObjectAttribute { get; set; }

        [XmlElement("layer")]
        public string Layer { get; set; }

        [XmlElement("pathlink")]
        public PathLink PathLink { get; set; }

        [XmlArray("smarttags")]
        public SmartTags SmartTags { get; set; }

        /// <summary>
        /// Whether the object lies in another model than the one the clash is viewed from.
        /// </summary>
        [XmlIgnore]
        public bool IsXref { get; set; }

        [XmlIgnore]
        public string EntityHandle
        {
            get { return ObjectAttribute?.Value; }
        }

        [XmlIgnore]
        public string FullPath
        {
            get { return SmartTags?.FirstOrDefault(t => t.Name == "FilePath")?.Value; }
        }

        /// <summary>
        /// The file name of the object's model.
        /// </summary>
        [XmlIgnore]
        public string Name
        {
            get { return System.IO.Path.GetFileName(FullPath); }
        }

        /// <summary>
        /// The folder of the object's model.
        /// </summary>
        [XmlIgnore]
        public string Path
        {
            get { return SmartTags?.FilePath; }
        }
    }

    [Serializable]
    [XmlRoot("clashobjects")]
    public class ClashObjects : List<ClashObject>
    {
    }

    /// <summary>
    /// The point of a clash; the report gives it in model units, ClashPointLocation in drawing units.
    /// </summary>
    [Serializable]
    [XmlRoot("clashpoint")]
    [XmlType("clashpoint")]
    public class ClashPoint
    {
        [XmlElement("pos3f")]
        public Pos3f Pos3f { get; set; } = new Pos3f();

        [XmlIgnore]
        public Point3D ClashPointLocation
        {
            get
            {
                double factor = ClashResultsBase.ModelConversionFactor;
                return new Point3D { X = Pos3f.X * factor, Y = Pos3f.Y * factor, Z = Pos3f.Z * factor };
            }
        }
    }
}
