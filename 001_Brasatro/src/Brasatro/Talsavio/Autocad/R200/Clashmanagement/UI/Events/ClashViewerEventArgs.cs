using System;
using System.Collections.Specialized;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Events
{
    /// <summary>
    /// What the palette hands on to the plug-in: its visibility, a clash report file and its xrefs, or a value such as
    /// a viewport size.
    /// </summary>
    public class ClashViewerEventArgs : EventArgs
    {
        public bool Visible { get; set; }
        public string FileName { get; set; }
        public bool HasXrefs { get; set; }
        public StringCollection XrefList { get; set; } = new StringCollection();
        public object Value { get; set; }
    }
}
