/*
 * Builds the clash-management configuration held on cmsNWRibbon and lets the user choose its file
 * path. ConfigureClashManagement either loads the chosen configuration file or fills defaults from
 * user settings. It then calls GetClashConfiguration, which reads the last report folder from the
 * registry and gathers clash test names through the COM clash plugin into the static
 * sClashTestNames. Those names and the folder are copied into the configuration when it lacks
 * them. LoadConfiguration and SaveConfiguration only update the stored path and read or write no
 * file themselves.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Interop;
using Autodesk.Navisworks.Api.Interop.ComApi;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.ComApi;
using Brasatro.Talsavio.Navisworks.Plugins.ClashManagement;
using Brasatro.Talsavio.CMSGlobal.Configuration;
using Microsoft.Win32;
using System.IO;

namespace Brasatro.Talsavio.Navisworks.Plugins.ClashManagement
{
    public class NWClashReportsConfig
    {
        #region Configuration
        private static System.Collections.Specialized.StringCollection _TestNames = new System.Collections.Specialized.StringCollection();
        /// <summary>
        /// Clash test names joined by \r\n. The field is static, so names gathered in one call
        /// persist and accumulate across later calls for the life of the process.
        /// </summary>
        private static string sClashTestNames = string.Empty;

        /// <summary>
        /// Shows an open dialog that starts at the current configuration path. On OK the chosen
        /// path replaces it, and on cancel it is kept. Either way the current path is returned, and
        /// no file content is read here.
        /// </summary>
        public static string LoadConfiguration()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            openFileDialog1.FileName = cmsNWRibbon.ModelClashSettings.ConfigurationFile;
            openFileDialog1.Title = "Load Configuration File";
            openFileDialog1.Filter = "Clash Configuration Files (*.cvc)|*.cvc|All Files (*.*)|*.*";
            openFileDialog1.FilterIndex = 0;
            if(DialogResult.OK == openFileDialog1.ShowDialog())
            {
                FileInfo fi = new FileInfo(openFileDialog1.FileName);
                cmsNWRibbon.ModelClashSettings.ConfigurationFile = openFileDialog1.FileName;
            }
            return cmsNWRibbon.ModelClashSettings.ConfigurationFile;
        }
        /// <summary>
        /// Follows the same flow as LoadConfiguration but with a save dialog; it only records the
        /// chosen path and writes nothing to disk.
        /// </summary>
        public static string SaveConfiguration()
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog1.FileName = cmsNWRibbon.ModelClashSettings.ConfigurationFile;
            saveFileDialog1.Title = "Save Configuration File";
            saveFileDialog1.Filter = "Clash Configuration Files (*.cvc)|*.cvc|All Files (*.*)|*.*";
            saveFileDialog1.FilterIndex = 0;
            if(DialogResult.OK == saveFileDialog1.ShowDialog())
            {
                FileInfo fi = new FileInfo(saveFileDialog1.FileName);
                cmsNWRibbon.ModelClashSettings.ConfigurationFile = saveFileDialog1.FileName;
            }
            return cmsNWRibbon.ModelClashSettings.ConfigurationFile;
        }
        /// <summary>
        /// Leaves callers with a ready ClashConfiguration. It is loaded from file when a path is
        /// set; otherwise it is built from user-setting defaults and then topped up with clash test
        /// names and the report folder.
        /// </summary>
        public static void ConfigureClashManagement()
        {
            try
            {
                // A configuration cleared for an untitled model is created again in both cases.
                if(cmsNWRibbon.ClashConfiguration == null)
                {
                    cmsNWRibbon.ClashConfiguration = new ConfigurationSettings();
                }
                // With no configuration file, each field comes from user settings. The two
                // collections have no default value, so a null is replaced with an empty
                // collection.
                if(string.IsNullOrEmpty(cmsNWRibbon.ModelClashSettings.ConfigurationFile))
                {
                    cmsNWRibbon.ClashConfiguration.ClashTestPrefix = Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.Properties.Settings.Default.TestNamePrefix;
                    cmsNWRibbon.ClashConfiguration.Delimeter = Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.Properties.Settings.Default.Delimeter;
                    cmsNWRibbon.ClashConfiguration.AreaFormat = Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.Properties.Settings.Default.AreaCode;
                    cmsNWRibbon.ClashConfiguration.ModelNameFormat = Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.Properties.Settings.Default.ModelNameFormat;
                    cmsNWRibbon.ClashConfiguration.ColorObject01 = Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.Properties.Settings.Default.ColorObject01;
                    cmsNWRibbon.ClashConfiguration.ColorObject02 = Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.Properties.Settings.Default.ColorObject02;
                    cmsNWRibbon.ClashConfiguration.DisciplineCodes = Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.Properties.Settings.Default.DisciplineCodes == null ? new DisciplineObjectCollection() : Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.Properties.Settings.Default.DisciplineCodes;
                    cmsNWRibbon.ClashConfiguration.FieldList = Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.Properties.Settings.Default.FieldList == null ? new FieldObjectCollection() : Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.Properties.Settings.Default.FieldList;
                    // FileName stays null or empty here, matching the missing path.
                    cmsNWRibbon.ClashConfiguration.FileName = cmsNWRibbon.ModelClashSettings.ConfigurationFile;
                }
                else
                {
                    // load configuration from file
                    cmsNWRibbon.ClashConfiguration.Load(cmsNWRibbon.ModelClashSettings.ConfigurationFile, false);
                    // A successful load returns early and skips the name and folder steps below.
                    // If Load throws, the catch lets execution fall through to them, as in the
                    // defaults path.
                    return;
                }
            }
            catch(Exception)
            {
            }
            try
            {
                GetClashConfiguration();
            }
            catch(Exception)
            {
            }
            try
            {
                // Test names are filled only when the configuration has none, so names already set
                // on it are kept.
                if(string.IsNullOrEmpty(cmsNWRibbon.ClashConfiguration.ClashTestNames))
                {
                    cmsNWRibbon.ClashConfiguration.ClashTestNames = sClashTestNames;
                }
            }
            catch(Exception e2)
            {
                Console.WriteLine(e2.Message);
            }
            try
            {
                // Copies the folder that GetClashConfiguration (or earlier code) placed in the
                // model settings; an empty folder leaves ClashReportFolder unchanged.
                if(!string.IsNullOrEmpty(cmsNWRibbon.ModelClashSettings.ClashResultsFolder))
                {
                    cmsNWRibbon.ClashConfiguration.ClashReportFolder = cmsNWRibbon.ModelClashSettings.ClashResultsFolder;
                }
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        private static void _ClashReportsConfig_Closed(object sender, EventArgs e)
        {
        }
        private static void cfgSettings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }
        private static void cfgSettings_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// Returns the creation time of the first result of the first clash test; the COM
        /// collections here are 1-based. When there is no clash element, no test or no result,
        /// DateTime.MinValue comes back.
        /// </summary>
        internal static DateTime GetClashLastRunDate()
        {
            DateTime dteClashRunDate = DateTime.MinValue;

            try
            {
                InwOpClashElement clash2 = NWClashReports.GetClashTests();
                if(clash2 != null)
                {
                    dteClashRunDate = (DateTime)((InwOclTestResult)((InwOclClashTest)clash2.Tests()[1]).results()[1]).CreatedTime;
                }
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return dteClashRunDate;
        }

        internal static string GetModelClashReportFolder()
        {
            string sClashReportsFolder = string.Empty;

            try
            {
                // Reads the "Last Folder" value under
                // HKCU\SOFTWARE\Autodesk\<runtime>\<ApiMajor>.<ApiMinor>\Clash Detection\Reports.
                // A missing key or value throws, and the empty string is returned.
                sClashReportsFolder = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\Autodesk\\" + Autodesk.Navisworks.Api.Application.Version.Runtime.ToString() + "\\" + string.Format("{0}.{1}", Autodesk.Navisworks.Api.Application.Version.ApiMajor, Autodesk.Navisworks.Api.Application.Version.ApiMinor) + "\\Clash Detection\\Reports", false).GetValue("Last Folder").ToString();
            }
            catch(Exception)
            {
            }
            return sClashReportsFolder;
        }

        private static void GetClashConfiguration()
        {
            try
            {
                string sReportFolder = GetModelClashReportFolder();
                // The registry folder is used only when the model settings have no results folder
                // yet, so a folder already set there is not overwritten.
                if(string.IsNullOrEmpty(cmsNWRibbon.ModelClashSettings.ClashResultsFolder) && !string.IsNullOrEmpty(sReportFolder))
                {
                    cmsNWRibbon.ModelClashSettings.ClashResultsFolder = sReportFolder;
                }
            }
            catch(Exception)
            {
            }

            try
            {
                Document doc = Autodesk.Navisworks.Api.Application.ActiveDocument;
                Autodesk.Navisworks.Api.Clash.ClashTestFolder navisTests;
                PublishProperties properties = new PublishProperties();
                var clashes = Autodesk.Navisworks.Api.Clash.DocumentClash.ClashInstance(doc).TestsData;
                navisTests = new Autodesk.Navisworks.Api.Clash.ClashTestFolder();
            }
            catch(Exception)
            {
            }

            try
            {
                Autodesk.Navisworks.Api.Interop.ComApi.InwOpState10 state1;
                state1 = ComApiBridge.State;
                Autodesk.Navisworks.Api.Interop.ComApi.InwOpClashElement clash1 = null;

                // Finds the clash plugin among the loaded plugins by its object name; names of
                // plugins checked before the match are written to the console.
                foreach(InwBase inwBase in state1.Plugins())
                {
                    if("nwOpClashElement" == inwBase.ObjectName)
                    {
                        clash1 = (Autodesk.Navisworks.Api.Interop.ComApi.InwOpClashElement)inwBase;
                        break;
                    }
                    Console.WriteLine(inwBase.ObjectName);
                }
                if(clash1 == null)
                {
                    // Without the clash plugin, no names are gathered and sClashTestNames keeps
                    // its previous content.
                    System.Windows.Forms.MessageBox.Show("cannot find clash test plugin!");
                    return;
                }

                Autodesk.Navisworks.Api.Interop.ComApi.InwClashTestsColl outputTests = clash1.Tests();
                // The index runs from 1 to Count inclusive because the COM collection is 1-based.
                for(int ix = 1; ix <= outputTests.Count; ix++)
                {
                    try
                    {
                        // Items are read as dynamic, so Name is resolved at runtime. An item that
                        // fails is skipped by the inner catch, and the loop goes on.
                        dynamic a = outputTests[ix];
                        // Names already gathered are not appended again.
                        if(Array.IndexOf(sClashTestNames.Split(new[] { "\r\n" }, StringSplitOptions.None), (string)a.Name) >= 0)
                        {
                            // Example: with sClashTestNames holding "A\r\nB", a test named B stops
                            // here, while a test named C reaches the last branch and gives
                            // "A\r\nB\r\nC".
                            continue;
                        }
                        else if(string.IsNullOrEmpty(sClashTestNames))
                        {
                            // The first name is stored without a leading separator.
                            sClashTestNames = a.Name;
                        }
                        else
                        {
                            sClashTestNames += "\r\n" + a.Name;
                        }

                    }
                    catch(Exception)
                    {
                    }
                }
            }
            catch
            {

            }
        }
        #endregion Configuration
    }
}
