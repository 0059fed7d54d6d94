using System;
using System.ComponentModel;
using System.IO;
using Brasatro.Talsavio.CMSGlobal.Configuration;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    /// <summary>
    /// Contains ClashResults and ClashTest, with information on their saved location
    /// </summary>
    public class ClashTestObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private bool save;
        private bool isSaving;
        private string strClashTestName;
        private string clashTestFileName;
        private DateTime dateRun;
        private bool isFileLoaded;
        private ClashResults clashRes = new ClashResults();
        private string projectFolder = string.Empty;
        private FileSystemWatcher file = new FileSystemWatcher();

        /// <summary>
        /// A clash test whose report is the given file. The project folder comes from the configuration (the
        /// report's own folder when it names none), and the report is watched for changes made outside.
        /// </summary>
        public ClashTestObject(string sClashTestName, string sClashTestFileName, DateTime dateRun, ConfigurationSettings configuration)
        {
            strClashTestName = sClashTestName;
            clashTestFileName = sClashTestFileName;
            this.dateRun = dateRun;
            projectFolder = string.IsNullOrEmpty(configuration?.ProjectFolder) ? Path.GetDirectoryName(sClashTestFileName) : configuration.ProjectFolder;
            clashRes.PropertyChanged += OnPropertyChanged;
            file.Path = Path.GetDirectoryName(sClashTestFileName);
            file.Filter = Path.GetFileName(sClashTestFileName);
            file.Changed += File_Changed;
            file.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Gets/Sets whether the file watcher raises events
        /// </summary>
        public bool WatchFileEnabled
        {
            get => file.EnableRaisingEvents;
            set
            {
                file.EnableRaisingEvents = value;
            }
        }

        public bool IsSaving
        {
            get => isSaving;
            set
            {
                isSaving = value;
                // The watcher is off for as long as a save runs and back on once it ends, so the
                // app's own write to the file raises no Changed event.
                file.EnableRaisingEvents = !isSaving;
                // Finishing a save clears the unsaved flag directly and then raises HasChanged, so
                // bound views refresh without going through the HasChanged setter.
                if (!value)
                {
                    save = false;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(nameof(HasChanged)));
                    }
                }
            }
        }

        /// <summary>
        /// Gets/Sets the ClashTest's display name
        /// </summary>
        public string ClashTestName
        {
            get => strClashTestName;
            set
            {
                strClashTestName = value;
            }
        }

        /// <summary>
        /// Gets/Sets the ClashTest file name
        /// </summary>
        public string ClashTestFileName
        {
            get => clashTestFileName;
            set
            {
                clashTestFileName = value;
            }
        }

        /// <summary>
        /// Gets the ClashTest file name with the project folder replaced by the temp folder
        /// </summary>
        public string WorkingFileName => ClashTestFileName.Replace(ProjectFolder, Environment.GetEnvironmentVariable("TEMP"));

        /// <summary>
        /// Gets/Sets the project folder
        /// </summary>
        public string ProjectFolder
        {
            get => projectFolder;
            set
            {
                projectFolder = value;
            }
        }

        /// <summary>
        /// Gets/Sets the date the ClashTest was run
        /// </summary>
        public DateTime DateRun
        {
            get => dateRun;
            set
            {
                dateRun = value;
            }
        }

        /// <summary>
        /// Gets/Sets whether or not the file is loaded in the viewer
        /// </summary>
        public bool IsFileLoaded
        {
            get => isFileLoaded;
            set
            {
                isFileLoaded = value;
            }
        }

        /// <summary>
        /// Gets/Sets whether there are changes not saved to file.
        /// Set method to trigger INotifyPropertyChanged event
        /// </summary>
        public bool HasChanged
        {
            // The unsaved flag is shared with IsSaving and File_Changed, which set it without
            // calling this setter.
            get => save;
            set
            {
                save = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(HasChanged)));
                }
            }
        }

        /// <summary>
        /// Gets/Sets the results of the most recent execution. Recent changes not necessarily saved to file.
        /// </summary>
        public ClashResults ClashResults
        {
            get
            {
                // A null value is replaced on first read, so this getter never returns null.
                if (clashRes == null)
                    clashRes = new ClashResults();
                return clashRes;
            }
            set
            {
                clashRes = value;
                clashRes.PropertyChanged += OnPropertyChanged;
            }
        }

        /// <summary>
        /// Gets the results of the most recent execution, limited to those with new comments.
        /// </summary>
        public ClashResults UpdatedClashResults
        {
            get
            {
                // This reads the field, not the ClashResults property, so it skips the getter's
                // null replacement. A null from ClashesWithNewComments is passed through to the
                // caller.
                return clashRes.ClashesWithNewComments();
            }
        }

        /// <summary>
        /// Aggregates PropertyChanged events from children
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Pauses the file watcher while the results are being written, so the app's own save
            // is not reported as an outside edit. File_Changed is also unhooked until the save
            // ends, then hooked again.
            if (e.PropertyName == nameof(clashRes.IsSaving))
            {
                file.EnableRaisingEvents = !clashRes.IsSaving;
                if (clashRes.IsSaving)
                {
                    file.Changed -= File_Changed;
                }
                else
                {
                    file.Changed += File_Changed;
                }
            }
            // Every child property change is forwarded under its own name, so listeners on this
            // object see the children's changes as well.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(e.PropertyName));
            }
        }

        private void File_Changed(object sender, FileSystemEventArgs e)
        {
            // Any Changed event on the watched file marks the test as having unsaved changes.
            // Other change types such as Created, Deleted or Renamed clear the flag instead.
            save = e.ChangeType == WatcherChangeTypes.Changed;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(HasChanged)));
            }
        }
    }
}
