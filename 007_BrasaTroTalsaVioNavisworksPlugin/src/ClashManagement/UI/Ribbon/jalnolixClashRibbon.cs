/*
 * Adds a "Clash Management Suite" panel with Review and Configure toggle buttons to the ribbon's
 * Tools tab, creating that tab when it is absent. BuildCmsToolsTab first checks for a ribbon, then
 * finds or creates the tab, and stops early if the panel is already there, so calling it again
 * adds nothing. Otherwise CreateToggleButton builds each button with one shared command handler, a
 * tooltip whose help source is the online help or the local help file, and mouse handlers from
 * jalnolixClashAddinRibbon.
 */
namespace Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Ribbon
{
    using System;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Controls;
    using Autodesk.Windows;
    using Brasatro.Talsavio.CMSGlobal.Help;
    using Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.Properties;
    using Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Commands;

    /// <summary>
    /// Builds the clash-management panel with the Review and Configure toggle buttons on the host's Tools tab,
    /// and holds the help topic that F1 opens (the topic of the button or tooltip last under the mouse).
    /// </summary>
    public static class jalnolixClashRibbon
    {
        internal static string ButtonHelpTopic { get; set; }

        /// <summary>
        /// As BuildCmsAddinsTab: true when the panel was built, already existed or there is no ribbon; false
        /// after an exception, which is shown to the user.
        /// </summary>
        internal static bool BuildCmsToolsTab()
        {
            try
            {
                // With no ribbon there is nothing to add to, and this still counts as success.
                if (ComponentManager.Ribbon == null)
                {
                    return true;
                }

                var objTabTools = ComponentManager.Ribbon.FindTab("ID_TOOLSTAB");
                if (objTabTools == null)
                {
                    // The new tab gets the same Id that FindTab searched for, so a later call
                    // finds this tab instead of adding a second one.
                    objTabTools = new RibbonTab { Id = "ID_TOOLSTAB", UID = "ID_TOOLSTAB", Title = "Tools" };
                    ComponentManager.Ribbon.Tabs.Add(objTabTools);
                }

                // The panel is recognised only by its source Id, which must match the Id given to
                // the panel below.
                foreach (RibbonPanel rpPanel in objTabTools.Panels)
                {
                    if (rpPanel.Source.Id == "ID_CMSCLASHTOOLSPANEL")
                    {
                        return true;
                    }
                }

                // One handler serves both buttons; it sets each button's checked state and help topic.
                var objClashMgtCommands = new cmsClashMgtCommandHandler();
                var objToolsRowPanel = new RibbonRowPanel();
                objToolsRowPanel.Items.Add(CreateToggleButton("ID_CMSA_TLCL_REVIEW", "Review", "Review Clash Updates", Resources.CMSA_TLCL_16_VIEWRESULTS, Resources.CMSA_TLCL_32_VIEWRESULTS, objClashMgtCommands));
                // The row break puts Configure on its own row under Review inside the single row
                // panel.
                objToolsRowPanel.Items.Add(new RibbonRowBreak());
                objToolsRowPanel.Items.Add(CreateToggleButton("ID_CMSA_TLCL_CONFIG", "Configure", "Clash Management Configuration", Resources.CMSA_TLCL_16_CONFIG, Resources.CMSA_TLCL_32_CONFIG, objClashMgtCommands));

                var objClashToolsPanel = new RibbonPanel
                {
                    Source = new RibbonPanelSource { Id = "ID_CMSCLASHTOOLSPANEL", Name = "cmsClashToolsPanel", Title = "Clash Management Suite" }
                };
                objClashToolsPanel.Source.Items.Add(objToolsRowPanel);
                objTabTools.Panels.Add(objClashToolsPanel);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        private static RibbonToggleButton CreateToggleButton(string sId, string sText, string sToolTip, Bitmap bmpSmall, Bitmap bmpLarge, cmsClashMgtCommandHandler objCommandHandler)
        {
            // The help source is chosen once, when the button is built, so a later change in
            // network availability does not change it. The Uri constructor throws on a null or
            // empty path; that exception reaches the catch in BuildCmsToolsTab, which then returns
            // false.
            var objToolTip = new RibbonToolTip
            {
                Title = sText,
                Content = sToolTip,
                HelpSource = new Uri(HelpProvider.OnlineHelpAvailable ? HelpProvider.HelpFileURL : HelpProvider.HelpFilePath),
                IsHelpEnabled = true
            };
            var rtbButton = new RibbonToggleButton
            {
                ToolTip = objToolTip,
                CommandHandler = objCommandHandler,
                Image = ImageHandler.LoadImage(bmpSmall),
                LargeImage = ImageHandler.LoadImage(bmpLarge),
                ShowImage = true,
                Size = RibbonItemSize.Standard,
                ShowText = true,
                ResizeStyle = RibbonItemResizeStyles.NoTextNoRow,
                Id = sId,
                Name = sId,
                Text = sText,
                HelpSource = objToolTip.HelpSource,
                Orientation = Orientation.Horizontal
            };
            // Both handlers are static members of jalnolixClashAddinRibbon, so these buttons
            // report mouse entry and exit through the same methods as that class.
            rtbButton.MouseEntered += jalnolixClashAddinRibbon.RibbonItem_MouseEntered;
            rtbButton.MouseLeft += jalnolixClashAddinRibbon.RibbonItem_MouseLeft;
            return rtbButton;
        }
    }
}
