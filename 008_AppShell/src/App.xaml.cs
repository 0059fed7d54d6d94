/*
 * Reads the command-line switches, opens a license registration window or an about window for
 * them, and ends the process with an exit code. App_Startup runs the whole flow itself: it matches
 * the arguments against strings from EmbeddedResourceLoader, shows the chosen window modally and
 * turns the dialog result into the exit code. CreateStartupWindow builds the same windows without
 * showing them. It hooks their Closed event to _RegWindow_Closed, which then sets the exit code
 * through the shared _exitCode field.
 */
using System;
using System.Windows;
using Brasatro.Talsavio.Licensing.CMSClashlicensing;
using Brasatro.Talsavio.Licensing.Licensevalidation;
using Brasatro.Talsavio.Licensing.Licensevalidation.Windows;

namespace AppShell
{
    public sealed partial class LicenseApp : Application
    {
        /// <summary>
        /// Read only by _RegWindow_Closed, which sets it to 31 when the license is not valid after
        /// a window closes; otherwise it stays 0.
        /// </summary>
        private int _exitCode = 0;

        public LicenseApp()
        {
        }

        /// <summary>
        /// The program has no logo of its own: the about window shows a blank placeholder.
        /// </summary>
        private static System.Drawing.Bitmap Logo
        {
            // Each read builds a new Bitmap from the embedded resource stream, so every call site
            // gets its own instance.
            get { return new System.Drawing.Bitmap(typeof(LicenseApp).Assembly.GetManifestResourceStream("AppShell.Logo.png")); }
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            string[] args = e.Args;
            int exitCode = 0;
            // With explicit shutdown, closing the modal dialog does not end the application, so
            // the Shutdown call at the end can still set the exit code.
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            bool noKnownSwitch;
            // True when there are no arguments, or when the first argument matches neither
            // resource string 8 nor 47.
            if (args.Length != 0)
                noKnownSwitch = args[0] != EmbeddedResourceLoader.GetString(8) && args[0] != EmbeddedResourceLoader.GetString(47);
            else
                noKnownSwitch = true;

            if (noKnownSwitch)
            {
                MessageBox.Show(EmbeddedResourceLoader.GetString(68), EmbeddedResourceLoader.GetString(159),
                    MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, MessageBoxOptions.None);
                Application.Current.Shutdown(-1);
            }
            else if (args.Length == 1 && args[0] == EmbeddedResourceLoader.GetString(8))
            {
                try
                {
                    // If the loaded license is valid, no window opens and the exit code stays 0.
                    InitializeLicense.Load();
                    if (!InitializeLicense.IsLicenseValid)
                    {
                        Registration registration = new Registration();
                        Application.Current.MainWindow = registration;
                        bool? result = Application.Current.MainWindow.ShowDialog();
                        // A DialogResult of true gives 0; false, or a window closed without a
                        // result (null), gives 5000.
                        exitCode = result.GetValueOrDefault() ? 0 : 5000;
                    }
                }
                catch
                {
                    // A failure in Load or in the first dialog falls back to the registration
                    // window; an exception thrown here is not caught.
                    Registration registration = new Registration();
                    Application.Current.MainWindow = registration;
                    bool? result = Application.Current.MainWindow.ShowDialog();
                    exitCode = result.GetValueOrDefault() ? 0 : 5000;
                }
            }
            else if (args.Length == 1 && args[0] == EmbeddedResourceLoader.GetString(47))
            {
                try
                {
                    // Any exception here, including one from building Logo, is swallowed, so the
                    // exit code stays 0.
                    Window about = InitializeLicense.ShowAboutWindow(Logo);
                    Application.Current.MainWindow = about;
                    bool? result = Application.Current.MainWindow.ShowDialog();
                    exitCode = result.GetValueOrDefault() ? 0 : 5000;
                }
                catch
                {
                }
            }
            else if (args.Length == 2 && args[0] == EmbeddedResourceLoader.GetString(8) && args[1] == EmbeddedResourceLoader.GetString(200))
            {
                try
                {
                    Registration registration = new Registration(default(ApplicationFeatures));
                    Application.Current.MainWindow = registration;
                    bool? result = Application.Current.MainWindow.ShowDialog();
                    exitCode = result.GetValueOrDefault() ? 0 : 5000;
                }
                catch
                {
                }
            }

            // A known first switch with the wrong argument count, such as string 47 plus one extra
            // argument, matches no branch above and ends here with 0.
            Application.Current.Shutdown(exitCode);
        }

        public Window CreateStartupWindow(string[] args)
        {
            // Stays null when no switch matches or when any step throws, so callers must check for
            // null.
            Window window = null;
            try
            {
                InitializeLicense.Load();
                if (args.Length == 1 && args[0] == EmbeddedResourceLoader.GetString(8))
                {
                    // Unlike App_Startup, this builds the registration window even when the
                    // license is valid.
                    window = new Registration();
                }
                else if (args.Length == 1 && args[0] == EmbeddedResourceLoader.GetString(47))
                {
                    window = InitializeLicense.ShowAboutWindow(Logo);
                }
                else if (args.Length == 2 && args[0] == EmbeddedResourceLoader.GetString(8) && args[1] == EmbeddedResourceLoader.GetString(200))
                {
                    window = new Registration(default(ApplicationFeatures));
                }
            }
            catch
            {
            }

            if (window != null)
                window.Closed += new EventHandler(_RegWindow_Closed);
            return window;
        }

        private void _RegWindow_Closed(object sender, EventArgs e)
        {
            try
            {
                if (!InitializeLicense.IsLicenseValid)
                {
                    _exitCode = 31;
                }
                Application.Current.Shutdown(_exitCode);
                // Environment.Exit ends the process right away with the same code, even if other
                // windows are open.
                Environment.Exit(_exitCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
