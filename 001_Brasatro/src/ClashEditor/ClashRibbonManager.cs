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
    /// Keeps the clash ribbon tab, its panel and its buttons. The button fields are created once
    /// per process, so every rebuild reuses the same button objects and only resets their
    /// properties.
    /// </summary>
    internal static class ClashRibbonManager
    {
        internal static RibbonPanelSource PanelSource;
        private static bool deleteMenu;
        private static ImageHelper.AcadTheme autoCadTheme;
        private static RibbonToggleButton showPaletteButton = new RibbonToggleButton();
        private static RibbonToggleButton isolateClashButton = new RibbonToggleButton();
        private static RibbonToggleButton loadXrefsButton = new RibbonToggleButton();
        private static RibbonButton purgeButton = new RibbonButton();
        private static RibbonButton resetViewButton = new RibbonButton();
        private static RibbonButton loadConfigButton = new RibbonButton();

        public static bool DeleteMenu
        {
            get => 
                deleteMenu;
            set
            {
                deleteMenu = value;
            }
        }

        public static ImageHelper.AcadTheme AutoCADTheme
        {
            get => 
                autoCadTheme;
            set
            {
                autoCadTheme = value;
            }
        }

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
        /// Gives the clash panel a source if it has none, so callers never get null. Reading this
        /// also runs the ClashPanel getter, which can add a panel to the tab.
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
        /// Finds the panel by UID on the clash tab, or creates and adds one. Reading this property
        /// can change the ribbon, so a lookup in one place can add the panel there.
        /// </summary>
        internal static RibbonPanel ClashPanel
        {
            get
            {
                RibbonPanel panel = null;
                int num = 0;
                RibbonPanel panel2 = null;
                while (num < ClashTab.Panels.Count)
                {
                    panel2 = ClashTab.Panels[num];
                    if (panel2.UID == ResourceStrings.GetString(0x3398))
                    {
                        panel = panel2;
                        break;
                    }
                    num++;
                }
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
        /// Finds the tab by id, or creates it and adds it to the ribbon. Id and Name share one
        /// string, while Title is separate.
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
        /// Reports whether the clash panel is on the ribbon. Any exception counts as not added.
        /// </summary>
        internal static bool IsPanelAdded
        {
            get
            {
                try
                {
                    // FindTab runs first so that a missing tab returns false before the ClashTab
                    // getter, which would create the tab, is reached.
                    if ((ComponentManager.Ribbon.FindTab(ResourceStrings.GetString(0x1c35)) == null) || (ClashTab == null))
                    {
                        return false;
                    }
                    // Checks the source this class built before scanning the panels.
                    if ((PanelSource != null) && ClashTab.Panels.Any(p => p.Source == PanelSource))
                    {
                        return true;
                    }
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
        /// Makes sure the clash panel shows the source built by BuildPanelItems. With rebuild set,
        /// the old source is dropped and a new one is built around the same button objects. Returns
        /// false only if an exception reaches this method. BuildPanelItems catches its own
        /// exceptions, so a failure inside it still returns true here.
        /// </summary>
        internal static bool RefreshPanel(bool rebuild)
        {
            try
            {
                if (rebuild)
                {
                    PanelSource = null;
                }
                if (PanelSource == null)
                {
                    BuildPanelItems();
                }
                // The source is assigned only when it differs, so an unchanged panel is left as it
                // is.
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
        /// Builds the panel source only when none exists. The final layout is the large
        /// show-palette button, a separator, a row panel with isolate and load-xrefs, another
        /// separator, and a row panel with load-config, reset-view and purge.
        /// </summary>
        internal static void BuildPanelItems()
        {
            try
            {
                // One handler instance serves every button on the panel.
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
                    // An existing source is never filled twice, which keeps buttons from being
                    // added again.
                    return;
                }
                RibbonRowPanel panel2 = null;
                if (PanelSource.FindItem(ResourceStrings.GetString(0x33bd)) == null)
                {
                    panel2 = new RibbonRowPanel {
                        Id = ResourceStrings.GetString(0x33bd),
                        IsTopJustified = true
                    };
                }
                else
                {
                    panel2 = (RibbonRowPanel) PanelSource.FindItem(ResourceStrings.GetString(0x33bd));
                    // A row panel that is already present is taken out so that the Add calls at
                    // the end put it back in layout order without a duplicate.
                    PanelSource.Items.Remove(panel2);
                }
                RibbonRowPanel panel = null;
                if (PanelSource.FindItem(ResourceStrings.GetString(0x33e8)) == null)
                {
                    panel = new RibbonRowPanel {
                        Id = ResourceStrings.GetString(0x33e8),
                        IsTopJustified = true
                    };
                }
                else
                {
                    panel = (RibbonRowPanel) PanelSource.FindItem(ResourceStrings.GetString(0x33e8));
                    bool flag = PanelSource.Items.Remove(panel);
                }
                if (PanelSource.FindItem(ResourceStrings.GetString(0x194c)) == null)
                {
                    RibbonToolTip tip = new RibbonToolTip {
                        Title = ResourceStrings.GetString(0x341d),
                        Content = ResourceStrings.GetString(0x3448)
                    };
                    // Help goes to the online URL when online help is available, otherwise to the
                    // local help file, and each button has its own topic for each case.
                    if (HelpProvider.OnlineHelpAvailable)
                    {
                        tip.HelpSource = new Uri(HelpProvider.HelpFileURL);
                        tip.HelpTopic = ResourceStrings.GetString(0x3489);
                    }
                    else
                    {
                        tip.HelpSource = new Uri(HelpProvider.HelpFilePath);
                        tip.HelpTopic = ResourceStrings.GetString(0x34b6);
                    }
                    showPaletteButton.CommandHandler = handler;
                    showPaletteButton.Id = ResourceStrings.GetString(0x194c);
                    showPaletteButton.Text = ResourceStrings.GetString(0x34db);
                    showPaletteButton.ToolTip = tip;
                    // The show-palette button is the only large, vertical, labelled button. The
                    // other buttons are standard size and show only their icon.
                    showPaletteButton.Size = RibbonItemSize.Large;
                    showPaletteButton.ShowImage = true;
                    showPaletteButton.ShowText = true;
                    showPaletteButton.Orientation = Orientation.Vertical;
                    showPaletteButton.Image = ImageHelper.ToImageSource(Resources.CMSA_TLCL_16_SHOW);
                    showPaletteButton.LargeImage = ImageHelper.ToImageSource(Resources.CMSA_TLCL_32_SHOW);
                    // The button's own help settings are copied from its tooltip, so both lead to
                    // the same topic.
                    showPaletteButton.HelpSource = tip.HelpSource;
                    showPaletteButton.HelpTopic = tip.HelpTopic;
                    showPaletteButton.IsEnabled = true;
                    try
                    {
                        // The toggle starts in the palette's current state. If reading that state
                        // throws, the button starts unchecked.
                        showPaletteButton.IsChecked = solteFen_plugin.ClashPalette.Visible;
                    }
                    catch
                    {
                        showPaletteButton.IsChecked = false;
                    }
                }
                if (PanelSource.FindItem(ResourceStrings.GetString(0x196f)) == null)
                {
                    RibbonToolTip tip2 = new RibbonToolTip {
                        Title = ResourceStrings.GetString(0x34ea),
                        Content = ResourceStrings.GetString(0x3527)
                    };
                    if (HelpProvider.OnlineHelpAvailable)
                    {
                        tip2.HelpSource = new Uri(HelpProvider.HelpFileURL);
                        tip2.HelpTopic = ResourceStrings.GetString(0x35a0);
                    }
                    else
                    {
                        tip2.HelpSource = new Uri(HelpProvider.HelpFilePath);
                        tip2.HelpTopic = ResourceStrings.GetString(0x35cb);
                    }
                    isolateClashButton.CommandHandler = handler;
                    isolateClashButton.Id = ResourceStrings.GetString(0x196f);
                    isolateClashButton.Text = ResourceStrings.GetString(0x35ee);
                    isolateClashButton.ToolTip = tip2;
                    isolateClashButton.Size = RibbonItemSize.Standard;
                    isolateClashButton.ShowImage = true;
                    isolateClashButton.ShowText = false;
                    isolateClashButton.Orientation = Orientation.Horizontal;
                    isolateClashButton.Image = ImageHelper.ToImageSource(Resources.CMSA_TLCL_16_ISOLATECLASH);
                    isolateClashButton.LargeImage = ImageHelper.ToImageSource(Resources.CMSA_TLCL_32_ISOLATECLASH);
                    isolateClashButton.HelpSource = tip2.HelpSource;
                    isolateClashButton.HelpTopic = tip2.HelpTopic;
                    isolateClashButton.IsEnabled = true;
                    try
                    {
                        isolateClashButton.IsChecked = solteFen_plugin.ClashPalette.EnableClashIsolation;
                    }
                    catch
                    {
                        isolateClashButton.IsChecked = false;
                    }
                    panel.Items.Add(isolateClashButton);
                    // The row break puts the load-xrefs button on the next row under the isolate
                    // button.
                    panel.Items.Add(new RibbonRowBreak());
                }
                if (PanelSource.FindItem(ResourceStrings.GetString(0x19a8)) == null)
                {
                    RibbonToolTip tip3 = new RibbonToolTip {
                        Title = ResourceStrings.GetString(0x3611),
                        Content = ResourceStrings.GetString(0x3642)
                    };
                    if (HelpProvider.OnlineHelpAvailable)
                    {
                        tip3.HelpSource = new Uri(HelpProvider.HelpFileURL);
                        tip3.HelpTopic = ResourceStrings.GetString(0x3685);
                    }
                    else
                    {
                        tip3.HelpSource = new Uri(HelpProvider.HelpFilePath);
                        tip3.HelpTopic = ResourceStrings.GetString(0x36aa);
                    }
                    loadXrefsButton.CommandHandler = handler;
                    loadXrefsButton.Id = ResourceStrings.GetString(0x19a8);
                    loadXrefsButton.Text = ResourceStrings.GetString(0x36c7);
                    loadXrefsButton.ToolTip = tip3;
                    loadXrefsButton.Size = RibbonItemSize.Standard;
                    loadXrefsButton.ShowImage = true;
                    loadXrefsButton.ShowText = false;
                    loadXrefsButton.Orientation = Orientation.Horizontal;
                    loadXrefsButton.Image = ImageHelper.ToImageSource(Resources.CMSA_16_LOADXREFS);
                    loadXrefsButton.LargeImage = ImageHelper.ToImageSource(Resources.CMSA_32_LOADXREFS);
                    loadXrefsButton.HelpSource = tip3.HelpSource;
                    loadXrefsButton.HelpTopic = tip3.HelpTopic;
                    loadXrefsButton.IsEnabled = true;
                    try
                    {
                        // The check state follows the xref auto-load setting, and it starts
                        // unchecked if that setting can't be read.
                        loadXrefsButton.IsChecked = Xrefs.AutoLoadXrefs;
                    }
                    catch
                    {
                        loadXrefsButton.IsChecked = false;
                    }
                    panel.Items.Add(loadXrefsButton);
                }
                // Load-config, reset-view and purge are plain buttons rather than toggles, so no
                // check state is set for them.
                if (PanelSource.FindItem(ResourceStrings.GetString(0x1a02)) == null)
                {
                    RibbonToolTip tip4 = new RibbonToolTip {
                        Title = ResourceStrings.GetString(0x7e1),
                        Content = ResourceStrings.GetString(0x36e4)
                    };
                    if (HelpProvider.OnlineHelpAvailable)
                    {
                        tip4.HelpSource = new Uri(HelpProvider.HelpFileURL);
                        tip4.HelpTopic = ResourceStrings.GetString(0x3725);
                    }
                    else
                    {
                        tip4.HelpSource = new Uri(HelpProvider.HelpFilePath);
                        tip4.HelpTopic = ResourceStrings.GetString(0x3738);
                    }
                    loadConfigButton.CommandHandler = handler;
                    loadConfigButton.Id = ResourceStrings.GetString(0x1a02);
                    loadConfigButton.Text = ResourceStrings.GetString(0x7e1);
                    loadConfigButton.ToolTip = tip4;
                    loadConfigButton.Size = RibbonItemSize.Standard;
                    loadConfigButton.ShowImage = true;
                    loadConfigButton.ShowText = false;
                    loadConfigButton.Orientation = Orientation.Horizontal;
                    loadConfigButton.Image = ImageHelper.ToImageSource(Resources.CMSA_TLCL_16_LOADCONFIG);
                    loadConfigButton.LargeImage = ImageHelper.ToImageSource(Resources.CMSA_TLCL_32_LOADCONFIG);
                    loadConfigButton.HelpSource = tip4.HelpSource;
                    loadConfigButton.HelpTopic = tip4.HelpTopic;
                    loadConfigButton.IsEnabled = true;
                    // Each of these buttons is followed by a row break, so the second row panel
                    // stacks its three buttons one per row.
                    panel2.Items.Add(loadConfigButton);
                    panel2.Items.Add(new RibbonRowBreak());
                }
                if (PanelSource.FindItem(ResourceStrings.GetString(0x1a6c)) == null)
                {
                    RibbonToolTip tip5 = new RibbonToolTip {
                        Title = ResourceStrings.GetString(0x16cb),
                        Content = ResourceStrings.GetString(0x3743)
                    };
                    if (HelpProvider.OnlineHelpAvailable)
                    {
                        tip5.HelpSource = new Uri(HelpProvider.HelpFileURL);
                        tip5.HelpTopic = ResourceStrings.GetString(0x3792);
                    }
                    else
                    {
                        tip5.HelpSource = new Uri(HelpProvider.HelpFilePath);
                        tip5.HelpTopic = ResourceStrings.GetString(0x37b3);
                    }
                    resetViewButton.CommandHandler = handler;
                    resetViewButton.Id = ResourceStrings.GetString(0x1a6c);
                    resetViewButton.Text = ResourceStrings.GetString(0x16cb);
                    resetViewButton.ToolTip = tip5;
                    resetViewButton.Size = RibbonItemSize.Standard;
                    resetViewButton.ShowImage = true;
                    resetViewButton.ShowText = false;
                    resetViewButton.Orientation = Orientation.Horizontal;
                    resetViewButton.Image = ImageHelper.ToImageSource(Resources.CMSA_TLCL_16_RESETVIEW);
                    resetViewButton.LargeImage = ImageHelper.ToImageSource(Resources.CMSA_TLCL_32_RESETVIEW);
                    resetViewButton.HelpSource = tip5.HelpSource;
                    resetViewButton.HelpTopic = tip5.HelpTopic;
                    resetViewButton.IsEnabled = true;
                    panel2.Items.Add(resetViewButton);
                    panel2.Items.Add(new RibbonRowBreak());
                }
                if (PanelSource.FindItem(ResourceStrings.GetString(0x19dd)) == null)
                {
                    RibbonToolTip tip6 = new RibbonToolTip {
                        Title = ResourceStrings.GetString(0x37cc),
                        Content = ResourceStrings.GetString(0x37e7)
                    };
                    if (HelpProvider.OnlineHelpAvailable)
                    {
                        tip6.HelpSource = new Uri(HelpProvider.HelpFileURL);
                        tip6.HelpTopic = ResourceStrings.GetString(0x3828);
                    }
                    else
                    {
                        tip6.HelpSource = new Uri(HelpProvider.HelpFilePath);
                        tip6.HelpTopic = ResourceStrings.GetString(0x384b);
                    }
                    purgeButton.CommandHandler = handler;
                    purgeButton.Id = ResourceStrings.GetString(0x19dd);
                    purgeButton.Text = ResourceStrings.GetString(0x37cc);
                    purgeButton.ToolTip = tip6;
                    purgeButton.Size = RibbonItemSize.Standard;
                    purgeButton.ShowImage = true;
                    purgeButton.ShowText = false;
                    purgeButton.Orientation = Orientation.Horizontal;
                    purgeButton.Image = ImageHelper.ToImageSource(Resources.CMSA_TLCL_16_PURGE);
                    purgeButton.LargeImage = ImageHelper.ToImageSource(Resources.CMSA_TLCL_32_PURGE);
                    purgeButton.HelpSource = tip6.HelpSource;
                    purgeButton.HelpTopic = tip6.HelpTopic;
                    purgeButton.IsEnabled = true;
                    panel2.Items.Add(purgeButton);
                    panel2.Items.Add(new RibbonRowBreak());
                }
                // The show-palette button goes straight onto the source rather than into a row
                // panel. It is added even if its setup block was skipped.
                PanelSource.Items.Add(showPaletteButton);
                PanelSource.Items.Add(new RibbonSeparator());
                // The row panels are added only after they are filled, so their contents are
                // complete when they join the source.
                PanelSource.Items.Add(panel);
                PanelSource.Items.Add(new RibbonSeparator());
                PanelSource.Items.Add(panel2);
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
