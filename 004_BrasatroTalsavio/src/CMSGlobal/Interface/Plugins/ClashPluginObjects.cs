using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Brasatro.Talsavio.CMSGlobal.Interface.Plugins
{
    /// <summary>
    /// A list kept in an XML file in the shared support folder, or beside the plug-ins when asked or when no
    /// support folder is set.
    /// </summary>
    public class PluginManagement<T> : List<T>
    {
        public static string SupportFolder { get; set; }
        public string PluginFolder { get; set; }

        public void Save(bool bPluginFolder)
        {
            FindPlugins();
            string file = ListFile(bPluginFolder);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var writer = new StreamWriter(file))
            {
                new XmlSerializer(typeof(List<T>)).Serialize(writer, new List<T>(this));
            }
        }

        public void Load(bool bPluginFolder)
        {
            Clear();
            string file = ListFile(bPluginFolder);
            if (File.Exists(file))
            {
                using (var reader = new StreamReader(file))
                {
                    AddRange((List<T>)new XmlSerializer(typeof(List<T>)).Deserialize(reader));
                }
            }
            FindPlugins();
        }

        /// <summary>
        /// Adds the plug-ins of the plug-in folder that the list does not hold yet.
        /// </summary>
        protected virtual void FindPlugins()
        {
        }

        private string ListFile(bool bPluginFolder)
        {
            return Path.Combine(bPluginFolder || string.IsNullOrEmpty(SupportFolder) ? PluginFolder : SupportFolder, typeof(T).Name + "s.xml");
        }
    }

    /// <summary>
    /// The clash plug-ins: the DLLs of the plug-in folder, each enabled or not.
    /// </summary>
    public class ClashPluginObjects : PluginManagement<ClashPluginObject>
    {
        protected override void FindPlugins()
        {
            foreach (string file in Directory.GetFiles(PluginFolder, "*.dll"))
            {
                if (!Exists(p => p.Name == Path.GetFileNameWithoutExtension(file)))
                {
                    Add(new ClashPluginObject { Name = Path.GetFileNameWithoutExtension(file), FileName = file });
                }
            }
        }
    }

    /// <summary>
    /// A clash plug-in: a DLL with a class that implements IClashFeature or IClashDocMgt. What it tells of itself
    /// when loaded is kept in the list.
    /// </summary>
    [Serializable]
    public class ClashPluginObject
    {
        public string Name { get; set; }
        public string FileName { get; set; }
        public bool IsEnabled { get; set; } = true;
        public string Description { get; set; }
        public string HostApplicationName { get; set; }
        public HostApplication HostApplication { get; set; }
        public ClashPluginType ClashPluginType { get; set; }

        [XmlIgnore]
        public IClashFeature ClashFeaturePlugin { get; private set; }

        [XmlIgnore]
        public IClashDocMgt ClashDocMgtPlugin { get; private set; }

        [XmlIgnore]
        public System.Windows.Controls.UserControl ConfigurationControl
        {
            get { return ClashFeaturePlugin?.ConfigControl ?? ClashDocMgtPlugin?.ConfigControl; }
        }

        public void LoadPlugin()
        {
            LoadPlugin(FileName);
        }

        public void LoadPlugin(string sPluginFile)
        {
            Type type = Assembly.LoadFrom(sPluginFile).GetExportedTypes()
                .First(t => !t.IsAbstract && (typeof(IClashFeature).IsAssignableFrom(t) || typeof(IClashDocMgt).IsAssignableFrom(t)));
            object plugin = Activator.CreateInstance(type);
            ClashFeaturePlugin = plugin as IClashFeature;
            ClashDocMgtPlugin = plugin as IClashDocMgt;
            FileName = sPluginFile;
            ClashPluginType = ClashFeaturePlugin != null ? ClashPluginType.Feature : ClashPluginType.DocumentManagement;
            HostApplication = ClashFeaturePlugin?.HostApplication ?? ClashDocMgtPlugin.HostApplication;
            Description = ClashFeaturePlugin?.Description ?? ClashDocMgtPlugin.Description;
            HostApplicationName = ClashFeaturePlugin?.HostApplicationName ?? ClashDocMgtPlugin.HostApplicationName;
        }
    }
}
