/*
 * Chooses where the clash-management configuration comes from and fills the shared
 * cmsNWRibbon.ClashConfiguration object. LoadConfiguration and SaveConfiguration only record a
 * file path in ModelClashSettings.ConfigurationFile. ConfigureClashManagement then either loads
 * that file or, when no path is set, copies application defaults and adds values read from
 * Navisworks. Those values are the last clash report folder, taken from the current user's
 * registry, and the clash test names, gathered through the COM API into a static CRLF-separated
 * string. The configuration steps run in try blocks that discard exceptions, so a failing step
 * leaves earlier values as they were.
 */
using Brasatro.Talsavio.CMSGlobal.Configuration;
using Brasatro.Talsavio.Navisworks.Plugins;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.ComApi;
using Autodesk.Navisworks.Api.Interop.ComApi;

namespace Brasatro.Talsavio.Navisworks.Plugins.ClashManagement
{
    using System;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows.Forms;
    using System.IO;
    using Application = Autodesk.Navisworks.Api.Application;

    public class NWClashReportsConfig
    {        
        static StringCollection _TestNames = new StringCollection();
        /// <summary>
        /// Clash test names joined by "\r\n". GetClashConfiguration appends to it, and because it
        /// is static it keeps growing across calls for the life of the process.
        /// </summary>
        private static string sClashTestNames = string.Empty;

        /// <summary>
        /// Shows an open dialog pre-filled with the current path. It only stores the chosen path
        /// and reads no file. On cancel the previous path is returned unchanged.
        /// </summary>
        public static string LoadConfiguration()
        {
            OpenFileDialog theDialog = new OpenFileDialog();
            theDialog.FileName = cmsNWRibbon.ModelClashSettings.ConfigurationFile;
            theDialog.Title = "Load Configuration File";
            theDialog.Filter = "Clash Configuration Files (*.cvc)|*.cvc|All Files (*.*)|*.*";
            theDialog.FilterIndex = 0;
            DialogResult Result = theDialog.ShowDialog();
            if (Result == DialogResult.OK)
            {
                FileInfo FInfo = new FileInfo(theDialog.FileName);
                cmsNWRibbon.ModelClashSettings.ConfigurationFile = theDialog.FileName;
            }

            return cmsNWRibbon.ModelClashSettings.ConfigurationFile;
        }

        /// <summary>
        /// Works the same way as LoadConfiguration but with a save dialog. Only the path is
        /// recorded; no file content is written here.
        /// </summary>
        public static string SaveConfiguration()
        {
            SaveFileDialog theDialog = new SaveFileDialog();
            theDialog.FileName = cmsNWRibbon.ModelClashSettings.ConfigurationFile;
            theDialog.Title = "Save Configuration File";
            theDialog.Filter = "Clash Configuration Files (*.cvc)|*.cvc|All Files (*.*)|*.*";
            theDialog.FilterIndex = 0;
            DialogResult Result = theDialog.ShowDialog();
            if (Result == DialogResult.OK)
            {
                FileInfo FInfo = new FileInfo(theDialog.FileName);
                cmsNWRibbon.ModelClashSettings.ConfigurationFile = theDialog.FileName;
            }

            return cmsNWRibbon.ModelClashSettings.ConfigurationFile;
        }

        /// <summary>
        /// Flow: when no configuration file is set, defaults are copied and then the registry
        /// folder, test names and report folder steps run. When a file is set, the file is loaded
        /// and the method returns early, so those steps are skipped.
        /// </summary>
        public static void ConfigureClashManagement()
        {
            try
            {

                if (string.IsNullOrEmpty(cmsNWRibbon.ModelClashSettings.ConfigurationFile))
                {
                    cmsNWRibbon.ClashConfiguration.ClashTestPrefix = Properties.Settings.Default.TestNamePrefix;
                    cmsNWRibbon.ClashConfiguration.Delimeter = Properties.Settings.Default.Delimeter;
                    cmsNWRibbon.ClashConfiguration.AreaFormat = Properties.Settings.Default.AreaCode;
                    cmsNWRibbon.ClashConfiguration.ModelNameFormat = Properties.Settings.Default.ModelNameFormat;
                    cmsNWRibbon.ClashConfiguration.ColorObject01 = Properties.Settings.Default.ColorObject01;
                    cmsNWRibbon.ClashConfiguration.ColorObject02 = Properties.Settings.Default.ColorObject02;
                    // A null collection in the settings is replaced by a new empty collection, so
                    // later code gets an empty list instead of null.
                    cmsNWRibbon.ClashConfiguration.DisciplineCodes = Properties.Settings.Default.DisciplineCodes != null ? Properties.Settings.Default.DisciplineCodes : new DisciplineObjectCollection();
                    cmsNWRibbon.ClashConfiguration.FieldList = Properties.Settings.Default.FieldList != null ? Properties.Settings.Default.FieldList : new FieldObjectCollection();
                    cmsNWRibbon.ClashConfiguration.FileName = cmsNWRibbon.ModelClashSettings.ConfigurationFile;
                }
                else
                {
                    if(cmsNWRibbon.ClashConfiguration == null)
                    {
                        cmsNWRibbon.ClashConfiguration = new ConfigurationSettings();
                    }

                    // If Load throws, the catch below swallows it, the return is skipped and the
                    // later steps still run.
                    cmsNWRibbon.ClashConfiguration.Load(cmsNWRibbon.ModelClashSettings.ConfigurationFile, false);

                    return;


                }
            }
            catch (Exception cfgEX)
            {
                
            }
            try
            {
                // Can fill ModelClashSettings.ClashResultsFolder from the registry, which the last
                // block below then copies into the configuration.
                GetClashConfiguration();
            }
            catch (Exception cfgEX)
            {
                
            }
            try
            {
                // Collected names are only used when the configuration has none, so existing names
                // take precedence.
                if(string.IsNullOrEmpty(cmsNWRibbon.ClashConfiguration.ClashTestNames))
                {
                    cmsNWRibbon.ClashConfiguration.ClashTestNames = sClashTestNames;
                }
            }
            catch (Exception cptEX)
            {
                Console.WriteLine(cptEX.Message);
            }
            try
            {
                // An empty results folder leaves any existing ClashReportFolder as it is.
                if(!string.IsNullOrEmpty(cmsNWRibbon.ModelClashSettings.ClashResultsFolder))
                    cmsNWRibbon.ClashConfiguration.ClashReportFolder = cmsNWRibbon.ModelClashSettings.ClashResultsFolder;

            }
            catch (Exception folderEX)
            {
                Console.WriteLine(folderEX.Message);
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
        /// Returns DateTime.MinValue when there are no clash tests or any step fails.
        /// </summary>
        internal static DateTime GetClashLastRunDate()
        {
            DateTime _rtnDate = DateTime.MinValue;
            try
            {
                var theOpClashElement = NWClashReports.GetClashTests();
                if (theOpClashElement != null)
                {
                    // COM collections are 1-based, so [1] is the first test and its first result.
                    // With no tests or no results, the indexing fails and the catch keeps
                    // MinValue.
                    _rtnDate =
                            (DateTime)((InwOclTestResult)((InwOclClashTest)theOpClashElement.Tests()[1]).results()[1]).CreatedTime;
                }


            }
            catch (Exception folderEX)
            {
                Console.WriteLine(folderEX.Message);
            }


            return _rtnDate;
        }

        /// <summary>
        /// Returns an empty string when the key or its value is absent.
        /// </summary>
        internal static string GetModelClashReportFolder()
        {
            string _rstr = string.Empty;
            try
            {

                //  Open the branch of the registry key
                //  that contains values for Application
                //  initialisation/setup.

                Microsoft.Win32.RegistryKey Nav2015 =
                    Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\Autodesk\\" +
                                                                    Autodesk.Navisworks.Api.Application.Version.Runtime + "\\" +
                                                                    string.Format("{0}.{1}", Autodesk.Navisworks.Api.Application.Version.ApiMajor, Autodesk.Navisworks.Api.Application.Version.ApiMinor) + "\\Clash Detection\\Reports",
                                                                    false);

                if (Nav2015 != null)
                {
                    // GetValue returns null for a missing value, so ToString throws and the catch
                    // leaves the result empty.
                    object ReportFolder = Nav2015.GetValue("Last Folder");
                    _rstr = ReportFolder.ToString();
                }

            }
            catch (Exception)
            {
            }
            return _rstr;
        }

        /// <summary>
        /// Runs three independent steps, each in its own try block, so a failure in one does not
        /// stop the others.
        /// </summary>
        private static void GetClashConfiguration()
        {
            try
            {
                string lastfolder = GetModelClashReportFolder();
                // The registry folder is only used when no results folder is set yet and the
                // registry holds one.
                if (string.IsNullOrEmpty(cmsNWRibbon.ModelClashSettings.ClashResultsFolder) & !string.IsNullOrEmpty(lastfolder))
                {
                    cmsNWRibbon.ModelClashSettings.ClashResultsFolder = lastfolder;
                }
            }
            catch (Exception)
            {
            }

            try
            {
                var _doc = Autodesk.Navisworks.Api.Application.ActiveDocument;
                var _pubprops = new PublishProperties();

                var theDocumentClash = Autodesk.Navisworks.Api.Clash.DocumentClash.ClashInstance(_doc).TestsData;
                var theClashTests = new Autodesk.Navisworks.Api.Clash.ClashTestFolder();
            }
            catch (Exception)
            {
            }

            try
            { 
                // The clash plugin is found by its COM object name among the loaded plugins. Other
                // plugin names are only written to the console.
                InwOpState10 theSate = ComApiBridge.State;
                InwOpClashElement theOpClashElement = null;
                var plugins = theSate.Plugins();
                foreach (InwBase bas in plugins)
                {
                    if (bas.ObjectName == "nwOpClashElement")
                    {
                        theOpClashElement = (InwOpClashElement)bas;
                        break;
                    }
                    else
                    {
                        Console.WriteLine(bas.ObjectName);
                    }
                }
                // Without the clash plugin, a message is shown and the collected test names stay
                // unchanged.
                if (theOpClashElement == null)
                {
                    System.Windows.Forms.MessageBox.Show("cannot find clash test plugin!");
                    return;
                }
                var _tests = theOpClashElement.Tests();

                // The COM test collection is 1-based, so the loop runs from 1 through Count.
                for (int i = 1; i <= _tests.Count; i++)
                {
                    // Each test has its own try block, so one unreadable test does not stop the
                    // rest from being collected.
                    try
                    {
                        object test1 = _tests[i];
                        // The test is read through dynamic so that Name is bound late on the COM
                        // object.
                        dynamic test2 = test1;
                        
                        // Skips names that are already listed. For example, with "A\r\nB", a test
                        // named "B" is skipped, and a test named "C" turns the list into
                        // "A\r\nB\r\nC".
                        if (Array.IndexOf(sClashTestNames.Split(new[] { "\r\n" }, StringSplitOptions.None), (string)test2.Name) >= 0)
                            continue;
                        if (string.IsNullOrEmpty(sClashTestNames))
                            sClashTestNames = test2.Name;
                        else
                            sClashTestNames += "\r\n" + test2.Name;
                    }
                    catch (Exception)
                    {
                    }
                    
                }
            }
            catch
            {
            }
        }
    }


}
