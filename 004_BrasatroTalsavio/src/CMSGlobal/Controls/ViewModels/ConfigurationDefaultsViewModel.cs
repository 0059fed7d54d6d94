/*
 * Lists the configuration files (`*.fm.xml`) in a folder kept in `Settings`, tracks which one is
 * selected, and exposes that selection as a `ConfigurationDefaultViewModel` for data binding. The
 * folder path and the selected name both live in `Settings`, so this view model holds only caches:
 * the list of display names, the last scanned paths, the built selection and a file-name template.
 * The template is combined with the selected name to give the full file path, and that path
 * decides when the selection is rebuilt. Whenever the folder, selection or mode changes, the code
 * raises `PropertyChanged`; an empty property name tells listeners that every property changed.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Forms;
using Brasatro.Talsavio.CMSGlobal.FileUtilities;
using Brasatro.Talsavio.CMSGlobal.Library.Defaults;

namespace Brasatro.Talsavio.CMSGlobal.Controls.ViewModels
{
    public class ConfigurationDefaultsViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Display names built from the folder scan; null means the list has not been built yet,
        /// and `ConfigurationDefaults` builds it on its next read.
        /// </summary>
        private ObservableCollection<string> m_configurationFiles;

        /// <summary>
        /// Full paths from the last folder scan; setting this to null lets `SetConfigurationFolder`
        /// scan again.
        /// </summary>
        private string[] configurationFilePaths;

        /// <summary>
        /// Cached selection, paired with `m_selectedConfigurationFileName`, the path it was built
        /// for; the getter compares that path with the current one to decide whether to rebuild.
        /// </summary>
        private ConfigurationDefaultViewModel m_selectedConfiguration;

        private string m_selectedConfigurationFileName;

        private bool _IsAddingClashSettings;

        /// <summary>
        /// Format template for a configuration path, with `{0}` replaced by the configuration name;
        /// with location "Cfg" and name "Pipe" it gives "Cfg\Pipe.fm.xml".
        /// </summary>
        private string m_configurationName = @"\{0}.fm.xml";

        /// <summary>
        /// Asks for a folder when none is stored, then builds the path template from whatever
        /// location results; any exception is shown in a message box instead of escaping the
        /// constructor.
        /// </summary>
        public ConfigurationDefaultsViewModel()
        {
            try
            {
                if (string.IsNullOrEmpty(Settings.ConfigurationLocation))
                {
                    SelectConfigurationFolder();
                }
                // This is captured here and updated when ConfigurationFolder is assigned.
                // If the user cancelled the prompt and the location is still null, concatenation
                // yields "\{0}.fm.xml".
                m_configurationName = Settings.ConfigurationLocation + @"\{0}.fm.xml";
                OnPropertyChanged("SelectedConfiguration");
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Add mode: turning it on first clears the selected name, which also writes the empty name
        /// to `Settings`, and only then sets the flag. The name setter therefore still sees the old
        /// mode when it picks its notifications.
        /// </summary>
        public bool IsAddingClashSettings
        {
            get
            {
                return this._IsAddingClashSettings;
            }
            set
            {
                if (value)
                {
                    this.SelectedConfigurationName = string.Empty;
                }
                this._IsAddingClashSettings = value;
                this.OnPropertyChanged("ShowSelectConfiguration");
                this.OnPropertyChanged("IsAddClashSettingsEnabled");
            }
        }

        /// <summary>
        /// The add view is shown while the list is unbuilt, while in add mode, or when the folder
        /// holds no `*.fm.xml` files.
        /// </summary>
        public bool ShowAddNewConfiguration
        {
            get
            {
                return this.m_configurationFiles == null || this._IsAddingClashSettings || this.m_configurationFiles.Count == 0;
            }
        }

        public bool ShowSelectConfiguration
        {
            get
            {
                return !this.ShowAddNewConfiguration;
            }
        }

        public bool IsAddClashSettingsEnabled
        {
            get
            {
                return !string.IsNullOrEmpty(this.SelectedConfigurationName);
            }
        }

        /// <summary>
        /// Builds the list lazily: only the first read scans the folder, and later reads return the
        /// cached list until `ConfigurationFolder` clears it or `Add` rebuilds it.
        /// `Directory.GetFiles` throws on a null or missing folder, and that exception leaves this
        /// getter. Every read raises the three notifications below.
        /// </summary>
        public ObservableCollection<string> ConfigurationDefaults
        {
            get
            {
                if (this.m_configurationFiles == null)
                {
                    this.m_configurationFiles = new ObservableCollection<string>();
                    this.configurationFilePaths = Directory.GetFiles(Settings.ConfigurationLocation, "*.fm.xml");
                    string[] array = this.configurationFilePaths;
                    for (int i = 0; i < array.Length; i++)
                    {
                        string path = array[i];
                        // GetFileNameWithoutExtension removes only the last extension, so it is
                        // applied twice and "Pipe.fm.xml" is listed as "Pipe".
                        this.m_configurationFiles.Add(System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetFileNameWithoutExtension(path)));
                    }
                }
                this.OnPropertyChanged("Configurations");
                this.OnPropertyChanged("ShowSelectConfiguration");
                this.OnPropertyChanged("IsAddClashSettingsEnabled");
                return this.m_configurationFiles;
            }
        }

        /// <summary>
        /// With no selected name the path is empty, so a view model is built from an empty string.
        /// If the name stays the same, the same instance is returned on every read.
        /// </summary>
        public ConfigurationDefaultViewModel SelectedConfiguration
        {
            get
            {
                // A new instance is built only when none is held or the file name has changed.
                string fileName = this.SelectedConfigurationFileName;
                if (this.m_selectedConfiguration == null || this.m_selectedConfigurationFileName != fileName)
                {
                    this.m_selectedConfiguration = new ConfigurationDefaultViewModel(fileName);
                    this.m_selectedConfigurationFileName = fileName;
                }
                return this.m_selectedConfiguration;
            }
            set
            {
                // Records the path that is current now, so the getter keeps returning this
                // assigned instance until the selected name changes.
                this.m_selectedConfiguration = value;
                this.m_selectedConfigurationFileName = this.SelectedConfigurationFileName;
                this.OnPropertyChanged("SelectedConfiguration");
                this.OnPropertyChanged("Configurations");
            }
        }

        public string SelectedConfigurationName
        {
            get
            {
                string result;
                try
                {
                    // A name whose part before the extension is empty, such as ".xml", counts as
                    // no selection, and any exception from the path check also yields empty.
                    if (!string.IsNullOrEmpty(Settings.SelectedConfigurationName) && !string.IsNullOrEmpty(System.IO.Path.GetFileNameWithoutExtension(Settings.SelectedConfigurationName)))
                    {
                        result = Settings.SelectedConfigurationName;
                    }
                    else
                    {
                        result = string.Empty;
                    }
                }
                catch
                {
                    result = string.Empty;
                }
                return result;
            }
            set
            {
                // The name is stored before any notification, so listeners read the new value. In
                // select mode every property is refreshed; in add mode only
                // `CanUpdateClashSettings` is announced.
                Settings.SelectedConfigurationName = value;
                if (ShowSelectConfiguration)
                {
                    OnPropertyChanged(string.Empty);
                    OnPropertyChanged("IsAddClashSettingsEnabled");
                    OnPropertyChanged("SelectedConfiguration");
                    OnPropertyChanged("Configurations");
                }
                else
                {
                    OnPropertyChanged("CanUpdateClashSettings");
                }
            }
        }

        /// <summary>
        /// Empty when there is no selection; otherwise the template filled with the name, for
        /// example "Pipe" becomes "&lt;location&gt;\Pipe.fm.xml".
        /// </summary>
        public string SelectedConfigurationFileName
        {
            get
            {
                string result;
                if (string.IsNullOrEmpty(SelectedConfigurationName))
                {
                    result = string.Empty;
                }
                else
                {
                    result = string.Format(this.m_configurationName, SelectedConfigurationName);
                }
                return result;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Each of these three handlers saves the current selection whatever changed. Reading
        /// `SelectedConfiguration` may build a fresh instance first if the selected name changed.
        /// </summary>
        private void OnConfigurationCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SelectedConfiguration.Save();
        }

        private void OnFieldListPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SelectedConfiguration.Save();
        }

        private void OnDisciplineCodesPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SelectedConfiguration.Save();
        }

        /// <summary>
        /// The getter prompts for a folder when none is stored. The setter acts only on a real
        /// change: it rebuilds the path template and drops both caches, so the next
        /// `ConfigurationDefaults` read rescans the new folder.
        /// </summary>
        public string ConfigurationFolder
        {
            get
            {
                if (string.IsNullOrEmpty(Settings.ConfigurationLocation))
                {
                    this.SelectConfigurationFolder();
                }
                return Settings.ConfigurationLocation;
            }
            set
            {
                if (Settings.ConfigurationLocation != value)
                {
                    Settings.ConfigurationLocation = value;
                    this.m_configurationName = value + @"\{0}.fm.xml";
                    this.m_configurationFiles = null;
                    this.configurationFilePaths = null;
                    this.OnPropertyChanged("ConfigurationFolder");
                    this.OnPropertyChanged("ConfigurationDefaults");
                }
            }
        }

        /// <summary>
        /// Scans only when no paths are cached, and this scan uses no pattern, so it takes every
        /// file in the folder. It then notifies all properties; exceptions are swallowed.
        /// </summary>
        public void SetConfigurationFolder()
        {
            try
            {
                if (this.configurationFilePaths == null)
                {
                    if (!string.IsNullOrEmpty(Settings.ConfigurationLocation))
                    {
                        this.configurationFilePaths = Directory.GetFiles(Settings.ConfigurationLocation);
                    }
                    this.OnPropertyChanged(string.Empty);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// If the dialog is cancelled, `Settings` keeps its previous location, possibly empty, and
        /// that value is returned.
        /// </summary>
        public string SelectConfigurationFolder()
        {
            Brasatro.Talsavio.CMSGlobal.FileUtilities.FolderBrowserDialog folderBrowserDialog = new Brasatro.Talsavio.CMSGlobal.FileUtilities.FolderBrowserDialog();
            folderBrowserDialog.Description = "Configurations Folder";
            folderBrowserDialog.ShowBothFilesAndFolders = true;
            folderBrowserDialog.ShowEditBox = true;
            folderBrowserDialog.ShowFullPathInEditBox = true;
            folderBrowserDialog.ShowNewFolderButton = true;
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Settings.ConfigurationLocation = folderBrowserDialog.SelectedPath;
            }
            return Settings.ConfigurationLocation;
        }

        /// <summary>
        /// Builds and assigns a new view model for the current path through the setter, then
        /// rescans the folder so the list reflects the files now on disk, and finally refreshes all
        /// bindings.
        /// </summary>
        public void Add()
        {
            this.SelectedConfiguration = new ConfigurationDefaultViewModel(SelectedConfigurationFileName);
            this.m_configurationFiles = new ObservableCollection<string>();
            this.configurationFilePaths = Directory.GetFiles(Settings.ConfigurationLocation, "*.fm.xml");
            string[] array = this.configurationFilePaths;
            for (int i = 0; i < array.Length; i++)
            {
                string path = array[i];
                this.m_configurationFiles.Add(System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetFileNameWithoutExtension(path)));
            }
            this.Refresh();
        }

        /// <summary>
        /// The final empty-name event makes listeners re-read every property, after the specific
        /// names have been raised.
        /// </summary>
        public void Refresh()
        {
            this.OnPropertyChanged("IsAddClashSettingsEnabled");
            this.OnPropertyChanged("SelectedConfiguration");
            this.OnPropertyChanged("Configurations");
            this.OnPropertyChanged(string.Empty);
        }
    }
}
