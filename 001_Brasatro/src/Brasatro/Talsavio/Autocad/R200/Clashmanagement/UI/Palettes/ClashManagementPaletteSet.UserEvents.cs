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
            add { viewResetClickedHandler += value; }
            // Removal drops only the last matching occurrence of the handler; removing one that
            // was never added changes nothing and throws nothing.
            remove { viewResetClickedHandler -= value; }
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
            // Each config event has its own backing delegate. All share one delegate type, so
            // swapping a field here compiles and silently sends a handler the wrong notification.
            add { clashReportRootFolderChangedHandler += value; }
            remove { clashReportRootFolderChangedHandler -= value; }
        }
        #endregion

        #region Event raised when user clicks on "Load Configuration".
        /// <summary>
        /// Event raised when user clicks on "Load Configuration".
        /// </summary>
        public event ClashConfigEventHandler OnLoadConfigurationClicked
        {
            add { loadConfigurationClickedHandler += value; }
            remove { loadConfigurationClickedHandler -= value; }
        }
        #endregion

        #region Event raised when user changes clash test prefix.
        /// <summary>
        /// Event raised when user changes clash test prefix.
        /// </summary>
        public event ClashConfigEventHandler OnClashTestPrefixChanged
        {
            add { clashTestPrefixChangedHandler += value; }
            remove { clashTestPrefixChangedHandler -= value; }
        }
        #endregion

        #region Event raised when user changes model format value.
        /// <summary>
        /// Event raised when user changes model format value.
        /// </summary>
        public event ClashConfigEventHandler OnModelFormatChanged
        {
            add { modelFormatChangedHandler += value; }
            remove { modelFormatChangedHandler -= value; }
        }
        #endregion

        #region Event raised when user changes area length.
        /// <summary>
        /// Event raised when user changes area length.
        /// </summary>
        public event ClashConfigEventHandler OnAreaLengthChanged
        {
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
            // The viewer events share one delegate type too, so a swapped backing field here also
            // compiles.
            add { viewportHeightChangedHandler += value; }
            remove { viewportHeightChangedHandler -= value; }
        }
        #endregion

        #region Event raised when viewport width value changes.
        /// <summary>
        /// Event raised when viewport width value changes.
        /// </summary>
        public event ClashViewerEventhandler OnViewportWidthChanged
        {
            add { viewportWidthChangedHandler += value; }
            remove { viewportWidthChangedHandler -= value; }
        }
        #endregion

        #region Event raised when user moves palette.
        /// <summary>
        /// Event raised when user moves palette.
        /// </summary>
        public event ClashViewerEventhandler OnPaletteMoved
        {
            add { paletteMovedHandler += value; }
            remove { paletteMovedHandler -= value; }
        }
        #endregion

        #region Event raised when user resizes the palette.
        /// <summary>
        /// Event raised when user resizes the palette.
        /// </summary>
        public event ClashViewerEventhandler OnPaletteResized
        {
            add { paletteResizedHandler += value; }
            remove { paletteResizedHandler -= value; }
        }
        #endregion



        #endregion




    }//End of class.
}//End of package.
