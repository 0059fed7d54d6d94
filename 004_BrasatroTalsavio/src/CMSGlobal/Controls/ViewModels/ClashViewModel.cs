using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Brasatro.Talsavio.CMSGlobal.Configuration;
using Brasatro.Talsavio.CMSGlobal.Events;

namespace Brasatro.Talsavio.CMSGlobal.Controls.ViewModels
{
    public static class ObservableExtensions
    {
        /// <summary>
        /// Runs the action on each item in order. Any exception, including one from changing the
        /// collection during the loop, ends the loop quietly, so later items are skipped and the
        /// caller is not told.
        /// </summary>
        public static void ForEach<T>(this ObservableCollection<T> collection,Action<T> action)
        {
            try
            {
                foreach (var item in collection)
                {
                    action(item);
                }
            }
            catch (Exception) { }
        }
    }
    /// <summary>
    /// An UI-friendly wrapper for ClashTestCollection object. 
    /// Properties are exposed to facilitate data binding
    /// </summary>
    public class ClashViewModel : INotifyPropertyChanged
    {
        #region Constructor
        /// <summary>
        /// The parent is needed by every member that reads it: ClashTestCount,
        /// DisciplineClashTests, ClearData and a null selection. The public constructor leaves both
        /// the parent and Children null.
        /// </summary>
        protected ClashViewModel(bool lazyLoadChildren, ClashTestViewModel parent)
        {
            _parent = parent;

            _children = new ObservableCollection<ClashResultsViewModel>();   
        }

        /// <summary>
        /// Leaves the parent and children unset, so Parent and Children return null here.
        /// </summary>
        public ClashViewModel()
        {
        }
        #endregion // Constructor


        public event ClashResultsViewModelEventhandler OnSelectedClashTestToChange;
        public event ClashResultsViewModelEventhandler OnSelectedClashTestChanged;

        ClashResultsViewModel _selectedClashTest;

        /// <summary>
        /// gets total clash tests avilable
        /// </summary>
        public int ClashTestCount
        {
            get
            {
                return _parent.Count;
            }
        }
                /// <summary>
        /// Returns True if the selected clash test
        /// is loaded else returns false.
        /// </summary>
        /// <returns></returns>
        public bool IsLoaded
        {
            get
            {
                // A selected test with an empty results list counts as not loaded, the same as
                // having no results list at all.
                if (SelectedClashTest == null ||
                    SelectedClashTest.ClashResultsList==null)
                {
                    return false;
                }
                else if (SelectedClashTest.ClashResultsList.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        private bool isSaving;
        /// <summary>
        /// Returns a boolean depending if the test is saving or not
        /// </summary>
        public bool IsSaving
        {
            get { return isSaving; }
            // No change notification is raised here, so bound views do not refresh when this value
            // changes.
            set { isSaving = value; }
        }

        /// <summary>
        /// Returns the ClashResults selected for editing
        /// </summary>
        public ClashResultsViewModel SelectedClashTest
        {
            get
            {
                return _selectedClashTest;
            }
            set
            {
                if (value == null)
                {
                    // Setting null stores a fresh empty results view model for the same parent, so
                    // the getter returns an object after a null assignment. Listeners are told and
                    // the view refreshes, but nothing is loaded.
                    _selectedClashTest = new ClashResultsViewModel(_parent); 

                    // tell interested listeners the the new test is being 
                    // loadded/changed
                    if (OnSelectedClashTestToChange != null)
                        OnSelectedClashTestToChange(_selectedClashTest, new ClashResultsViewModelEventArgs());

                    OnPropertyChanged("SelectedClashTest");
                    return;
                }
                // Selecting the same instance again raises no events and does not reload.
                if (_selectedClashTest == value)
                {
                    _selectedClashTest = value;
                    return;
                }
                // tell interested listeners the the new test is being 
                // loadded/changed
                _selectedClashTest = value;
                // Listeners hear about the new test before any loading starts, so they can react
                // before its results are filled in.
                if (OnSelectedClashTestToChange != null)
                    OnSelectedClashTestToChange(value, new ClashResultsViewModelEventArgs());
                
                // A load is already running for this test, so no notification is raised here. The
                // loaded-event handler sends it once the results arrive.
                if (_selectedClashTest.IsLoading)
                    return;
                try
                {
                    // Reloads when the test has no results yet or has been edited. A loaded,
                    // unchanged test only needs the view refreshed. Exceptions from loading or
                    // notifying are swallowed, and the new selection stays in place.
                    if (_selectedClashTest.IsLoaded == false ||
                        _selectedClashTest.HasChanged == true)
                    {
                        LoadChildren();
                    }
                    else
                    {
                        OnPropertyChanged("SelectedClashTest");
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// handles Childrens loading event
        /// </summary>
        /// <param name="Child"></param>
        /// <param name="e"></param>
        void _clashTests_OnClashTestLoadedEvent(ClashResultsViewModel Child, ClashResultsViewModelEventArgs e)
        {

            // Once the children finish loading, the selection is raised again so bindings read the
            // filled-in results.
            OnPropertyChanged("SelectedClashTest");
        }
        /// <summary>
        /// Returns a read-only collection of the Discipline clash tests assigned
        /// imediatelly beneath the Scope Clash test.
        /// </summary>
        public ReadOnlyCollection<ClashResultsViewModel> DisciplineClashTests
        {
            get
            {
                
                return _parent.DisciplineClashTests;
            }
        }
        /// <summary>
        /// Gets and sets the current loaded talsavio model
        /// </summary>
        public string ActiveModelFile{get;set;}
        /// <summary>
        /// A reference to the CMS configuration settings in use.
        /// </summary>
        ConfigurationSettings _Configuration;
        /// <summary>
        /// Gets and sets the configuration settings used to configure
        /// the CMS Clash Test in use.
        /// </summary>
        public ConfigurationSettings Configuration
        {
            get { return _Configuration; }
            set { _Configuration = value; }
        }
        /// <summary>
        /// Clears clash results
        /// </summary>
        public void ClearData()
        {
            _parent.ClearData();
        }
        string _progressBarLabel;
        /// <summary>
        /// A label for the progress bar
        /// </summary>
        public string ProgressBarLabel
        {
            get { return _progressBarLabel; }
            // No change notification is raised, so ProgressBarVisibility is not re-evaluated just
            // because the label changes.
            set { _progressBarLabel = value; }
        }
        /// <summary>
        /// Gets the clash test progress bar visibility property
        /// </summary>
        public Visibility ProgressBarVisibility
        {
            get
            {
                // All three must hold. A loading test with an empty or null label still keeps the
                // bar hidden.
                if (!String.IsNullOrEmpty(ProgressBarLabel) &&
                    SelectedClashTest != null &&
                    SelectedClashTest.IsLoading)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Gets the clash results controls visibility
        /// </summary>
        public Visibility ClashTestCountVisibility
        {
            get
            {
                // Always the opposite of the progress bar, so the count and the bar are never
                // shown together.
                if (ProgressBarVisibility==Visibility.Collapsed)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Provides convenient access for binding to the
        /// corresponding View property
        /// </summary>
        public Visibility EditControlsVisibility
        {
            get
            {
                // Edit and read-only controls are driven by IsSelected alone and are always
                // opposite to each other.
                if (IsSelected)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Provides convenient access for binding to the
        /// corresponding View property
        /// </summary>
        public Visibility ReadOnlyControlsVisibility
        {
            get
            {
                if (!IsSelected)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }
        bool _isLoading;
        /// <summary>
        /// Returns True to indicate that clashes are 
        /// being loadded.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                // Notifies only on a real change, so setting the same value again does not refresh
                // bindings.
                if (value != _isLoading)
                {

                    _isLoading = value;
                    OnPropertyChanged("IsLoading");
                }
            }
        }

        /// <summary>
        /// Returns the collection of children, or an empty collection if 
        /// the member has no children.
        /// </summary>
        public ObservableCollection<ClashResultsViewModel> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Gets/sets whether the item is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Notifies only on a real change. The visibility properties that depend on
                // IsSelected do not get notifications of their own.
                if (value != _isSelected)
                {

                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        #region Protected Methods

        /// <summary>
        /// The base version loads nothing. Subclasses supply the loading that the SelectedClashTest
        /// setter triggers.
        /// </summary>
        protected virtual void LoadChildren()
        {
        }
        /// <summary>
        /// Gets the parent item.  This may be null.
        /// </summary>
        public ClashTestViewModel Parent
        {
            get { return _parent; }
        }

        #region Fields
        readonly ClashTestViewModel _parent;
        readonly ObservableCollection<ClashResultsViewModel> _children;
        
        bool _isSelected;

        #endregion // Data

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion // INotifyPropertyChanged Members
        #endregion // Protected Methods
    }
}
