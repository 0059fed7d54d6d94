using Autodesk.AutoCAD.Windows;
using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Events;
using System;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Palettes
{

    /// <summary>
    /// Palette for Clash Management.
    /// </summary>
    public partial class ClashManagementPaletteSet : cmsBasePalette, IDisposable
    {
        #region Event Handling.



        #region Event raised when user clicks on "View Reset Button".
        /// <summary>
        /// Event raised when user clicks on "View Reset Button".
        /// </summary>
        public event ClashPropertyEventhandler OnViewResetClicked
        {
            // Subscribers attach directly to the backing delegate, so adding the same handler
            // twice makes it run twice, and adding null leaves the list unchanged.
            add { clashPropertyHandler1 += value; }
            // Removal drops only the last matching occurrence of the handler; removing one that
            // was never added changes nothing and throws nothing.
            remove { clashPropertyHandler1 -= value; }
        }
        #endregion

        #region Event raised when user clicks on "Comment".
        /// <summary>
        /// Event raised when user clicks on "Comment".
        /// </summary>
        public event ClashCommentsEventhandler OnClashCommentAdded
        {
            // Added, deleted and edited comments share a delegate type but each event has its own
            // backing delegate, so a handler subscribed here receives none of the deletions or
            // edits.
            add { clashCommentAddedHandler += value; }
            remove { clashCommentAddedHandler -= value; }
        }
        #endregion

        #region Event raised when user clicks on "Comment Delete".
        /// <summary>
        /// Event raised when user clicks on "Comment Delete".
        /// </summary>
        public event ClashCommentsEventhandler OnClashCommentDeleted
        {
            add { clashCommentDeletedHandler += value; }
            remove { clashCommentDeletedHandler -= value; }
        }
        #endregion

        #region Event raised when user clicks on "Comment Edit".
        /// <summary>
        /// Event raised when user clicks on "Comment Edit".
        /// </summary>
        public event ClashCommentsEventhandler OnClashCommentEdited
        {
            add { clashCommentEditedHandler += value; }
            remove { clashCommentEditedHandler -= value; }
        }
        #endregion

        #region Event raised when user select a clash member in the tree.
        /// <summary>
        /// Event raised when user select a clash member in the tree.
        /// </summary>
        public event ClashPropertyEventhandler OnClashMemberSelected
        {
            // Selection and unselection keep separate delegates, so a listener that tracks the
            // current selection has to subscribe to both.
            add { clashMemberSelectedHandler += value; }
            remove { clashMemberSelectedHandler -= value; }
        }
        #endregion


        #region Event raised when user unselects a clash member in the tree.
        /// <summary>
        /// Event raised when user unselects a clash member in the tree.
        /// </summary>
        public event ClashPropertyEventhandler OnClashMemberUnselected
        {
            add { clashMemberUnselectedHandler += value; }
            remove { clashMemberUnselectedHandler -= value; }
        }
        #endregion

        #region Event raised when user changes clash report root folder.
        /// <summary>
        /// Event raised when user changes clash report root folder.
        /// </summary>
        public event ClashConfigEventHandler OnClashReportRootFolderChanged
        {
            // The numbered config delegates map one to one onto events: 1 is root folder, 2 load
            // configuration, 3 test prefix, 4 model format. All share one delegate type, so
            // swapping a number here compiles and silently sends a handler the wrong notification.
            add { clashConfigHandler1 += value; }
            remove { clashConfigHandler1 -= value; }
        }
        #endregion

        #region Event raised when user clicks on "Load Configuration".
        /// <summary>
        /// Event raised when user clicks on "Load Configuration".
        /// </summary>
        public event ClashConfigEventHandler OnLoadConfigurationClicked
        {
            add { clashConfigHandler2 += value; }
            remove { clashConfigHandler2 -= value; }
        }
        #endregion

        #region Event raised when user changes clash test prefix.
        /// <summary>
        /// Event raised when user changes clash test prefix.
        /// </summary>
        public event ClashConfigEventHandler OnClashTestPrefixChanged
        {
            add { clashConfigHandler3 += value; }
            remove { clashConfigHandler3 -= value; }
        }
        #endregion

        #region Event raised when user changes model format value.
        /// <summary>
        /// Event raised when user changes model format value.
        /// </summary>
        public event ClashConfigEventHandler OnModelFormatChanged
        {
            add { clashConfigHandler4 += value; }
            remove { clashConfigHandler4 -= value; }
        }
        #endregion

        #region Event raised when user changes area length.
        /// <summary>
        /// Event raised when user changes area length.
        /// </summary>
        public event ClashConfigEventHandler OnAreaLengthChanged
        {
            // Area length uses the config delegate type but a named delegate outside the numbered
            // set.
            add { areaLengthChangedHandler += value; }
            remove { areaLengthChangedHandler -= value; }
        }
        #endregion

        #region Event raised when viewport height value changes.
        /// <summary>
        /// Event raised when viewport height value changes.
        /// </summary>
        public event ClashViewerEventhandler OnViewportHeightChanged
        {
            // The numbered viewer delegates map as 1 height, 2 width, 3 moved, 4 resized; the same
            // type sharing means a swapped number here also compiles.
            add { clashViewerHandler1 += value; }
            remove { clashViewerHandler1 -= value; }
        }
        #endregion

        #region Event raised when viewport width value changes.
        /// <summary>
        /// Event raised when viewport width value changes.
        /// </summary>
        public event ClashViewerEventhandler OnViewportWidthChanged
        {
            add { clashViewerHandler2 += value; }
            remove { clashViewerHandler2 -= value; }
        }
        #endregion

        #region Event raised when user moves palette.
        /// <summary>
        /// Event raised when user moves palette.
        /// </summary>
        public event ClashViewerEventhandler OnPaletteMoved
        {
            add { clashViewerHandler3 += value; }
            remove { clashViewerHandler3 -= value; }
        }
        #endregion

        #region Event raised when user resizes the palette.
        /// <summary>
        /// Event raised when user resizes the palette.
        /// </summary>
        public event ClashViewerEventhandler OnPaletteResized
        {
            add { clashViewerHandler4 += value; }
            remove { clashViewerHandler4 -= value; }
        }
        #endregion



        #endregion




    }//End of class.
}//End of package.
