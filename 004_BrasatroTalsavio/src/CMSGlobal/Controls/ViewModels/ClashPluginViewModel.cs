using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.Win32;
using System.IO;
using Brasatro.Talsavio.CMSGlobal.Interface.Plugins;
using System.Windows.Controls;
using System.Windows.Data;
using Brasatro.Talsavio.CMSGlobal.FileUtilities;

namespace Brasatro.Talsavio.CMSGlobal.Controls.ViewModels
{
    /// <summary>
    /// Class for connecting the UI to the List of Clash plugins.
    /// </summary>
    public class ClashPluginViewModel : INotifyPropertyChanged
    {
        private readonly ObservableCollection<string> _sTopics = new ObservableCollection<string>();

        ClashPluginObjects _InstalledPlugins;
        ClashPluginObject _SelectedClashPlugin;

        internal FolderBrowserDialog folderDialog;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ClashPluginViewModel()
        {
            // No handler can be attached yet inside the constructor, so this raise never reaches a
            // listener.
            OnPropertyChanged("ConfigUI");
        }

        /// <summary>
        /// Loads the installed plugins from the plugin folder.
        /// </summary>
        /// <param name="sPluginFolder"></param>
        public ClashPluginViewModel(string sPluginFolder)
        {
            _InstalledPlugins = new ClashPluginObjects();

            _InstalledPlugins.PluginFolder = sPluginFolder;
            // Loading runs before any binding exists, so the list is ready when the view first
            // reads it.
            _InstalledPlugins.Load(false);

            OnPropertyChanged("ConfigUI");
        }


        /// <summary>
        /// Sets the installed plugins.
        /// </summary>
        /// <param name="_InstalledPlugins"></param>
        public ClashPluginViewModel(ClashPluginObjects _InstalledPlugins)
        {
            // This constructor does not raise ConfigUI and does not load, so the caller supplies
            // an already loaded collection.
            this._InstalledPlugins = _InstalledPlugins;
        }

        /// <summary>
        /// TO Help with the Data Binding.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>Folder containing the clash plugins.</summary>
        public string PluginFolder
        {
            get
            {
                // Throws if the view model was built with the default constructor, because
                // _InstalledPlugins is then null.
                return InstalledPlugins.PluginFolder;
            }
            set
            {
                // Changing the folder only updates the collection; the plugins are not reloaded
                // here.
                InstalledPlugins.PluginFolder = value;
                OnPropertyChanged("ConfigUI");
            }
        }

        /// <summary>Installed Clash Plugins.</summary>
        public ClashPluginObjects InstalledPlugins
        {
            get
            {
                return _InstalledPlugins;
            }
            set
            {
                _InstalledPlugins = value;
            }
        }

        /// <summary>SelectedClashPlugin.</summary>
        public ClashPluginObject SelectedClashPlugin
        {
            get
            {
                ClashPluginObject res;
                try
                {
                    res = _SelectedClashPlugin;
                }
                catch
                {
                    res = null;
                }

                return res;
            }

            set
            {
                // Set null to clear the selection; the three notifications below still fire so the
                // panel is hidden.
                _SelectedClashPlugin = value;

                //If the plugin control is not loaded - load it.
                if (_SelectedClashPlugin != null && _SelectedClashPlugin.ConfigurationControl == null)
                    _SelectedClashPlugin.LoadPlugin();

                // ShowConfiguration and ConfigUI both derive from the selection, so each must be
                // raised for bound views to refresh.
                OnPropertyChanged("ShowConfiguration");
                OnPropertyChanged("ConfigUI");
                OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Should the configuration be shown.
        /// </summary>
        public Boolean ShowConfiguration
        {
            get
            {
                // True exactly when ConfigUI returns a control, so a plugin whose load left no
                // control shows no panel.
                if (this.ConfigUI != null)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// UI For Configuring Report.
        /// </summary>
        public UserControl ConfigUI
        {
            get
            {
                UserControl res;

                try
                {
                    // With no selection there is no panel; any exception from reading the control
                    // also yields null.
                    if (SelectedClashPlugin == null)
                    {
                        res = null;
                    }
                    else
                    {
                        res = SelectedClashPlugin.ConfigurationControl;
                    }
                }
                catch
                {
                    res = null;
                }

                return res;
            }
        }

        private string _SelectedClashName;
        /// <summary>
        /// Selected Clash.
        /// </summary>
        public string SelectedClashName
        {
            get
            {
                return _SelectedClashName;
            }
            set
            {
                _SelectedClashName = value;
            }
        }

        /// <summary>
        /// Host Application  Name
        /// </summary>
        public string HostApplicationName
        {
            get
            {
                // Throws when nothing is selected; unlike ConfigUI, this getter does not check for
                // null.
                return SelectedClashPlugin.HostApplicationName;
            }
        }

        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get
            {
                return SelectedClashPlugin.Description;
            }
        }

        /// <summary>
        /// Is the plugin enabled.
        /// </summary>
        public Boolean IsEnabled
        {
            get
            {
                // Reads through to the selected plugin, so it needs a selection and throws without
                // one.
                return SelectedClashPlugin.IsEnabled;
            }
            set
            {
                SelectedClashPlugin.IsEnabled = value;
                // Raised here as well as on selection change, so a bound check box follows both.
                OnPropertyChanged("IsEnabled");
            }
        }


        //-------------------------------------------------------------------
        //The Event Handling Code
        //-------------------------------------------------------------------
        #region Events Handling Code

        /// <summary>Raised when a property on this object has a new value.</summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null check avoids an exception when no view has subscribed yet.
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion // Events Handling Code


        /// <summary>
        /// Method for the configure plugin button.  Lets the user pick the plugins
        /// folder and sets it when the dialog is confirmed.
        /// </summary>
        public void ReadPlugins()
        {
            try
            {
                folderDialog = new FolderBrowserDialog()
                {
                    DontIncludeNetworkFoldersBelowDomainLevel = false,
                    Description = "Find the Clash Plugins File",
                    ShowNewFolderButton = true,
                    ShowEditBox = true,
                    ShowFullPathInEditBox = true,
                    RootFolder = Environment.SpecialFolder.Desktop,
                    SelectedPath = PluginFolder
                };

                // The folder is changed only on OK; cancelling keeps the current PluginFolder.
                if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    PluginFolder = folderDialog.SelectedPath;
                }
            }
            catch (Exception ex)
            {
                // Failures, including a null InstalledPlugins when reading PluginFolder, are shown
                // to the user rather than thrown.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }
    }
}
