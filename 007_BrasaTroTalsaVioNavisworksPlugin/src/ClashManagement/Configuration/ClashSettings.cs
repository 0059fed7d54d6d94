/*
 * Keeps a small per-model settings record as XML beside the open model file. Load builds the file
 * path from the current model name. If the file is missing, Load writes it with defaults;
 * otherwise it reads the file into a temporary instance and copies the values over. It then brings
 * the last-run date up to date and fills an empty results folder, saving after each change. Save
 * writes nothing until Load has set the path, so Load must run first.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.IO;


namespace Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.Configuration
{
    [Serializable]
    [XmlRoot("NavisworksClashSettings")]
    public class ClashSettings
    {
        /// <summary>
        /// Path of the settings file, set only by Load; because it is private, XmlSerializer does
        /// not write it, unlike the public properties.
        /// </summary>
        private string sConfigFile;
        #region Public Methods
        public string ConfigurationFile { get; set; }
        [XmlElement("LastRun", DataType = "dateTime")]
        public DateTime LastRun { get; set; }

        public string ClashResultsFolder { get; set; }

        public void Save()
        {
            try
            {
                if (string.IsNullOrEmpty(sConfigFile))
                {
                    return;
                }
                
                var xmlDocument = new XmlDocument();
                var xmlSerializer = new XmlSerializer(GetType());
                using (var memoryStream = new MemoryStream())
                {
                    xmlSerializer.Serialize(memoryStream, this);
                    // Rewinds the stream so XmlDocument reads the XML just written instead of
                    // starting at its end.
                    memoryStream.Position = 0;
                    xmlDocument.Load(memoryStream);
                    xmlDocument.Save(sConfigFile);
                    memoryStream.Close();
                }
            }
            catch (UnauthorizedAccessException)
            {
                System.Windows.Forms.MessageBox.Show("Access Denied", "Saving Configuration Name", System.Windows.Forms.MessageBoxButtons.AbortRetryIgnore, System.Windows.Forms.MessageBoxIcon.Hand,
                                                    System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
        
        public void Load()
        {
            try
            {
                // Keeps the model's folder and name but uses the .cvs extension: for example
                // C:\Models\Site.nwf gives C:\Models\Site.cvs.
                sConfigFile = Path.GetDirectoryName(cmsNWRibbon.CurrentFileName) + @"\" + 
                                  Path.GetFileNameWithoutExtension(cmsNWRibbon.CurrentFileName) + ".cvs";

                if (!File.Exists(sConfigFile))
                {
                    ConfigurationFile = string.Empty;
                    ClashResultsFolder = "";
                    LastRun = NWClashReportsConfig.GetClashLastRunDate();
                    Save();
                    return;
                }

                ClashSettings settings;

                var xmlSerializer = new XmlSerializer(GetType());
                using (var reader = new StreamReader(sConfigFile))
                {
                    // Reads into a separate instance because XmlSerializer builds a new object
                    // rather than filling this one; its three values are copied over below.
                    settings = (ClashSettings)xmlSerializer.Deserialize(reader);
                    reader.Close();
                }

                ConfigurationFile = settings.ConfigurationFile;
                ClashResultsFolder = settings.ClashResultsFolder;
                LastRun = settings.LastRun;

                // Keeps the stored date in step with the value NWClashReportsConfig reports, and
                // rewrites the file only when the two differ.
                if (LastRun != NWClashReportsConfig.GetClashLastRunDate())
                {
                    LastRun = NWClashReportsConfig.GetClashLastRunDate();
                    Save();
                }

                if (string.IsNullOrEmpty(settings.ClashResultsFolder))
                {
                    ClashResultsFolder = NWClashReportsConfig.GetModelClashReportFolder();
                    Save();
                }
            }
            catch { }
        }
        #endregion
    }
}
