// Stand-in for AutoUpdater.NET (no registry serves it), with the members the shared library's AddinUpdate calls.
// Start reads the update feed at the address it is given (http:, https: or file:), an XML item whose <version>
// names the newest release and whose <url> names its download, and compares that version with the installed one.
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace AutoUpdaterDotNET
{
    public enum RemindLaterFormat
    {
        Minutes,
        Hours,
        Days
    }

    public class UpdateInfoEventArgs : EventArgs
    {
        public Version CurrentVersion { get; set; }
        public Version InstalledVersion { get; set; }
    }

    public static class AutoUpdater
    {
        public delegate void CheckForUpdateEventHandler(UpdateInfoEventArgs args);

        public static event CheckForUpdateEventHandler CheckForUpdateEvent;

        private static Version ignoredVersion;
        private static string downloadUrl;

        public static Version CurrentVersion { get; private set; }
        public static Version InstalledVersion { get; private set; }
        public static Assembly CurrentAssembly { get; set; }
        public static bool UpdateAvailable { get; private set; }
        public static bool ShowUpdateDialog { get; set; }
        public static bool LetUserSelectRemindLater { get; set; }
        public static RemindLaterFormat RemindLaterTimeSpan { get; set; }
        public static int RemindLaterAt { get; set; }

        /// <summary>Reads the feed, compares versions and raises CheckForUpdateEvent; a feed that cannot be read raises nothing.</summary>
        public static void Start(string appCastUrl)
        {
            var feed = new XmlDocument();
            try
            {
                using (var client = new WebClient())
                {
                    feed.LoadXml(client.DownloadString(appCastUrl));
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("AutoUpdater: " + ex.Message);
                return;
            }
            CurrentVersion = new Version(feed.SelectSingleNode("//version").InnerText.Trim());
            downloadUrl = feed.SelectSingleNode("//url")?.InnerText.Trim();
            InstalledVersion = (CurrentAssembly ?? Assembly.GetEntryAssembly()).GetName().Version;
            UpdateAvailable = CurrentVersion > InstalledVersion && CurrentVersion != ignoredVersion;
            if (UpdateAvailable && ShowUpdateDialog
                && MessageBox.Show("Version " + CurrentVersion + " is available. Download it now?", "Update", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                DownloadUpdate();
            }
            CheckForUpdateEvent?.Invoke(new UpdateInfoEventArgs { CurrentVersion = CurrentVersion, InstalledVersion = InstalledVersion });
        }

        /// <summary>Later checks report the current feed version as no update.</summary>
        public static void IgnoreUpdate()
        {
            ignoredVersion = CurrentVersion;
        }

        /// <summary>Opens the download named by the feed.</summary>
        public static void DownloadUpdate()
        {
            if (!string.IsNullOrEmpty(downloadUrl))
            {
                Process.Start(downloadUrl);
            }
        }
    }
}
