/*
 * Builds and maintains a clash-management panel on the AutoCAD ribbon, with the tab and panel
 * looked up by id and created on demand. RefreshPanel ties the parts together: it can discard the
 * cached source, calls BuildPanelItems to fill a new one, and attaches it to the panel returned by
 * ClashPanel. The six buttons are static instances reused on every build, and all of them route
 * clicks to one ClashToggleCommand per build. Their checked state is seeded from palette and xref
 * settings. Reading the lookup properties adds a missing tab or panel to the ribbon, and most
 * failures are swallowed and reported only as false.
 */
namespace ClashEditor
{
    using Autodesk.Windows;
    using Brasatro.Talsavio;
    using Brasatro.Talsavio.Autocad.R200.Clashmanagement;
    using Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface;
    using Brasatro.Talsavio.CMSGlobal.Help;
    using Brasatro.Talsavio.CMSGlobal.Properties;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;

    /// <summary>
    /// Static, so the cached source and the button instances are shared by all callers for as long
    /// as the assembly stays loaded.
    /// </summary>
    internal static class ClashRibbonManager
    {
        /// <summary>
        /// Source built by BuildPanelItems. Null means no build has happened yet or a rebuild was
        /// requested. BuildPanelItems does nothing while this is non-null.
        /// </summary>
        internal static RibbonPanelSource PanelSource;
        private static bool deleteMenu;
        private static ImageHelper.AcadTheme autoCadTheme;
        /// <summary>
        /// Created once when the class is initialised. BuildPanelItems reconfigures these same
        /// objects on every build rather than creating new ones, so each rebuilt source holds the
        /// same button instances.
        /// </summary>
        private static RibbonToggleButton showPaletteButton = new RibbonToggleButton();
        private static RibbonToggleButton isolateClashButton = new RibbonToggleButton();
        private static RibbonToggleButton loadXrefsButton = new RibbonToggleButton();
        private static RibbonButton purgeButton = new RibbonButton();
        private static RibbonButton resetViewButton = new RibbonButton();
        private static RibbonButton loadConfigButton = new RibbonButton();

        /// <summary>
        /// Backed by deleteMenu with no validation or side effects in either accessor.
        /// </summary>
        public static bool DeleteMenu
        {
            get => 
                deleteMenu;
            set
            {
                deleteMenu = value;
            }
        }

        /// <summary>
        /// Stores the theme value as given, with no side effects in either accessor.
        /// </summary>
        public static ImageHelper.AcadTheme AutoCADTheme
        {
            get => 
                autoCadTheme;
            set
            {
                autoCadTheme = value;
            }
        }

        /// <summary>
        /// True only when five item ids are all found in the panel's current source. The &amp;&amp;
        /// chain short-circuits, so the first id that is missing returns false without the rest
        /// being searched. Reading this goes through ClashPanelSource, which can create the tab,
        /// the panel and an empty source as side effects.
        /// </summary>
        internal static bool AreAllButtonsPresent
        {
            get
            {
                if ((((ClashPanelSource.FindItem(ResourceStrings.GetString(0x19dd)) != null) && (ClashPanelSource.FindItem(ResourceStrings.GetString(0x194c)) != null)) && (ClashPanelSource.FindItem(ResourceStrings.GetString(0x1a6c)) != null)) && (ClashPanelSource.FindItem(ResourceStrings.GetString(0x196f)) != null))
                {
                    return (ClashPanelSource.FindItem(ResourceStrings.GetString(0x19a8)) != null);
                }
                return false;
            }
        }

        /// <summary>
        /// Returns the source already attached to the panel, or attaches a new empty one with a
        /// fixed SourceId when none is set. That new source is not stored in PanelSource, so
        /// creating it here does not count as a build.
        /// </summary>
        internal static RibbonPanelSource ClashPanelSource
        {
            get
            {
                if (ClashPanel.Source == null)
                {
                    ClashPanel.Source = new RibbonPanelSource();
                    ClashPanel.SourceId = ResourceStrings.GetString(0x3365);
                }
                return ClashPanel.Source;
            }
        }

        /// <summary>
        /// Searches the tab's panels in order for the first one with the fixed UID. If none
        /// matches, it appends a new panel with that UID, so later reads find and return that same
        /// panel. The loop condition reads ClashTab on every iteration, and each read performs a
        /// fresh FindTab.
        /// </summary>
        internal static RibbonPanel ClashPanel
        {
            get
            {
                RibbonPanel panel = null;
                int index = 0;
                RibbonPanel candidate = null;
                while (index < ClashTab.Panels.Count)
                {
                    candidate = ClashTab.Panels[index];
                    if (candidate.UID == ResourceStrings.GetString(0x3398))
                    {
                        panel = candidate;
                        break;
                    }
                    index++;
                }
                // Creating the panel here means the getter never returns null, so callers do not
                // need to test for it.
                if (panel == null)
                {
                    panel = new RibbonPanel {
                        UID = ResourceStrings.GetString(0x3398)
                    };
                    ClashTab.Panels.Add(panel);
                }
                return panel;
            }
        }

        /// <summary>
        /// Looks up the tab by id on the global ribbon. If the tab is absent, it adds a new one
        /// whose Id and Name share one string and whose Title uses another. ComponentManager.Ribbon
        /// is dereferenced without a check, so a null ribbon makes this getter throw.
        /// </summary>
        internal static RibbonTab ClashTab
        {
            get
            {
                RibbonTab tab = ComponentManager.Ribbon.FindTab(ResourceStrings.GetString(0x1c35));
                if (tab == null)
                {
                    tab = new RibbonTab {
                        Id = ResourceStrings.GetString(0x1c35),
                        Name = ResourceStrings.GetString(0x1c35),
                        Title = ResourceStrings.GetString(0x1666)
                    };
                    ComponentManager.Ribbon.Tabs.Add(tab);
                }
                return tab;
            }
        }

        /// <summary>
        /// Checks for the panel without creating anything. The FindTab test runs first, and because
        /// || short-circuits, ClashTab is reached only once the tab exists, so its create branch is
        /// never taken from here. Any exception, such as one from a null ribbon, yields false.
        /// </summary>
        internal static bool IsPanelAdded
        {
            get
            {
                try
                {
                    if ((ComponentManager.Ribbon.FindTab(ResourceStrings.GetString(0x1c35)) == null) || (ClashTab == null))
                    {
                        return false;
                    }
                    // Fast path by reference: a panel whose Source is the cached PanelSource
                    // counts as added.
                    if ((PanelSource != null) && ClashTab.Panels.Any(p => p.Source == PanelSource))
                    {
                        return true;
                    }
                    // This loop is also reached when PanelSource is null. A panel that ClashPanel
                    // created but that never received the built source therefore still counts as
                    // added, because its UID matches.
                    using (IEnumerator<RibbonPanel> enumerator = ClashTab.Panels.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            RibbonPanel current = enumerator.Current;
                            // Matches a panel by UID or by its source.
                            if ((current.UID == ResourceStrings.GetString(0x3398)) || ((PanelSource != null) && (current.Source == PanelSource)))
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns true when the panel ends up pointing at PanelSource, and false if an AutoCAD or
        /// other exception escaped. With rebuild false, an existing source is reused and only
        /// reattached. With rebuild true, the cache is dropped first, so BuildPanelItems creates a
        /// fresh source and reconfigures the static buttons.
        /// </summary>
        internal static bool RefreshPanel(bool rebuild)
        {
            try
            {
                if (rebuild)
                {
                    // Clearing the cache is required, because BuildPanelItems returns immediately
                    // whenever PanelSource is non-null.
                    PanelSource = null;
                }
                if (PanelSource == null)
                {
                    // BuildPanelItems catches its own exceptions, so a failure inside it never
                    // reaches the handlers below. After a failure, PanelSource can be a non-null
                    // source with no items, or still null if the failure came before the source
                    // was created.
                    BuildPanelItems();
                }
                // The source is assigned only when it differs from the current one, so a normal
                // refresh does not set the same value again. ClashPanel is read twice here and
                // creates the tab and panel if they are missing, so this call also installs the
                // panel on the ribbon.
                if (ClashPanel.Source != PanelSource)
                {
                    ClashPanel.Source = PanelSource;
                }
                return true;
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }
            catch (System.Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Runs only when PanelSource is null. It creates the source, configures the six static
        /// buttons, groups them into two row panels and appends everything in a fixed order. Both
        /// kinds of exception are swallowed, so callers cannot tell from this method whether the
        /// build finished.
        /// </summary>
        internal static void BuildPanelItems()
        {
            try
            {
                // One handler instance is shared by all six buttons of this build, and a new
                // instance is created on each build.
                ClashToggleCommand handler = new ClashToggleCommand();
                if (PanelSource == null)
                {
                    PanelSource = new RibbonPanelSource {
                        Title = ResourceStrings.GetString(0x1679),
                        UID = ResourceStrings.GetString(0x3365)
                    };
                }
                else
                {
                    // An existing source is left untouched. Repeated calls are therefore cheap,
                    // and the panel contents stay the same until RefreshPanel(true) clears the
                    // cache.
                    return;
                }
                // Each row is looked up by id before being created. When found, it is removed from
                // the source so it can be re-appended in order at the end. On the source created
                // just above, FindItem finds nothing, so both rows and every button block below
                // are built fresh.
                RibbonRowPanel commandRowPanel = null;
                if (PanelSource.FindItem(ResourceStrings.GetString(0x33bd)) == null)
                {
                    commandRowPanel = new RibbonRowPanel {
                        Id = ResourceStrings.GetString(0x33bd),
                        IsTopJustified = true
                    };
                }
                else
                {
                    commandRowPanel = (RibbonRowPanel) PanelSource.FindItem(ResourceStrings.GetString(0x33bd));
                    PanelSource.Items.Remove(commandRowPanel);
                }
                RibbonRowPanel toggleRowPanel = null;
                if (PanelSource.FindItem(ResourceStrings.GetString(0x33e8)) == null)
                {
                    toggleRowPanel = new RibbonRowPanel {
                        Id = ResourceStrings.GetString(0x33e8),
                        IsTopJustified = true
                    };
                }
                else
                {
                    toggleRowPanel = (RibbonRowPanel) PanelSource.FindItem(ResourceStrings.GetString(0x33e8));
                    PanelSource.Items.Remove(toggleRowPanel);
                }
                // Each button block is guarded by an id check, so a button already present in the
                // source is not configured or added a second time.
                if (PanelSource.FindItem(ResourceStrings.GetString(0x194c)) == null)
                {
                    RibbonToolTip showPaletteTip = new RibbonToolTip {
                        Title = ResourceStrings.GetString(0x341d),
                        Content = ResourceStrings.GetString(0x3448)
                    };
                    // Help points to the online URL when it is available and to the local help
                    // file otherwise, and each mode uses its own topic string. A Uri that cannot
                    // be parsed throws. The outer handlers catch that and end the build there,
                    // leaving the later buttons unconfigured and nothing appended to the source.
                    if (HelpProvider.OnlineHelpAvailable)
                    {
                        showPaletteTip.HelpSource = new Uri(HelpProvider.HelpFileURL);
                        showPaletteTip.HelpTopic = ResourceStrings.GetString(0x3489);
                    }
                    else
                    {
                        showPaletteTip.HelpSource = new Uri(HelpProvider.HelpFilePath);
                        showPaletteTip.HelpTopic = ResourceStrings.GetString(0x34b6);
                    }
                    showPaletteButton.CommandHandler = handler;
                    showPaletteButton.Id = ResourceStrings.GetString(0x194c);
                    showPaletteButton.Text = ResourceStrings.GetString(0x34db);
                    showPaletteButton.ToolTip = showPaletteTip;
                    showPaletteButton.Size = RibbonItemSize.Large;
                    showPaletteButton.ShowImage = true;
                    showPaletteButton.ShowText = true;
                    // This is the only large, vertical button that shows text. The other buttons
                    // are standard-size, icon-only buttons laid out in horizontal rows.
                    showPaletteButton.Orientation = Orientation.Vertical;
                    showPaletteButton.Image = ImageHelper.ToImageSource(Resources.CMSA_TLCL_16_SHOW);
                    showPaletteButton.LargeImage = ImageHelper.ToImageSource(Resources.CMSA_TLCL_32_SHOW);
                    showPaletteButton.HelpSource = showPaletteTip.HelpSource;
                    showPaletteButton.HelpTopic = showPaletteTip.HelpTopic;
                    showPaletteButton.IsEnabled = true;
                    // The initial checked state mirrors whether the palette is visible. If reading
                    // that throws, the button starts unchecked instead of aborting the build.
                    try
                    {
                        showPaletteButton.IsChecked = solteFen_plugin.ClashPalette.Visible;
                    }
                    catch
                    {
                        showPaletteButton.IsChecked = false;
                    }
                }
                if (PanelSource.FindItem(ResourceStrings.GetString(0x196f)) == null)
                {
                    RibbonToolTip isolateTip = new RibbonToolTip {
                        Title = ResourceStrings.GetString(0x34ea),
                        Content = ResourceStrings.GetString(0x3527)
                    };
                    if (HelpProvider.OnlineHelpAvailable)
                    {
                        isolateTip.HelpSource = new Uri(HelpProvider.HelpFileURL);
                        isolateTip.HelpTopic = ResourceStrings.GetString(0x35a0);
                    }
                    else
                    {
                        isolateTip.HelpSource = new Uri(HelpProvider.HelpFilePath);
                        isolateTip.HelpTopic = ResourceStrings.GetString(0x35cb);
                    }
                    isolateClashButton.CommandHandler = handler;
                    isolateClashButton.Id = ResourceStrings.GetString(0x196f);
                    isolateClashButton.Text = ResourceStrings.GetString(0x35ee);
                    isolateClashButton.ToolTip = isolateTip;
                    isolateClashButton.Size = RibbonItemSize.Standard;
                    isolateClashButton.ShowImage = true;
                    isolateClashButton.ShowText = false;
                    isolateClashButton.Orientation = Orientation.Horizontal;
                    isolateClashButton.Image = ImageHelper.ToImageSource(Resources.CMSA_TLCL_16_ISOLATECLASH);
                    isolateClashButton.LargeImage = ImageHelper.ToImageSource(Resources.CMSA_TLCL_32_ISOLATECLASH);
                    isolateClashButton.HelpSource = isolateTip.HelpSource;
                    isolateClashButton.HelpTopic = isolateTip.HelpTopic;
                    isolateClashButton.IsEnabled = true;
                    // Seeded from the palette's isolation setting, with the same fallback to
                    // unchecked if reading it throws.
                    try
                    {
                        isolateClashButton.IsChecked = solteFen_plugin.ClashPalette.EnableClashIsolation;
                    }
                    catch
                    {
                        isolateClashButton.IsChecked = false;
                    }
                    // The row break after this button puts the xref toggle on a second line of the
                    // same row panel, so the two toggles stack vertically.
                    toggleRowPanel.Items.Add(isolateClashButton);
                    toggleRowPanel.Items.Add(new RibbonRowBreak());
                }
                if (PanelSource.FindItem(ResourceStrings.GetString(0x19a8)) == null)
                {
                    RibbonToolTip loadXrefsTip = new RibbonToolTip {
                        Title = ResourceStrings.GetString(0x3611),
                        Content = ResourceStrings.GetString(0x3642)
                    };
                    if (HelpProvider.OnlineHelpAvailable)
                    {
                        loadXrefsTip.HelpSource = new Uri(HelpProvider.HelpFileURL);
                        loadXrefsTip.HelpTopic = ResourceStrings.GetString(0x3685);
                    }
                    else
                    {
                        loadXrefsTip.HelpSource = new Uri(HelpProvider.HelpFilePath);
                        loadXrefsTip.HelpTopic = ResourceStrings.GetString(0x36aa);
                    }
                    loadXrefsButton.CommandHandler = handler;
                    loadXrefsButton.Id = ResourceStrings.GetString(0x19a8);
                    loadXrefsButton.Text = ResourceStrings.GetString(0x36c7);
                    loadXrefsButton.ToolTip = loadXrefsTip;
                    loadXrefsButton.Size = RibbonItemSize.Standard;
                    loadXrefsButton.ShowImage = true;
                    loadXrefsButton.ShowText = false;
                    loadXrefsButton.Orientation = Orientation.Horizontal;
                    loadXrefsButton.Image = ImageHelper.ToImageSource(Resources.CMSA_16_LOADXREFS);
                    loadXrefsButton.LargeImage = ImageHelper.ToImageSource(Resources.CMSA_32_LOADXREFS);
                    loadXrefsButton.HelpSource = loadXrefsTip.HelpSource;
                    loadXrefsButton.HelpTopic = loadXrefsTip.HelpTopic;
                    loadXrefsButton.IsEnabled = true;
                    // Seeded from the xref auto-load setting, again falling back to unchecked on
                    // any exception.
                    try
                    {
                        loadXrefsButton.IsChecked = Xrefs.AutoLoadXrefs;
                    }
                    catch
                    {
                        loadXrefsButton.IsChecked = false;
                    }
                    toggleRowPanel.Items.Add(loadXrefsButton);
                }
                // The configuration button is a plain RibbonButton, so, unlike the three toggles,
                // it has no checked state to seed.
                if (PanelSource.FindItem(ResourceStrings.GetString(0x1a02)) == null)
                {
                    RibbonToolTip loadConfigTip = new RibbonToolTip {
                        Title = ResourceStrings.GetString(0x7e1),
                        Content = ResourceStrings.GetString(0x36e4)
                    };
                    if (HelpProvider.OnlineHelpAvailable)
                    {
                        loadConfigTip.HelpSource = new Uri(HelpProvider.HelpFileURL);
                        loadConfigTip.HelpTopic = ResourceStrings.GetString(0x3725);
                    }
                    else
                    {
                        loadConfigTip.HelpSource = new Uri(HelpProvider.HelpFilePath);
                        loadConfigTip.HelpTopic = ResourceStrings.GetString(0x3738);
                    }
                    loadConfigButton.CommandHandler = handler;
                    loadConfigButton.Id = ResourceStrings.GetString(0x1a02);
                    loadConfigButton.Text = ResourceStrings.GetString(0x7e1);
                    loadConfigButton.ToolTip = loadConfigTip;
                    loadConfigButton.Size = RibbonItemSize.Standard;
                    loadConfigButton.ShowImage = true;
                    loadConfigButton.ShowText = false;
                    loadConfigButton.Orientation = Orientation.Horizontal;
                    loadConfigButton.Image = ImageHelper.ToImageSource(Resources.CMSA_TLCL_16_LOADCONFIG);
                    loadConfigButton.LargeImage = ImageHelper.ToImageSource(Resources.CMSA_TLCL_32_LOADCONFIG);
                    loadConfigButton.HelpSource = loadConfigTip.HelpSource;
                    loadConfigButton.HelpTopic = loadConfigTip.HelpTopic;
                    loadConfigButton.IsEnabled = true;
                    // Every command button is followed by a row break, so the three commands stack
                    // vertically in the command row in the order configuration, reset view, purge.
                    commandRowPanel.Items.Add(loadConfigButton);
                    commandRowPanel.Items.Add(new RibbonRowBreak());
                }
                if (PanelSource.FindItem(ResourceStrings.GetString(0x1a6c)) == null)
                {
                    RibbonToolTip resetViewTip = new RibbonToolTip {
                        Title = ResourceStrings.GetString(0x16cb),
                        Content = ResourceStrings.GetString(0x3743)
                    };
                    if (HelpProvider.OnlineHelpAvailable)
                    {
                        resetViewTip.HelpSource = new Uri(HelpProvider.HelpFileURL);
                        resetViewTip.HelpTopic = ResourceStrings.GetString(0x3792);
                    }
                    else
                    {
                        resetViewTip.HelpSource = new Uri(HelpProvider.HelpFilePath);
                        resetViewTip.HelpTopic = ResourceStrings.GetString(0x37b3);
                    }
                    resetViewButton.CommandHandler = handler;
                    resetViewButton.Id = ResourceStrings.GetString(0x1a6c);
                    // As with the configuration and purge buttons, the button text and the tooltip
                    // title come from the same resource string.
                    resetViewButton.Text = ResourceStrings.GetString(0x16cb);
                    resetViewButton.ToolTip = resetViewTip;
                    resetViewButton.Size = RibbonItemSize.Standard;
                    resetViewButton.ShowImage = true;
                    resetViewButton.ShowText = false;
                    resetViewButton.Orientation = Orientation.Horizontal;
                    resetViewButton.Image = ImageHelper.ToImageSource(Resources.CMSA_TLCL_16_RESETVIEW);
                    resetViewButton.LargeImage = ImageHelper.ToImageSource(Resources.CMSA_TLCL_32_RESETVIEW);
                    resetViewButton.HelpSource = resetViewTip.HelpSource;
                    resetViewButton.HelpTopic = resetViewTip.HelpTopic;
                    resetViewButton.IsEnabled = true;
                    commandRowPanel.Items.Add(resetViewButton);
                    commandRowPanel.Items.Add(new RibbonRowBreak());
                }
                if (PanelSource.FindItem(ResourceStrings.GetString(0x19dd)) == null)
                {
                    RibbonToolTip purgeTip = new RibbonToolTip {
                        Title = ResourceStrings.GetString(0x37cc),
                        Content = ResourceStrings.GetString(0x37e7)
                    };
                    if (HelpProvider.OnlineHelpAvailable)
                    {
                        purgeTip.HelpSource = new Uri(HelpProvider.HelpFileURL);
                        purgeTip.HelpTopic = ResourceStrings.GetString(0x3828);
                    }
                    else
                    {
                        purgeTip.HelpSource = new Uri(HelpProvider.HelpFilePath);
                        purgeTip.HelpTopic = ResourceStrings.GetString(0x384b);
                    }
                    purgeButton.CommandHandler = handler;
                    purgeButton.Id = ResourceStrings.GetString(0x19dd);
                    purgeButton.Text = ResourceStrings.GetString(0x37cc);
                    purgeButton.ToolTip = purgeTip;
                    purgeButton.Size = RibbonItemSize.Standard;
                    purgeButton.ShowImage = true;
                    purgeButton.ShowText = false;
                    purgeButton.Orientation = Orientation.Horizontal;
                    purgeButton.Image = ImageHelper.ToImageSource(Resources.CMSA_TLCL_16_PURGE);
                    purgeButton.LargeImage = ImageHelper.ToImageSource(Resources.CMSA_TLCL_32_PURGE);
                    purgeButton.HelpSource = purgeTip.HelpSource;
                    purgeButton.HelpTopic = purgeTip.HelpTopic;
                    purgeButton.IsEnabled = true;
                    commandRowPanel.Items.Add(purgeButton);
                    commandRowPanel.Items.Add(new RibbonRowBreak());
                }
                // The final layout is the large palette button, a separator, the toggle row, a
                // separator, then the command row. The palette button is added directly rather
                // than through a row. These appends have no FindItem guard and run only if every
                // block above completed without throwing.
                PanelSource.Items.Add(showPaletteButton);
                PanelSource.Items.Add(new RibbonSeparator());
                PanelSource.Items.Add(toggleRowPanel);
                PanelSource.Items.Add(new RibbonSeparator());
                PanelSource.Items.Add(commandRowPanel);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }
            catch (System.Exception)
            {
            }
        }
    }
}
