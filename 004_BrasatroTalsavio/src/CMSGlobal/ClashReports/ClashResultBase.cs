using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Brasatro.Talsavio.CMSGlobal.Events;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    /// <summary>
    /// Base of a clash result of a clash report: its name, status, clash point and clashing objects.
    /// </summary>
    [Serializable]
    public abstract class ClashResultBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Status given to new comments; a clash set to Disabled stores it here.
        /// </summary>
        public static Status ActiveStatus;

        /// <summary>
        /// The clash's node in its report, set by whoever reads the clash from the report.
        /// </summary>
        protected internal XmlNode xmlData;
        protected string _sName;
        protected internal Status _Status;
        private ClashObjects clashObjects = new ClashObjects();

        public abstract event PropertyChangedEventHandler PropertyChanged;
        public abstract event ClashMemberEventhandler OnColorHighlightColorChanged;
        public abstract event ClashMemberEventhandler OnColorHighlightColorEnabled;
        public abstract event ClashMemberEventhandler OnColorHighlightColorDisabled;
        public abstract event ClashCommentEventhandler OnClashCommentIDUpdated;

        public abstract string Name { get; set; }
        public abstract Status ResultStatus { get; set; }
        [XmlIgnore]
        public abstract ClashObject Member01 { get; set; }
        [XmlIgnore]
        public abstract ClashObject Member02 { get; set; }

        [XmlArray("clashobjects"), Browsable(false)]
        public ClashObjects ClashObjects
        {
            get { return clashObjects; }
            set { clashObjects = value ?? new ClashObjects(); }
        }

        [XmlElement("clashpoint"), Browsable(false)]
        public ClashPoint Location { get; set; } = new ClashPoint();

        /// <summary>
        /// The clash's snapshot image, relative to the report's folder.
        /// </summary>
        [XmlAttribute("href"), Browsable(false)]
        public string Image { get; set; }

        /// <summary>
        /// The model the clash is viewed from; members of other models are xrefs.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public string ActiveModel { get; set; }

        /// <summary>
        /// The host's saved view of the clash.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public object View { get; set; }

        [XmlIgnore, Browsable(false)]
        public bool HasXrefs
        {
            get { return ClashObjects.Any(o => o.IsXref); }
        }

        protected abstract void Comments_PropertyChanged(object sender, PropertyChangedEventArgs e);

        public override string ToString()
        {
            return Name;
        }
    }
}
