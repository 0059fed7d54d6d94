/*
 * Holds the palette's loaded flag, its stored event handlers and the named controls of its layout,
 * and moves clash-level event handlers between clashes. HookSelectedClash takes the palette's
 * status and comment handlers off one clash and, when asked, puts them back on. The nested
 * PercentCompleteState carries one progress report and its palette together, so the report can be
 * applied to the progress bar later.
 */
namespace Brasatro.Talsavio.CMSGlobal.Controls
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using Brasatro.Talsavio.CMSGlobal.ClashReports;
    using Brasatro.Talsavio.CMSGlobal.Events;
    using Brasatro.Talsavio.CMSGlobal.Interface.Autocad;

    /// <summary>
    /// The elements of the layout built in ControlClashPalette.xaml.cs, as a XAML page would declare them, and
    /// the delegates behind the PropertyChanged, DataContextChanged and OnMouseOverClashTest events.
    /// </summary>
    public partial class ClashPaletteGui : UserControl, INotifyPropertyChanged, IPaletteSet
    {
        private bool isComponentLoaded;
        private PropertyChangedEventHandler propertyChangedHandler;
        private DependencyPropertyChangedEventHandler dataContextChangedHandler;
        private ClashPropertyEventhandler clashHovered;

        internal ClashPaletteGui OwnerPalette;
        internal CommandBinding HelpCommandBinding;
        internal ComboBox ClashTestComboBox;
        internal ToggleButton PinToggleButton;
        internal ToggleButton FilterToggleButton;
        internal ToggleButton GroupToggleButton;
        internal Button LoadConfigurationButton;
        internal StatusBar MainStatusBar;
        internal StatusBarItem StatusItem;
        internal TextBlock FilterLabel;
        internal RadioButton AllClashesRadio;
        internal TextBlock AllClashesCountText;
        internal RadioButton ActiveRadio;
        internal TextBlock ActiveCountText;
        internal RadioButton NewRadio;
        internal TextBlock NewCountText;
        internal RadioButton ReviewedRadio;
        internal TextBlock ReviewedCountText;
        internal RadioButton ApprovedRadio;
        internal TextBlock ApprovedCountText;
        internal RadioButton ResolvedRadio;
        internal StatusBarItem ProgressStatusBarItem;
        internal ProgressBar ProgressBar;
        internal ListView ClashListView;
        internal GroupBox SettingsGroupBox;
        /// <summary>
        /// Xceed WPF Toolkit inputs for the viewport size. Their Value is a nullable decimal, which
        /// is null while the box is empty.
        /// </summary>
        internal Xceed.Wpf.Toolkit.DecimalUpDown ViewportWidthUpDown;
        internal Xceed.Wpf.Toolkit.DecimalUpDown ViewportHeightUpDown;
        internal TabControl MainTabControl;
        internal TabItem ClashTabItem;
        internal Xceed.Wpf.Toolkit.PropertyGrid.PropertyGrid propertyGrid;

        /// <summary>
        /// Moves the status and comment relays from the clash selected before to the one selected now.
        /// </summary>
        private void HookSelectedClash(ClashResult clash, bool bAttach)
        {
            // A null clash is skipped, so a caller can pass an empty selection as it is.
            if (clash == null)
            {
                return;
            }
            // Removing the handlers first means a clash hooked twice still gets each handler only
            // once. Removing a handler that is not attached does nothing, so passing bAttach as
            // false simply detaches.
            clash.OnStatusChanged -= CurrentRecord_OnStatusChanged;
            clash.OnClashCommentAdded -= Comments_OnClashCommentAdded;
            clash.OnClashCommentEdited -= Comments_OnClashCommentEdited;
            clash.OnClashCommentRemoved -= Comments_OnClashCommentRemoved;
            if (bAttach)
            {
                clash.OnStatusChanged += CurrentRecord_OnStatusChanged;
                clash.OnClashCommentAdded += Comments_OnClashCommentAdded;
                clash.OnClashCommentEdited += Comments_OnClashCommentEdited;
                clash.OnClashCommentRemoved += Comments_OnClashCommentRemoved;
            }
        }

        /// <summary>
        /// A progress report handed to the UI thread: the bar shows its percentage.
        /// </summary>
        private class PercentCompleteState
        {
            public ClashPaletteGui Owner { get; set; }
            public ClashPropertiesEventArgs PropertyEventArgs { get; set; }

            public void UpdateProgressValue()
            {
                // PercentComplete runs from 0 to 100 as ClashResults.Open reports it; for example,
                // 3 of 4 clashes read gives 75. This matches a ProgressBar's default Maximum of
                // 100.
                Owner.ProgressBar.Value = PropertyEventArgs.PercentComplete;
            }
        }
    }
}
