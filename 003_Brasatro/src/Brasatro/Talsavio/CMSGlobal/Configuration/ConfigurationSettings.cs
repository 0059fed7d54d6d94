using System;
using System.Xml.Serialization;

namespace Brasatro.Talsavio.CMSGlobal.Configuration
{
    [Serializable]
    [XmlRoot("configuration")]
    public class ConfigurationSettings : ConfigurationSettingsBase
    {
        public ConfigurationSettings()
        {
        }

        public ConfigurationSettings(string sFileName)
        {
            Load(sFileName, true);
        }

        /// <summary>
        /// A new configuration; with bNewLists its discipline list starts with one blank discipline and its field
        /// list empty.
        /// </summary>
        public ConfigurationSettings(bool bNewLists)
        {
            if (bNewLists)
            {
                DisciplineCodes = new DisciplineObjectCollection(true);
                FieldList = new FieldObjectCollection();
            }
        }

        /// <summary>
        /// The folder of the clash reports: the project folder when none is set.
        /// </summary>
        public string GetClashReportFolder()
        {
            return string.IsNullOrEmpty(ClashReportFolder) ? ProjectFolder : ClashReportFolder;
        }

        public string GetClashTestPrefix()
        {
            return ClashTestPrefix ?? string.Empty;
        }

        public string GetClashTestSuffix()
        {
            return ClashTestSuffix ?? string.Empty;
        }
    }
}
