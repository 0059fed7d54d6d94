/*
 * Builds the AutoCAD palette set that hosts the clash management UI and exposes its activity as
 * custom events. The constructor passes a name, a localized title and an id to the base palette,
 * then sets window style, icon and minimum size. It also hooks the inherited closed event so the
 * transparency overrule is reset whenever the set closes. Each public event shown stores its
 * subscribers in a private delegate field through explicit add and remove accessors. The remaining
 * fields keep viewer, model, configuration and binding state shared by the other parts of the
 * class.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Data;
using System.Windows.Forms.Integration;
using Autodesk.AutoCAD.Windows;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Events;
using Brasatro.Talsavio.CMSGlobal;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.CMSGlobal.Configuration;
using Brasatro.Talsavio.CMSGlobal.Controls;
using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.CMSGlobal.Interface.Autocad;
using Brasatro.Talsavio.CMSGlobal.Interface.Plugins;
using ClashEditor;
using UiResources = Brasatro.Talsavio.CMSGlobal.Properties.Resources;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Palettes
{
    public partial class ClashManagementPaletteSet : cmsBasePalette, IDisposable
    {
        /// <summary>
        /// Backing delegate for OnClashViewerLoaded; it stays null until the first handler is
        /// added, so any code raising it must check for null first.
        /// </summary>
        private ClashViewerEventhandler clashViewerLoadedHandler;

        /// <summary>
        /// Backs the PaletteSetClosed event declared in this class, which is a separate member from
        /// the inherited event the constructor subscribes to.
        /// </summary>
        private ClashViewerEventhandler clashViewerClosed;

        /// <summary>
        /// Backing delegate for OnClashResultSelectionChanged.
        /// </summary>
        private ClashPropertyEventhandler clashResultSelectionHandler;

        /// <summary>
        /// Backing delegate for OnActiveModelChanged.
        /// </summary>
        private ClashPropertyEventhandler activeModelChangedHandler;

        /// <summary>
        /// The checked and unchecked toggle fields come in pairs, one delegate for each state
        /// change.
        /// </summary>
        private ClashPropertyEventhandler viewToggleCheckedHandler;

        private ClashPropertyEventhandler viewToggleUncheckedHandler;

        private ClashPropertyEventhandler isolateClashCheckedHandler;

        private ClashPropertyEventhandler isolateClashUncheckedHandler;

        private ClashPropertyEventhandler viewResetClickedHandler;

        /// <summary>
        /// The comment handlers share the ClashCommentsEventhandler type, so one method can
        /// subscribe to add, delete and edit notifications.
        /// </summary>
        private ClashCommentsEventhandler clashCommentAddedHandler;

        private ClashCommentsEventhandler clashCommentDeletedHandler;

        private ClashCommentsEventhandler clashCommentEditedHandler;

        private ClashPropertyEventhandler clashMemberSelectedHandler;

        private ClashPropertyEventhandler clashMemberUnselectedHandler;

        /// <summary>
        /// The configuration handlers use ClashConfigEventHandler, a different delegate type from
        /// the viewer and property handlers.
        /// </summary>
        private ClashConfigEventHandler clashReportRootFolderChangedHandler;

        private ClashConfigEventHandler loadConfigurationClickedHandler;

        private ClashConfigEventHandler clashTestPrefixChangedHandler;

        private ClashConfigEventHandler modelFormatChangedHandler;

        private ClashConfigEventHandler areaLengthChangedHandler;

        private ClashViewerEventhandler viewportHeightChangedHandler;

        private ClashViewerEventhandler viewportWidthChangedHandler;

        private ClashViewerEventhandler paletteMovedHandler;

        private ClashViewerEventhandler paletteResizedHandler;

        private ClashViewerEventhandler paletteSetShowDockBarHandler;

        private ClashViewerEventhandler paletteTitleBarLocationChangedHandler;

        private ClashViewerEventhandler paletteSetDestroyedHandler;

        private ClashViewerEventhandler applyClickedHandler;

        private ClashViewerEventhandler selectConfigurationClickedHandler;

        private ClashViewerEventhandler selectedTabPageChangedHandler;

        private ClashViewerEventhandler commentsEditedHandler;

        private ClashViewerEventhandler statusChangedHandler;

        private ClashViewerEventhandler purgeClashesClickedHandler;

        private ClashViewerEventhandler resolveClashClickedHandler;

        private ClashViewerEventhandler clashViewerUnloadedHandler;

        private ClashViewerEventhandler clashViewerVisibilityChangedHandler;

        private ClashViewerEventhandler clashOpenCompleteHandler;

        private ClashViewerEventhandler filterChangedHandler;

        private ClashViewerEventhandler clashTestUnloadedHandler;

        private ClashViewerEventhandler areaChangedHandler;

        private ClashConfigEventHandler clashConfigurationChangedHandler;

        private ClashConfigEventHandler colorChangedHandler;

        //Váriáveis usadas no Clash Management.

        private TransparencyOverrule highlightClashOverrule;

        private bool isViewerReady;

        private bool isMoveInProgress;

        private ConfigurationSettings settings;

        internal bool awaitingNamedDrawing;

        internal bool isModelLoaded;

        internal bool isCommentsDirty;

        internal bool isViewerSynced;

        /// <summary>
        /// Static, so one value is shared by every instance of the palette set.
        /// </summary>
        internal static bool isCrossDocumentEnabled;

        private ModelCollection modelCollection;

        internal StringCollection selectedItemIds;

        internal bool isClosing;

        internal bool isReloadRequired;

        private Binding activeModelNameBinding;

        private Binding configurationFileBinding;

        private Binding configurationBinding;

        private Binding selectedClashTestIndexBinding;

        private Binding selectedClashIndexBinding;

        private bool isHostedOnLoad;

        private ConfigurationSettings configSettings;

        private Autodesk.AutoCAD.ApplicationServices.DocumentCollection documentCollection;

        private bool darkThemeEnabled;

        public bool bSaveBinary;

        /// <summary>
        /// Public field that exposes the WPF-in-WinForms host directly to outside code.
        /// </summary>
        public ElementHost _ClashViewerHost;

        private object activeViewerState;

        private ClashPaletteGui primaryPaletteGui;

        private ClashPaletteGui clashViewerControl;

        private ConfigurationEditor configurationEditor;

        private string currentPaletteName;

        /// <summary>
        /// Public static, so every instance and any outside caller sees the same plugin set;
        /// nothing in this part of the class assigns it.
        /// </summary>
        public static ClashPluginObjects InstalledPlugins;

        /// <summary>
        /// Not initialized here, so it is null until another member assigns a list.
        /// </summary>
        private List<IPaletteSet> paletteSets;

        private bool disposing;

        private bool clashEnvironmentActive;

        private Autodesk.AutoCAD.Windows.Palette activeTabPalette;

        private bool isLoaded;

        private bool clashTypeIndexInvalid;

        private string clashDataPath;

        private string clashTestPrefixValue;

        /// <summary>
        /// Even when empty, an explicit static constructor gives static fields precise
        /// initialization timing: they are set up on first access to the type, not at an earlier
        /// point chosen by the runtime.
        /// </summary>
        static ClashManagementPaletteSet()
        {
        }

        /// <summary>
        /// The base call receives the palette name, the localized title and the palette id, in that
        /// order.
        /// </summary>
        public ClashManagementPaletteSet()
            : base(ClashManagementPaletteSet.PaletteName, Localization.Resources.PaletteSet, ClashManagementPaletteSet.PaletteId)
        {
            // Bitwise OR combines the flags, giving the window an auto-hide button, a close button
            // and a properties menu.
            this.Style = (PaletteSetStyles.ShowAutoHideButton | PaletteSetStyles.ShowCloseButton | PaletteSetStyles.ShowPropertiesMenu);
            this.Icon = UiResources.app;
            // The minimum size comes from the application settings, so it can change without
            // rebuilding this constructor.
            this.MinimumSize = Settings.Default.MinimumSize;
            // The base qualifier binds to the inherited closed event, not to the same-named event
            // declared below. Subscribers to this class's PaletteSetClosed therefore do not
            // receive this notification.
            base.PaletteSetClosed += new EventHandler(this.ResetTransparencyOverrule);
        }

        /// <summary>
        /// Adding a handler combines it with the existing delegate, and removing one that was never
        /// added leaves the field unchanged.
        /// </summary>
        public event ClashViewerEventhandler OnClashViewerLoaded
        {
            add { this.clashViewerLoadedHandler += value; }
            remove { this.clashViewerLoadedHandler -= value; }
        }

        /// <summary>
        /// This declaration hides the inherited PaletteSetClosed event. Code typed as this class
        /// subscribes here, while code typed as the base class reaches the base event.
        /// </summary>
        public event ClashViewerEventhandler PaletteSetClosed
        {
            add { this.clashViewerClosed += value; }
            remove { this.clashViewerClosed -= value; }
        }

        public event ClashPropertyEventhandler OnClashResultSelectionChanged
        {
            add { this.clashResultSelectionHandler += value; }
            remove { this.clashResultSelectionHandler -= value; }
        }

        public event ClashPropertyEventhandler OnActiveModelChanged
        {
            add { this.activeModelChangedHandler += value; }
            remove { this.activeModelChangedHandler -= value; }
        }

        /// <summary>
        /// Listeners tracking the toggle state need to subscribe to both this event and
        /// OnViewToggleUnchecked.
        /// </summary>
        public event ClashPropertyEventhandler OnViewToggleChecked
        {
            add { this.viewToggleCheckedHandler += value; }
            remove { this.viewToggleCheckedHandler -= value; }
        }

        public event ClashPropertyEventhandler OnViewToggleUnchecked
        {
            add { this.viewToggleUncheckedHandler += value; }
            remove { this.viewToggleUncheckedHandler -= value; }
        }

        /// <summary>
        /// Isolation follows the same checked and unchecked pairing as the view toggle events.
        /// </summary>
        public event ClashPropertyEventhandler OnIsolateClashChecked
        {
            add { this.isolateClashCheckedHandler += value; }
            remove { this.isolateClashCheckedHandler -= value; }
        }

        public event ClashPropertyEventhandler OnIsolateClashUnchecked
        {
            add { this.isolateClashUncheckedHandler += value; }
            remove { this.isolateClashUncheckedHandler -= value; }
        }
    }
}
