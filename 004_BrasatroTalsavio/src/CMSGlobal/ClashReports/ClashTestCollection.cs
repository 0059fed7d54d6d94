using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Brasatro.Talsavio.CMSGlobal.Configuration;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    /// <summary>
    /// The clash tests of a model.
    /// </summary>
    public class ClashTestCollection : List<ClashTestObject>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ClashTestCollection()
        {
        }

        public ClashTestCollection(ConfigurationSettings configuration)
        {
            Configuration = configuration;
        }

        public string ActiveModelName { get; set; }
        public ConfigurationSettings Configuration { get; set; }

        public ClashTestObject this[string sClashTestName]
        {
            get { return Find(t => t.ClashTestName == sClashTestName); }
        }

        /// <summary>
        /// Finds the clash tests of the active model in the configuration's report folder: the XML reports whose
        /// names carry the configured prefix and suffix and the model's discipline code. Returns whether any was found.
        /// </summary>
        public bool CheckForClashTests()
        {
            Clear();
            string folder = Configuration.GetClashReportFolder();
            if (Directory.Exists(folder))
            {
                string code = Configuration.Discipline(ActiveModelName, DisciplineReturnType.Code) ?? string.Empty;
                foreach (string file in Directory.GetFiles(folder, Configuration.GetClashTestPrefix() + "*" + Configuration.GetClashTestSuffix() + ".xml"))
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    if (name.Contains(code))
                    {
                        Add(new ClashTestObject(name, file, File.GetLastWriteTime(file), Configuration));
                    }
                }
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
            return Count > 0;
        }
    }
}
