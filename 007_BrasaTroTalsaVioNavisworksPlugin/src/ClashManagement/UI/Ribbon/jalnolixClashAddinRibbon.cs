/*
 * Adds a Clash Management Suite panel to the host ribbon's Add-ins tab and creates that tab if it
 * is missing. The panel has Help, About, Register and Check For Updates buttons, and all of them
 * share one command handler instance. Hovering a button or opening a tooltip writes that item's
 * help topic into the shared jalnolixClashRibbon.ButtonHelpTopic, and leaving the button or
 * closing a tooltip clears it. While the Add-ins tab is active, preview key handlers on the ribbon
 * check each key against virtual-key code 0x70 and, when a topic is stored, open it through
 * HelpProvider. BuildCmsAddinsTab must run first, and the tab activation and tooltip events then
 * drive the rest.
 */
namespace Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Ribbon
{
    using Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Commands;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Autodesk.Internal.Windows;
    using Autodesk.Windows;
    using Brasatro.Talsavio.CMSGlobal.Help;
    using ToolTip = Autodesk.Internal.Windows.ToolTip;
    using UIRButton = Autodesk.Windows.RibbonButton;

    /// <summary>
    /// Builds the clash-management panel on the host's Add-ins ribbon tab. It also tracks which
    /// button's help topic F1 should open, using jalnolixClashRibbon.ButtonHelpTopic as the shared
    /// current topic.
    /// </summary>
    public static class jalnolixClashAddinRibbon
    {
        #region Private Fields

        /// <summary>
        /// These are assigned only when the panel is newly created, so they stay null if
        /// BuildCmsAddinsTab found an existing panel or has not run.
        /// </summary>
        private static UIRButton rbtHelp;
        private static UIRButton rbtAbout;
        private static UIRButton rbtCheckForUpdates;
        private static UIRButton rbtRegister;
        #endregion Private Fields

        #region Internal Properties

        internal static RibbonTab AddinsTab
        {
            get;
            set;
        }

        /// <summary>
        /// Reset to null at the start of each build, then set either to the existing panel whose
        /// source Id is ID_CMSCLASHADDINPANEL or to a newly created one.
        /// </summary>
        internal static RibbonPanel ClashAddinPanel
        {
            get;
            set;
        }

        internal static bool IsActive
        {
            get;
            set;
        }

        #endregion Internal Properties

        #region Internal Methods

        /// <summary>
        /// Returns true on success and also when the ribbon does not exist yet, in which case
        /// nothing is built. Returns false only when an exception is caught, after showing its
        /// message. The tab and panel are found by Id before anything is created, so the buttons
        /// and the ComponentManager tooltip handlers are created only when no panel with that
        /// source Id exists.
        /// </summary>
        internal static bool BuildCmsAddinsTab()
        {
            var ret = false;

            try
            {
                // Get An Instance Of The Command LIbrary
                var objJALNOLIXClashAddinCommands = new cmsClashAddinCommandHandler();

                // Check if ribbon control is null, then stop
                if (ComponentManager.Ribbon == null)
                {
                    // A null ribbon counts as success, so callers get true even though no tab or
                    // panel was added.
                    return true;
                }

                // Check to See if this Exists then cast
                var objTabAddins = ComponentManager.Ribbon.FindTab("ID_ADDINSTAB");

                // Check if We need to Create it
                if (objTabAddins == null)
                {
                    // create
                    objTabAddins = new RibbonTab
                    {
                        Id = "ID_ADDINSTAB",
                        UID = "ID_ADDINSTAB",
                        Title = "Add-ins",
                    };

                    // FindTab matches on ID_ADDINSTAB, so a later call, or anything else using the
                    // same Id, finds this tab instead of making a second one.
                    ComponentManager.Ribbon.Tabs.Add(objTabAddins);
                }

                // register for key events while the tab is active
                objTabAddins.Activated += Tab_Activated;
                // The key handlers live on the ribbon only while this tab is active. Activated
                // adds the preview key handlers and Deactivated removes them, so the key check
                // does not run while another tab is showing.
                objTabAddins.Deactivated += _TabAddins_Deactivated;

                // Clear Old Panel
                ClashAddinPanel = null;

                foreach (RibbonPanel rpPanel in objTabAddins.Panels)
                {
                   // Panels are matched by their source Id. Reusing a panel from an earlier call
                   // skips all of the button creation below.
                   if (rpPanel.Source.Id == "ID_CMSCLASHADDINPANEL")
                    {
                        ClashAddinPanel = rpPanel;

                        break;
                    }
                }

                // Check if We Found it
                if (ClashAddinPanel == null)
                {
                    // Create Panel
                    ClashAddinPanel = new RibbonPanel();

                    // Create Panel Source
                    var objClashAddinPanelSource = new RibbonPanelSource
                    {
                        Id = "ID_CMSCLASHADDINPANEL",
                        Name = "cmsClashAddinPanel",
                        Title = "Clash Management Suite"
                    };

                    // assign
                    ClashAddinPanel.Source = objClashAddinPanelSource;

                    // Help Tooltip
                    var objhelptt = new RibbonToolTip();
                    objhelptt.Title = "Help";
                    objhelptt.Content = "Show Help File";

                    // Each tooltip takes its help location from HelpProvider. When online help is
                    // available it uses the online URL with the page name menus.htm; otherwise it
                    // uses the local help file path with the topic name Menus. The same topic
                    // string is then copied onto the button, and that button value is what the
                    // hover handlers store.
                    if (HelpProvider.OnlineHelpAvailable)
                    {
                        objhelptt.HelpSource = new Uri(HelpProvider.HelpFileURL);
                        objhelptt.HelpTopic = "menus.htm";
                    }
                    else
                    {
                        objhelptt.HelpSource = new Uri(HelpProvider.HelpFilePath);
                        objhelptt.HelpTopic = "Menus";
                    }

                    objhelptt.IsHelpEnabled = true;

                    // Create New Button
                    rbtHelp = new RibbonButton
                    {
                        ToolTip = objhelptt,
                        CommandHandler = objJALNOLIXClashAddinCommands,
                        IsEnabled = true,
                        IsVisible = true,
                        Image = ImageHandler.LoadImage(CMSGlobal.Properties.Resources.CMSA_16_HELP),
                        LargeImage = ImageHandler.LoadImage(CMSGlobal.Properties.Resources.CMSA_32_HELP),
                        ShowImage = true,
                        Size = RibbonItemSize.Standard,
                        ShowText = true,
                        ResizeStyle = RibbonItemResizeStyles.NoTextNoRow,
                        Id = "ID_CMSA_TLCL_HELP",
                        Name = "ID_CMSA_TLCL_HELP",
                        Text = "Help",
                    };
                    // MouseEntered stores this button's HelpTopic as the current topic, and
                    // MouseLeft clears it. The topic is assigned just below, which is before any
                    // mouse event can fire.
                    rbtHelp.MouseEntered += RibbonItem_MouseEntered;
                    rbtHelp.MouseLeft += RibbonItem_MouseLeft;
                    rbtHelp.HelpSource = objhelptt.HelpSource;
                    rbtHelp.HelpTopic = objhelptt.HelpTopic;
                    rbtHelp.Orientation = Orientation.Horizontal;

                    // Create New Button
                    var objAboutButtonTooltip = new RibbonToolTip();
                    objAboutButtonTooltip.Title = "About";
                    objAboutButtonTooltip.Content = "Display Add-in Information";

                    if (HelpProvider.OnlineHelpAvailable)
                    {
                        objAboutButtonTooltip.HelpSource = new Uri(HelpProvider.HelpFileURL);
                        objAboutButtonTooltip.HelpTopic = "menus.htm";
                    }
                    else
                    {
                        objAboutButtonTooltip.HelpSource = new Uri(HelpProvider.HelpFilePath);
                        objAboutButtonTooltip.HelpTopic = "Menus";
                    }

                    objAboutButtonTooltip.IsHelpEnabled = true;
                    // Help source and topic are set in the initializer. No mouse-enter or
                    // mouse-leave handlers are attached to this button, so in this class its topic
                    // can reach ButtonHelpTopic only through the tooltip-opened handler.
                    rbtAbout = new RibbonButton
                    {
                        ToolTip = objAboutButtonTooltip,
                        CommandHandler = objJALNOLIXClashAddinCommands,
                        IsEnabled = true,
                        IsVisible = true,
                        Image = ImageHandler.LoadImage(CMSGlobal.Properties.Resources.CMSA_16_ABOUT),
                        LargeImage = ImageHandler.LoadImage(CMSGlobal.Properties.Resources.CMSA_16_ABOUT),
                        ShowImage = true,
                        Size = RibbonItemSize.Standard,
                        ShowText = true,
                        ResizeStyle = RibbonItemResizeStyles.NoTextNoRow,
                        Id = "ID_CMSA_TLCL_ABOUT",
                        Name = "ID_CMSA_TLCL_ABOUT",
                        Text = "About",
                        HelpSource = objAboutButtonTooltip.HelpSource,
                        HelpTopic = objAboutButtonTooltip.HelpTopic,
                        Orientation = Orientation.Horizontal
                    };

                    // Create New Button
                    var objRegisteredButtonTooltip = new RibbonToolTip();
                    objRegisteredButtonTooltip.Title = "Register";
                    objRegisteredButtonTooltip.Content = "Register Addin";

                    if (HelpProvider.OnlineHelpAvailable)
                    {
                        objRegisteredButtonTooltip.HelpSource = new Uri(HelpProvider.HelpFileURL);
                        objRegisteredButtonTooltip.HelpTopic = "menus.htm";
                    }
                    else
                    {
                        objRegisteredButtonTooltip.HelpSource = new Uri(HelpProvider.HelpFilePath);
                        objRegisteredButtonTooltip.HelpTopic = "Menus";
                    }

                    objRegisteredButtonTooltip.IsHelpEnabled = true;

                    rbtRegister = new RibbonButton
                    {
                        ToolTip = objRegisteredButtonTooltip,
                        CommandHandler = objJALNOLIXClashAddinCommands,
                        IsEnabled = true,
                        IsVisible = true,
                        Image = ImageHandler.LoadImage(CMSGlobal.Properties.Resources.CMSA_16_REG),
                        LargeImage = ImageHandler.LoadImage(CMSGlobal.Properties.Resources.CMSA_32_REG),
                        ShowImage = true,
                        Size = RibbonItemSize.Standard,
                        ShowText = true,
                        ResizeStyle = RibbonItemResizeStyles.NoTextNoRow,
                        Id = "ID_CMSA_TLCL_REGISTER",
                        Name = "ID_CMSA_TLCL_REGISTER",
                        Text = "Register",
                    };
                    rbtRegister.MouseEntered += RibbonItem_MouseEntered;
                    rbtRegister.MouseLeft += RibbonItem_MouseLeft;
                    rbtRegister.HelpSource = objRegisteredButtonTooltip.HelpSource;
                    rbtRegister.HelpTopic = objRegisteredButtonTooltip.HelpTopic;
                    rbtRegister.Orientation = Orientation.Horizontal;

                    // Create Update Button
                    var objUpdateTT = new RibbonToolTip();
                    objUpdateTT.Title = "Update";
                    objUpdateTT.Content = "Check for Update";

                    if (HelpProvider.OnlineHelpAvailable)
                    {
                        objUpdateTT.HelpSource = new Uri(HelpProvider.HelpFileURL);
                        objUpdateTT.HelpTopic = "menus.htm";
                    }
                    else
                    {
                        objUpdateTT.HelpSource = new Uri(HelpProvider.HelpFilePath);
                        objUpdateTT.HelpTopic = "Menus";
                    }
                    objUpdateTT.IsHelpEnabled = true;
                    // HelpSource and HelpTopic are set inside the initializer here, so they are
                    // already in place when the mouse handlers are attached below.
                    rbtCheckForUpdates = new RibbonButton
                    {
                        CommandHandler = objJALNOLIXClashAddinCommands,
                        ToolTip = objUpdateTT,
                        IsEnabled = true,
                        IsVisible = true,
                        Image = ImageHandler.LoadImage(CMSGlobal.Properties.Resources.CMSA_16_CKUPD),
                        LargeImage = ImageHandler.LoadImage(CMSGlobal.Properties.Resources.CMSA_32_CKUPD),
                        ShowImage = true,
                        Size = RibbonItemSize.Standard,
                        ShowText = true,
                        ResizeStyle = RibbonItemResizeStyles.NoTextNoRow,
                        Id = "ID_CMSA_TLCL_CKUPD",
                        Name = "ID_CMSA_TLCL_CKUPD",
                        Text = "Check For Updates",
                        HelpSource = objUpdateTT.HelpSource,
                        HelpTopic = objUpdateTT.HelpTopic,
                    };
                    rbtCheckForUpdates.MouseEntered += RibbonItem_MouseEntered;
                    rbtCheckForUpdates.MouseLeft += RibbonItem_MouseLeft;
                    rbtCheckForUpdates.Orientation = Orientation.Horizontal;

                    // Create Row Panel
                    var objHelpRowPanel = new RibbonRowPanel();
                    // The two RibbonRowBreak items split the buttons into three rows: Help alone,
                    // then About and Register side by side, then Check For Updates.
                    objHelpRowPanel.Items.Add(rbtHelp);
                    objHelpRowPanel.Items.Add(new RibbonRowBreak());
                    objHelpRowPanel.Items.Add(rbtAbout);
                    objHelpRowPanel.Items.Add(rbtRegister);
                    objHelpRowPanel.Items.Add(new RibbonRowBreak());
                    objHelpRowPanel.Items.Add(rbtCheckForUpdates);

                    // Add it to the panel
                    ClashAddinPanel.Source.Items.Add(objHelpRowPanel);

                    ComponentManager.UIElementActivated += ComponentManager_UIElementActivated;

                    // This event is needed to detect when a tooltip has been displayed, but not wheere the mouse is situated
                    ComponentManager.ToolTipClosed += new EventHandler(ClashAddinRibbon_ToolTipClosed);
                    // ToolTipOpened and ToolTipClosed are ComponentManager-wide events, so they
                    // fire for tooltips of any ribbon item, not only for this panel. The opened
                    // handler filters by sender type and a non-empty topic, while the closed
                    // handler clears the topic for any sender.
                    ComponentManager.ToolTipOpened += new EventHandler(ClashAddinRibbon_ToolTipOpened);

                    // Add the panel
                    objTabAddins.Panels.Add(ClashAddinPanel);
                }

                ret = true;
            }
            catch (Exception ex)
            {
                // Any failure while building is shown in a message box and written to the console,
                // and the method then returns false.
                MessageBox.Show(ex.Message);
                Console.WriteLine(ex.Message);
            }

            return ret;
        }

        /// <summary>
        /// Undoes Tab_Activated. Removing a handler that was never added has no effect, so a
        /// deactivation without a prior activation changes nothing.
        /// </summary>
        private static void _TabAddins_Deactivated(object sender, EventArgs e)
        {
            ComponentManager.Ribbon.PreviewKeyUp -= jalnolixClashAddinRibbon_PreviewKeyUp;
            ComponentManager.Ribbon.PreviewKeyDown -= jalnolixClashAddinRibbon_PreviewKeyDown;
        }

        // clears the current help topic when a tooltip closes
        private static void ClashAddinRibbon_ToolTipClosed(object sender, EventArgs e)
        {
            if ((sender is ToolTip) && (!string.IsNullOrEmpty(((ToolTip)sender).HelpTopic)))
            {
                jalnolixClashRibbon.ButtonHelpTopic = string.Empty;
            }

            jalnolixClashRibbon.ButtonHelpTopic = string.Empty;
        }

        // stores the help topic of the opened tooltip, so that F1 can show the help for that button
        private static void ClashAddinRibbon_ToolTipOpened(object sender, EventArgs e)
        {
            // The sender can be a tooltip or a ribbon button. For a tooltip, an empty topic leaves
            // the stored topic as it was; for RibbonButton or RibbonToggleButton, the topic is
            // copied even if it is null or empty. Example: hover Help (topic Menus), then open a
            // tooltip with no topic, and ButtonHelpTopic stays Menus.
            if (sender is ToolTip)
            {
                var objTT = (ToolTip)sender;

                if (!string.IsNullOrEmpty(objTT.HelpTopic))
                {
                    jalnolixClashRibbon.ButtonHelpTopic = objTT.HelpTopic;
                }
            }
            else if (sender is RibbonButton)
            {
                jalnolixClashRibbon.ButtonHelpTopic = ((RibbonButton)sender).HelpTopic;
            }
            else if (sender is RibbonToggleButton)
            {
                jalnolixClashRibbon.ButtonHelpTopic = ((RibbonToggleButton)sender).HelpTopic;
            }
        }

        /// <summary>
        /// Runs on key down while the tab is active. When the Win32 virtual-key code of the pressed
        /// key is 0x70 and a topic is stored, it opens that topic through
        /// HelpProvider.ShowHelpTopic and marks the event handled so the ribbon does not process
        /// the key further. With no stored topic, the key passes through untouched.
        /// </summary>
        private static void jalnolixClashAddinRibbon_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if ((KeyInterop.VirtualKeyFromKey(e.Key) == 0x70) && (!string.IsNullOrEmpty(jalnolixClashRibbon.ButtonHelpTopic)))
            {
                Brasatro.Talsavio.CMSGlobal.Help.HelpProvider.ShowHelpTopic(jalnolixClashRibbon.ButtonHelpTopic);
                e.Handled = true;
            }
        }

        private static void _sender_KeyDown(object sender, KeyEventArgs e)
        {
            if ((KeyInterop.VirtualKeyFromKey(e.Key) == 0x70) && (!string.IsNullOrEmpty(jalnolixClashRibbon.ButtonHelpTopic)))
            {
                Brasatro.Talsavio.CMSGlobal.Help.HelpProvider.ShowHelpTopic(jalnolixClashRibbon.ButtonHelpTopic);
                e.Handled = true;
            }
        }

        private static void _sender_KeyUp(object sender, KeyEventArgs e)
        {
            if ((KeyInterop.VirtualKeyFromKey(e.Key) == 0x70) && (!string.IsNullOrEmpty(jalnolixClashRibbon.ButtonHelpTopic)))
            {
                Brasatro.Talsavio.CMSGlobal.Help.HelpProvider.ShowHelpTopic(jalnolixClashRibbon.ButtonHelpTopic);
                e.Handled = true;
            }
        }

        #endregion Internal Methods

        #region Private Methods

        /// <summary>
        /// Because the topic is cleared on leave, pressing the help key after the pointer has left
        /// a button opens nothing, unless a tooltip has set a topic since then.
        /// </summary>
        internal static void RibbonItem_MouseLeft(object sender, EventArgs e)
        {
            jalnolixClashRibbon.ButtonHelpTopic = string.Empty;
        }

        /// <summary>
        /// Any other sender type leaves the stored topic unchanged. The stored value is the
        /// button's HelpTopic, which is menus.htm or Menus depending on whether online help was
        /// available when the panel was built.
        /// </summary>
        internal static void RibbonItem_MouseEntered(object sender, EventArgs e)
        {
            if (sender is RibbonButton)
            {
                jalnolixClashRibbon.ButtonHelpTopic = ((RibbonButton)sender).HelpTopic;
            }
            else if (sender is RibbonToggleButton)
            {
                jalnolixClashRibbon.ButtonHelpTopic = ((RibbonToggleButton)sender).HelpTopic;
            }
        }

        private static void ComponentManager_UIElementActivated(object sender, UIElementActivatedEventArgs e)
        {
        }

        // register events to attached functions to detect key presses
        private static void Tab_Activated(object sender, EventArgs e)
        {
            // Each subscription wraps the handler in a new delegate instance. The removal in
            // _TabAddins_Deactivated still matches, because delegates to the same static method
            // compare equal.
            ComponentManager.Ribbon.PreviewKeyUp += new System.Windows.Input.KeyEventHandler(jalnolixClashAddinRibbon_PreviewKeyUp);
            ComponentManager.Ribbon.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(jalnolixClashAddinRibbon_PreviewKeyDown);
        }

        /// <summary>
        /// Runs the same check as the key-down handler, but on key release. Both handlers are
        /// attached while the Add-ins tab is active.
        /// </summary>
        private static void jalnolixClashAddinRibbon_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if ((KeyInterop.VirtualKeyFromKey(e.Key) == 0x70) && (!string.IsNullOrEmpty(jalnolixClashRibbon.ButtonHelpTopic)))
            {
                Brasatro.Talsavio.CMSGlobal.Help.HelpProvider.ShowHelpTopic(jalnolixClashRibbon.ButtonHelpTopic);
                e.Handled = true;
            }
        }


        #endregion Private Methods
    }
}
