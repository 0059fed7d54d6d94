using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace Brasatro.Talsavio.CMSGlobal.Help
{
    /// <summary>
    /// The add-in's help: the online help site and the local help file, both set by the plug-in that loads. The
    /// online help serves while the machine is on a network, the local file otherwise.
    /// </summary>
    public static class HelpProvider
    {
        public static string HelpFileURL { get; set; }
        public static string HelpFilePath { get; set; }

        public static bool OnlineHelpAvailable
        {
            get { return !string.IsNullOrEmpty(HelpFileURL) && NetworkInterface.GetIsNetworkAvailable(); }
        }

        public static void ShowHelpTableOfContents()
        {
            if (OnlineHelpAvailable)
            {
                Process.Start(HelpFileURL);
            }
            else
            {
                System.Windows.Forms.Help.ShowHelp(null, HelpFilePath, HelpNavigator.TableOfContents);
            }
        }

        /// <summary>
        /// Shows a topic: a page beside the online help's start page, or a topic of the local help file.
        /// </summary>
        public static void ShowHelpTopic(string sTopic)
        {
            if (OnlineHelpAvailable)
            {
                Process.Start(new Uri(new Uri(HelpFileURL), sTopic).ToString());
            }
            else
            {
                System.Windows.Forms.Help.ShowHelp(null, HelpFilePath, HelpNavigator.Topic, sTopic);
            }
        }
    }
}
