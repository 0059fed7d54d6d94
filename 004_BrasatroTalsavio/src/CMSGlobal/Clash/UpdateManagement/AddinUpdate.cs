/*
 * Wraps a static updater so callers learn through two events whether a newer add-in version
 * exists. CheckForUpdate sets the updater's options and the assembly to check, subscribes its own
 * handler, and starts a check against one of two feeds, chosen by whether the Auto_update license
 * feature is valid. When the check reports back, the handler raises OnUpdateAvailable or
 * OnSoftwareUpToDate with both versions. The read-through properties and Ignore, Remind and
 * Download all act on that same static updater state, so they reflect the most recent check.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Windows;

using AutoUpdaterDotNET;
using Brasatro.Talsavio.Licensing.CMSClashlicensing;
using Brasatro.Talsavio.Licensing.Licensevalidation;
using Brasatro.Talsavio.CMSGlobal.Events;

namespace Brasatro.Talsavio.CMSGlobal.Clash.UpdateManagement
{
    public static class AddinUpdate
    {
        #region Notify-Event handler

        public static class UpdateNotify
        {
            /// <summary>
            /// Both events are raised with a null sender, so subscribers get everything they need
            /// from the event args.
            /// </summary>
            public static event AutoUpdateEventHandler OnUpdateAvailable;
            public static event AutoUpdateEventHandler OnSoftwareUpToDate;

            public static Version CurrentVersion
            {
                get
                {
                    return AutoUpdater.CurrentVersion;
                }
            }

            public static Version InstalledVersion
            {
                get
                {
                    return AutoUpdater.InstalledVersion;
                }
            }

            public static Assembly InstalledAssembly
            {
                get
                {
                    return AutoUpdater.CurrentAssembly;
                }
                // The updater state is static and shared, and each CheckForUpdate call overwrites
                // this value with its argument.
                set
                {
                    AutoUpdater.CurrentAssembly = value;
                }
            }

            public static bool UpdateAvailable
            {
                get
                {
                    return AutoUpdater.UpdateAvailable;
                }
            }

            public static void Ignore()
            {
                AutoUpdater.IgnoreUpdate();
            }

            public static void Remind()
            {
                // This sets the reminder to one day, while CheckForUpdate sets two days, so the
                // next CheckForUpdate call resets it to two.
                AutoUpdater.RemindLaterTimeSpan = RemindLaterFormat.Days;
                AutoUpdater.RemindLaterAt = 1;
            }

            public static void Download()
            {
                AutoUpdater.DownloadUpdate();
            }


            public static void CheckForUpdate(bool _bShowUpdateDialog, Assembly _InstalledAssembly)
            {
                AutoUpdater.ShowUpdateDialog = _bShowUpdateDialog;
                AutoUpdater.LetUserSelectRemindLater = true;
                AutoUpdater.RemindLaterTimeSpan = RemindLaterFormat.Days;
                AutoUpdater.RemindLaterAt = 2;
                InstalledAssembly = _InstalledAssembly;

                // Detached first, so the handler stays subscribed once however often this runs.
                AutoUpdater.CheckForUpdateEvent -= new AutoUpdater.CheckForUpdateEventHandler(AutoUpdater_CheckForUpdateEvent);
                AutoUpdater.CheckForUpdateEvent += new AutoUpdater.CheckForUpdateEventHandler(AutoUpdater_CheckForUpdateEvent);
                // Users licensed for Auto_update read the full feed. Everyone else reads the free
                // feed. The feed addresses are settings of this library.
                if (InitializeLicense.CheckIfFeatureIsValid(ApplicationFeatures.Auto_update, true))
                {
                    AutoUpdater.Start(Properties.Settings.Default.UpdateFeedUrl);
                }
                else
                {
                    AutoUpdater.Start(Properties.Settings.Default.FreeUpdateFeedUrl);
                }
            }

            /// <summary>
            /// The handler reads AutoUpdater.UpdateAvailable, not args, to pick a case. If that is
            /// true and OnUpdateAvailable has subscribers, it raises that event and returns. If it
            /// is true but there are no subscribers, the second test is false, so nothing is
            /// raised. If it is false, only OnSoftwareUpToDate is raised, and only when it has
            /// subscribers.
            /// </summary>
            static void AutoUpdater_CheckForUpdateEvent(UpdateInfoEventArgs args)
            {
                if (AutoUpdater.UpdateAvailable)
                {
                    if (OnUpdateAvailable != null)
                    {
                        AutoUpdateEventArgs newVersion = new AutoUpdateEventArgs();
                        newVersion.CurrentVersion = args.CurrentVersion;
                        newVersion.InstalledVersion = args.InstalledVersion;
                        OnUpdateAvailable(null, newVersion);
                        return;
                    }
                }
                    
                if (!AutoUpdater.UpdateAvailable)
                {
                    if (OnSoftwareUpToDate != null)
                    {
                        AutoUpdateEventArgs noNewVersion = new AutoUpdateEventArgs();
                        noNewVersion.CurrentVersion = args.CurrentVersion;
                        noNewVersion.InstalledVersion = args.InstalledVersion;
                        OnSoftwareUpToDate(null, noNewVersion);
                    }
                }
                    
            }
        }
        #endregion
    }
}
