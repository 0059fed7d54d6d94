using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Events;
using System;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Threading;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Palettes
{
    public partial class ClashManagementPaletteSet : cmsBasePalette, IDisposable
    {
        /// <summary>
        /// Each event forwards to its own delegate field, so raising code must invoke the field
        /// that matches the event. Add and remove do a plain read-modify-write on that field with
        /// no lock, so subscribe and unsubscribe from one thread at a time.
        /// </summary>
        public event ClashViewerEventhandler OnPaletteSetShowDockBar
        {
            // A handler added twice runs twice on each raise. Adding null changes nothing.
            add { clashViewerHandler5 += value; }
            // Removal drops only the last matching entry, and removing a handler that was never
            // added does nothing. A module that resubscribes should remove its handler first to
            // avoid duplicate calls.
            remove { clashViewerHandler5 -= value; }
        }
        public event ClashViewerEventhandler OnPaletteTitleBarLocationChanged
        {
            add { clashViewerHandler6 += value; }
            remove { clashViewerHandler6 -= value; }
        }
        public event ClashViewerEventhandler OnPaletteSetDestroyed
        {
            add { clashViewerHandler7 += value; }
            remove { clashViewerHandler7 -= value; }
        }
        public event ClashViewerEventhandler OnApplyClicked
        {
            add { applyClickedHandler += value; }
            remove { applyClickedHandler -= value; }
        }
        public event ClashViewerEventhandler OnSelectConfigurationClicked
        {
            add { clashViewerHandler9 += value; }
            remove { clashViewerHandler9 -= value; }
        }
        public event ClashViewerEventhandler OnSelectedTabPageChanged
        {
            add { clashViewerHandler10 += value; }
            remove { clashViewerHandler10 -= value; }
        }
        public event ClashViewerEventhandler OnCommentsEdited
        {
            add { clashViewerHandler11 += value; }
            remove { clashViewerHandler11 -= value; }
        }
        public event ClashViewerEventhandler OnStatusChanged
        {
            add { clashViewerHandler12 += value; }
            remove { clashViewerHandler12 -= value; }
        }
        public event ClashViewerEventhandler OnPurgeClashesClicked
        {
            add { clashViewerHandler13 += value; }
            remove { clashViewerHandler13 -= value; }
        }
        public event ClashViewerEventhandler OnResolveClashClicked
        {
            add { clashViewerHandler14 += value; }
            remove { clashViewerHandler14 -= value; }
        }
        public event ClashViewerEventhandler OnClashViewerUnloaded
        {
            add { clashViewerHandler15 += value; }
            remove { clashViewerHandler15 -= value; }
        }
        public event ClashViewerEventhandler OnClashViewerVisibilityChanged
        {
            add { clashViewerHandler16 += value; }
            remove { clashViewerHandler16 -= value; }
        }
        public event ClashViewerEventhandler OnClashOpenComplete
        {
            add { clashOpenCompleteHandler += value; }
            remove { clashOpenCompleteHandler -= value; }
        }
        public event ClashViewerEventhandler OnFilterChanged
        {
            add { clashViewerHandler18 += value; }
            remove { clashViewerHandler18 -= value; }
        }

    }
}
