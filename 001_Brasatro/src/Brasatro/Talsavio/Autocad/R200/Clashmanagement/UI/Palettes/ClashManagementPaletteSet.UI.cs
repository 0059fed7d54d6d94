/*
 * Exposes the palette set's notifications as fourteen ClashViewerEventhandler events. Each event
 * has explicit add and remove accessors that combine subscribers into, or strip them from, a
 * delegate field of the same class named after the event. Callers attach and detach only through
 * these events.
 */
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
        public event ClashViewerEventhandler OnPaletteSetShowDockBar
        {
            // Adding the same handler twice puts it in the invocation list twice, so it runs twice
            // per raise and needs two removals.
            add { paletteSetShowDockBarHandler += value; }
            // Removing a handler that was never added leaves the field unchanged. Removing the
            // last one sets the field to null, so any code invoking it must check for null first.
            remove { paletteSetShowDockBarHandler -= value; }
        }
        public event ClashViewerEventhandler OnPaletteTitleBarLocationChanged
        {
            add { paletteTitleBarLocationChangedHandler += value; }
            remove { paletteTitleBarLocationChangedHandler -= value; }
        }
        public event ClashViewerEventhandler OnPaletteSetDestroyed
        {
            add { paletteSetDestroyedHandler += value; }
            remove { paletteSetDestroyedHandler -= value; }
        }
        public event ClashViewerEventhandler OnApplyClicked
        {
            add { applyClickedHandler += value; }
            remove { applyClickedHandler -= value; }
        }
        public event ClashViewerEventhandler OnSelectConfigurationClicked
        {
            add { selectConfigurationClickedHandler += value; }
            remove { selectConfigurationClickedHandler -= value; }
        }
        public event ClashViewerEventhandler OnSelectedTabPageChanged
        {
            add { selectedTabPageChangedHandler += value; }
            remove { selectedTabPageChangedHandler -= value; }
        }
        public event ClashViewerEventhandler OnCommentsEdited
        {
            add { commentsEditedHandler += value; }
            remove { commentsEditedHandler -= value; }
        }
        public event ClashViewerEventhandler OnStatusChanged
        {
            add { statusChangedHandler += value; }
            remove { statusChangedHandler -= value; }
        }
        public event ClashViewerEventhandler OnPurgeClashesClicked
        {
            add { purgeClashesClickedHandler += value; }
            remove { purgeClashesClickedHandler -= value; }
        }
        public event ClashViewerEventhandler OnResolveClashClicked
        {
            add { resolveClashClickedHandler += value; }
            remove { resolveClashClickedHandler -= value; }
        }
        public event ClashViewerEventhandler OnClashViewerUnloaded
        {
            add { clashViewerUnloadedHandler += value; }
            remove { clashViewerUnloadedHandler -= value; }
        }
        public event ClashViewerEventhandler OnClashViewerVisibilityChanged
        {
            add { clashViewerVisibilityChangedHandler += value; }
            remove { clashViewerVisibilityChangedHandler -= value; }
        }
        public event ClashViewerEventhandler OnClashOpenComplete
        {
            add { clashOpenCompleteHandler += value; }
            remove { clashOpenCompleteHandler -= value; }
        }
        /// <summary>
        /// Uses the same accessor pattern. While a subscriber stays attached, the field holds a
        /// reference to its target, which keeps that object reachable as long as the palette set
        /// is. Long-lived listeners should detach through remove when they are done.
        /// </summary>
        public event ClashViewerEventhandler OnFilterChanged
        {
            add { filterChangedHandler += value; }
            remove { filterChangedHandler -= value; }
        }

    }
}
