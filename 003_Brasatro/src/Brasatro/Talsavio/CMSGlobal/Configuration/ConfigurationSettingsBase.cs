using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Brasatro.Talsavio.CMSGlobal.Configuration
{
    /// <summary>
    /// The clash configuration of a project, kept in an XML configuration file: its folders, the clash test names,
    /// the model-name rules (fields split by the delimiter, the area format, the discipline codes) and the
    /// highlight colours. The colours are kept as text, so that no WPF type is held in a field.
    /// </summary>
    [Serializable]
    public abstract class ConfigurationSettingsBase : INotifyCollectionChanged
    {
        [field: NonSerialized]
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        [XmlIgnore]
        public string FileName { get; set; }
        public string ProjectFolder { get; set; }
        public string ClashReportFolder { get; set; }
        public string ClashTestPrefix { get; set; }
        public string ClashTestSuffix { get; set; }
        public string ClashTestNames { get; set; }
        public string Delimeter { get; set; } = "-";
        public string AreaFormat { get; set; } = "A[0-9]";
        public string ModelNameFormat { get; set; }
        public DisciplineObjectCollection DisciplineCodes { get; set; }
        public FieldObjectCollection FieldList { get; set; }

        [XmlElement("ColorObject01")]
        public string ColorObject01Value { get; set; } = "#FFFF0000";

        [XmlElement("ColorObject02")]
        public string ColorObject02Value { get; set; } = "#FF008000";

        [XmlIgnore]
        public System.Windows.Media.Color ColorObject01
        {
            get { return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(ColorObject01Value); }
            set { ColorObject01Value = value.ToString(); }
        }

        [XmlIgnore]
        public System.Windows.Media.Color ColorObject02
        {
            get { return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(ColorObject02Value); }
            set { ColorObject02Value = value.ToString(); }
        }

        /// <summary>
        /// Reads the configuration file, unless it is the one already read and no reload is forced. A file that
        /// does not exist yet leaves the settings as they are, to be saved there.
        /// </summary>
        public void Load(string sFileName, bool bForceReload)
        {
            if (!bForceReload && sFileName == FileName)
            {
                return;
            }
            if (File.Exists(sFileName))
            {
                object loaded;
                using (var reader = new StreamReader(sFileName))
                {
                    loaded = new XmlSerializer(GetType()).Deserialize(reader);
                }
                foreach (PropertyInfo property in GetType().GetProperties().Where(p => p.CanWrite && !p.IsDefined(typeof(XmlIgnoreAttribute), true)))
                {
                    property.SetValue(this, property.GetValue(loaded));
                }
            }
            FileName = sFileName;
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Writes the configuration file; with bSaveAs the user picks the file first.
        /// </summary>
        public void Save(bool bSaveAs)
        {
            if (bSaveAs)
            {
                OpenSaveConfiguration(false);
            }
            else if (!string.IsNullOrEmpty(FileName))
            {
                using (var writer = new StreamWriter(FileName))
                {
                    new XmlSerializer(GetType()).Serialize(writer, this);
                }
            }
        }

        /// <summary>
        /// Lets the user pick a configuration file to open, or to save this configuration as. Returns the
        /// configuration's file.
        /// </summary>
        public string OpenSaveConfiguration(bool bOpenFile)
        {
            FileDialog dialog = bOpenFile ? (FileDialog)new OpenFileDialog() : new SaveFileDialog();
            dialog.Filter = "Clash Configuration Files (*.config)|*.config|All Files (*.*)|*.*";
            dialog.FileName = FileName;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                if (bOpenFile)
                {
                    Load(dialog.FileName, true);
                }
                else
                {
                    FileName = dialog.FileName;
                    Save(false);
                }
            }
            return FileName;
        }

        /// <summary>
        /// The fields of a model name: its parts between delimiters, named by the field list in order.
        /// </summary>
        public Dictionary<string, string> GetFields(string sModelName)
        {
            string[] parts = NameParts(sModelName);
            var fields = new Dictionary<string, string>();
            for (int i = 0; FieldList != null && i < FieldList.Count && i < parts.Length; i++)
            {
                fields[FieldList[i].Name] = parts[i];
            }
            return fields;
        }

        /// <summary>
        /// The area of a model: the part of its name that matches the area format; null when none does.
        /// </summary>
        public string GetArea(string sModelName)
        {
            return NameParts(sModelName).FirstOrDefault(p => Regex.IsMatch(p, "^(?:" + AreaFormat + ")$"));
        }

        /// <summary>
        /// The discipline of a model, found by a part of its name that is a discipline code: its name, code or file
        /// name. Null when no part is a discipline code.
        /// </summary>
        public string Discipline(string sModelName, DisciplineReturnType returnType)
        {
            string[] parts = NameParts(sModelName);
            DisciplineObject discipline = DisciplineCodes?.FirstOrDefault(d => parts.Contains(d.Code));
            if (discipline == null)
            {
                return null;
            }
            return returnType == DisciplineReturnType.Name ? discipline.Name : returnType == DisciplineReturnType.Code ? discipline.Code : discipline.FileName;
        }

        private string[] NameParts(string sModelName)
        {
            return (Path.GetFileNameWithoutExtension(sModelName) ?? string.Empty).Split(new[] { Delimeter }, StringSplitOptions.None);
        }
    }
}
