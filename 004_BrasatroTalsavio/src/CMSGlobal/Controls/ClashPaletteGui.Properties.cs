/*
 * Properties of the WPF clash palette: they expose clash tests, results, list and combo-box
 * selection, configuration, theme and licence state to the host. Setting ClashTests builds a
 * ClashTestViewModel from the collection and the current ActiveModelName and makes it the
 * DataContext. CurrentResults reads back through that view model's selected clash test. Setting
 * ActiveModelName raises change notifications for CurrentResults and ClashTests so that bindings
 * re-read them. Several members read the named XAML controls directly, so they need the control's
 * components to be initialised first.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Brasatro.Talsavio.CMSGlobal.Controls.ViewModels;
using Brasatro.Talsavio.CMSGlobal.Configuration;

using Brasatro.Talsavio.CMSGlobal.Interface.Autocad;

using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.CMSGlobal.Events;
using System.Windows.Threading;
using Brasatro.Talsavio.CMSGlobal.Common.Static;
using Brasatro.Talsavio.Licensing;
using Brasatro.Talsavio.Licensing.CMSClashlicensing;
using Brasatro.Talsavio.Licensing.Licensevalidation;
using Microsoft.Win32;

namespace Brasatro.Talsavio.CMSGlobal.Controls
{
    /// <summary>
    /// Interaction logic for ClashPaletteGui.xaml
    /// </summary>
    public partial class ClashPaletteGui : UserControl, INotifyPropertyChanged, IPaletteSet
    {
        public ClashTestCollection ClashTests
        {
            get
            {
                // Before any collection has been assigned there is no view model, so callers get
                // null instead of an exception.
                if (DataContextViewModel == null)
                    return null;
                return DataContextViewModel.ClashTestCollection;
            }
            set
            {
                try
                {
                    // Unsubscribing first keeps at most one ClashPaletteGui_DataContextChanged
                    // subscription. When the condition below is false, the handler stays detached.
                    this.DataContextChanged -= new DependencyPropertyChangedEventHandler(ClashPaletteGui_DataContextChanged);
                }
                catch
                {
                }
                // A new view model is built only when there is none yet, the active model has
                // changed or a different collection is assigned, so setting the same collection
                // twice for one model keeps the current view model and its selection.
                if (DataContextViewModel == null || DataContextViewModel.ActiveModel != this.ActiveModelName
                    || DataContextViewModel.ClashTestCollection != value)
                {
                    // The handler is attached before the DataContext assignment, so the change
                    // raised by the next line reaches it.
                    this.DataContextChanged += new DependencyPropertyChangedEventHandler(ClashPaletteGui_DataContextChanged);

                    // The view model takes the ActiveModelName current at this moment, so set the
                    // model name before assigning the collection if the two belong together.
                    this.DataContext = new ClashTestViewModel(value, this.ActiveModelName);
                }
            }
        }

        private void ClashResultsViewModel_OnSelectedClashTestChanged(ClashResultsViewModel sender, ClashResultsViewModelEventArgs e)
        {
        }

        private void ClashResultsViewModel_OnSelectedClashTestToChange(ClashResultsViewModel sender, ClashResultsViewModelEventArgs e)
        {

        }

        private void ClashTestCollection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The collection is passed on as the sender, so listeners receive the collection
            // rather than this control together with the changed property's name.
            RaisePropertyChanged(sender, e.PropertyName);
        }

        private void ClashResultsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on a results view model forces the list's ItemsSource binding to
            // re-read its source. This relies on ItemsSource being bound, because
            // GetBindingExpression returns null when there is no binding.
            this.ClashListView.GetBindingExpression(ListView.ItemsSourceProperty).UpdateTarget();
        }


        private void ListViewViewModel_OnLoadComplete(ClashResultsViewModel sender, ClashResultsViewModelEventArgs e)
        {
        }

        private void ListViewViewModel_OnLoadStarted(ClashResultsViewModel sender, ClashResultsViewModelEventArgs e)
        {
        }

        public ConfigurationSettings Configuration
        {
            get
            {
                // The settings are created lazily from ConfigurationFile on first read. Later
                // reads return the same instance until a setting for a different file is assigned.
                if (this.configurationSettings == null)
                {
                    this.configurationSettings = new ConfigurationSettings(this.ConfigurationFile);
                }
                return configurationSettings;
            }
            set
            {
                // Throws if value is null. A settings object for the same file name is ignored and
                // the existing instance is kept.
                if (this.configurationSettings == null || this.configurationSettings.FileName != value.FileName)
                {
                    this.configurationSettings = value;
                }
            }
        }

        #region Dynamic properties
        public string ActiveModelName
        {
            get { return (string)GetValue(ActiveModelNameProperty); }
            set
            {
                // The dependency property is stored first, so the notifications raised next find
                // the new model name when bound consumers re-read.
                SetValue(ActiveModelNameProperty, value);
                //refresh UI bound value
                this.RaisePropertyChanged(this, "CurrentResults");
                this.RaisePropertyChanged(this, "ClashTests");
            }
        }

        public bool HasCurrentRecord
        {
            get
            {
                // Reads the list view's selection directly, so it reflects the UI even when no
                // view model exists.
                return this.ClashListView.SelectedItem != null;
            }
        }

        public string ClashTestType
        {
            get
            {
                // Any failure reading the combo box text yields an empty string instead of an
                // exception.
                try
                {
                    return this.ClashTestComboBox.Text;
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                // A value equal to the localized CLASH_TEST_TYPE_ITEM text selects the first entry
                // by position. Any other value is matched through SelectedValue.
                if(value==LanguageManager.GetString(LanguageManager.CurrentLanguage, "CLASH_TEST_TYPE_ITEM", false))
                {
                    this.ClashTestComboBox.SelectedIndex = 0;
                    return;
                }
                this.ClashTestComboBox.SelectedValue = value;
                
            }
        }

        #endregion
        
        #region Extensibility Properties

        public ClashResults DisplayedClashes
        {
            get
            {
                // The direct cast throws when ItemsSource holds another type. A null ItemsSource
                // returns null.
                return (ClashResults)this.ClashListView.ItemsSource;
            }
        }
        

        public string ActiveClashReport
        {
            get { return activeReport; }
            set { activeReport = value; }
        }

        public int SelectedClashTestIndex
        {
            get { return (int)GetValue(SelectedClashTestIndexProperty); }
            set
            {
                // The value is stored, then applied to the combo box by index and by item. For -1
                // the selection is cleared and the item lookup is skipped. An index at or beyond
                // Items.Count makes the indexer throw after the dependency property has already
                // been stored.
                SetValue(SelectedClashTestIndexProperty, value);
                this.ClashTestComboBox.SelectedIndex = value;
                if (value >= 0)
                {
                    this.ClashTestComboBox.SelectedItem = (ClashResultsViewModel)this.ClashTestComboBox.Items[value];
                }
            }
        }

        public int SelectedClashResultIndex
        {
            get { return (int)GetValue(SelectedClashIndexProperty); }
            set
            {
                SetValue(SelectedClashIndexProperty, value);
                // The line setting the selected index is the thing that causes a crash when there are no items in the clash list!!
                //causes an Exception when no rows are in the Listview!!
                try
                {
                    SetValue(SelectedClashIndexProperty, value);
                    this.ClashListView.SelectedIndex = value;
                }

                catch
                {
                    try
                    {
                        this.Dispatcher.Invoke((Action)delegate ()
                        {
                        }, new object[0]);
                    }
                    catch { }
                }
            }
        }

        public string Area
        {
            get { return areaName; }
            set {
                this.areaName = value;
                if (this.areaName != value)
                {
                    this.areaName = value;
                }
            }
        }

        public string ClashReportRootLocation
        {
            get { return clashReportRootLocation; }
            set { clashReportRootLocation = value; }
        }

        public ClashResults CurrentResults
        {
            get
            {
                // Returns null when there is no view model or no results list. The catch also
                // turns a missing SelectedClashTest into null instead of an exception.
                try
                {
                    if (this.DataContextViewModel != null)
                    {
                        if (this.DataContextViewModel.SelectedClashTest.ClashResultsList != null)
                        {
                            return this.DataContextViewModel.SelectedClashTest.ClashResultsList;
                        }
                    }

                    return null;
                }
                catch
                {
                    return null;
                }
            }
        }

        public bool FirstRun
        {
            get { return firstRunFlag; }
            set { firstRunFlag = value; }
        }

        public decimal ViewportHeight
        {
            get { return viewportHeight; }
            set
            {
                // The notification is raised on every assignment, even when the value has not
                // changed.
                viewportHeight = value;
                this.RaisePropertyChanged(this, "ViewportHeight");
            }
        }

        public decimal ViewportWidth
        {
            get { return viewportWidth; }
            set
            {
                viewportWidth = value;
                this.RaisePropertyChanged(this, "ViewportWidth");
            }
        }

        public bool UseDarkTheme
        {
            get { return darkThemeEnabled; }
            set
            {
                darkThemeEnabled = value;
                // The whole resource dictionary is swapped for the chosen theme.
                if (value == true)
                {
                    this.Resources = this.darkResources;
                }
                else
                {
                    this.Resources = this.lightResources;
                }
                // Re-resolving the style by key makes it come from the newly assigned dictionary.
                // UpdateLayout then applies the change synchronously.
                this.SetResourceReference(Control.StyleProperty, "CMSGlobalDataGrid");
                this.UpdateLayout();
            }
        }

        public bool ShowConfigurationTab
        {
            get { return isLicenseChecked; }
            set { isLicenseChecked = value; }
        }

        internal InternalLicenseValidation InternalLicenseValidation
        {
            get
            {
                return licenseValidation;
            }
            set
            {
                licenseValidation = value;
            }
        }

        private string FilterBarStatusTooltip
        {
            get
            {
                // The text follows the static InitializeLicense state, not any field of this
                // control.
                if (InitializeLicense.IsLicenseValid)
                {
                    return "License is valid";
                }
                else
                {
                    return "License is invalid";
                }
            }
        }

        public bool IsLicenseValid
        {
            // The getter reads the static licence state.
            get { return InitializeLicense.IsLicenseValid; }
            set
            {
                isSearchActive = value;
                // Raising FilterBarStatusTooltip makes bound tooltips re-read the licence text.
                RaisePropertyChanged(this, "FilterBarStatusTooltip");
            }
        }

        public string LicenseInformation
        {
            get
            {
                return licenseInfo;
            }
            set
            {
                licenseInfo = value;
            }
        }

        public bool IsOpening
        {
            get
            {
                return isOpening;
            }
            set
            {
                isOpening = value;
            }
        }

        public bool IsBusy
        {
            get
            {
                // The DataContext is cast to ClashResultsViewModel, so this throws if the
                // DataContext holds any other type or is null.
                ClashResultsViewModel vm = (ClashResultsViewModel)this.DataContext;
                return vm.IsBusy;
            }
        }

        #endregion

        #region IPaletteSet Members
        public object PaletteSet
        {
            get { return paletteSetObject; }
            set { paletteSetObject = value; }
        }

        public string PaletteName
        {
            // This constant name is also what Close passes to the palette set.
            get { return "Talsavio Clash Management"; }
        }
        #endregion

        #region IExtensiblePalletInterface Members

        public void Close()
        {
            // The palette set is held as object and used through dynamic, so Visible is bound at
            // run time with the palette name. A null palette set skips the call.
            if ((dynamic)this.paletteSetObject != null)
            {
                ((dynamic)this.paletteSetObject).Visible(this.PaletteName);
            }
        }
        #endregion
    }
}
