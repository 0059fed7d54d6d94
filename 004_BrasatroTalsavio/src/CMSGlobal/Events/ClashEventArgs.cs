using System;
using System.Collections.Specialized;
using Brasatro.Talsavio.CMSGlobal.ClashReports;

namespace Brasatro.Talsavio.CMSGlobal.Events
{
    /// <summary>
    /// Event data of the clash lists: progress of a reading, its outcome, a value, the xrefs of a clash.
    /// </summary>
    public class ClashPropertiesEventArgs : EventArgs
    {
        public object Value { get; set; }
        public double FractionComplete { get; set; }
        public double PercentComplete { get; set; }
        public bool IsLoaded { get; set; }
        public bool HasData { get; set; }
        public bool HasXrefs { get; set; }
        public StringCollection XrefList { get; set; } = new StringCollection();
    }

    /// <summary>
    /// Event data of a change to the comments of a clash; the clash stamps itself on it.
    /// </summary>
    public class ClashCommentsEventArgs : EventArgs
    {
        public ClashResult ClashResult { get; set; }
    }

    public class AutoUpdateEventArgs : EventArgs
    {
        public Version CurrentVersion { get; set; }
        public Version InstalledVersion { get; set; }
    }

    public class DisciplineObjectEventArgs : EventArgs
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string FileName { get; set; }
    }

    public class FieldObjectEventArgs : EventArgs
    {
    }

    public class FieldObjectObjectCollectionEventArgs : EventArgs
    {
    }
}
