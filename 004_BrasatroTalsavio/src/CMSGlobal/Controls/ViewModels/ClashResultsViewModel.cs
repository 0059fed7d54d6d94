/*
 * Presents one clash test's results for a single drawing to WPF bindings. It wraps a
 * ClashTestObject and caches, in clashesInModel, the results that
 * ClashResultsList.ClashesByDrawing returns for ActiveModelFile. The status counts query the full
 * results list and read as zero while that cache is missing or busy. Setting FilterStatus rebuilds
 * the cache and notifies the parent view model. Refresh re-raises the binding notifications.
 * CancelOpen, IsBusy and HasChanged act on SelectedClashTest when one is set, and on this object
 * otherwise.
 */
using System.ComponentModel;
using System.IO;
using System.Windows;

using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.CMSGlobal.Configuration;
using Brasatro.Talsavio.CMSGlobal.ClashReports;

namespace Brasatro.Talsavio.CMSGlobal.Controls.ViewModels {
  public class ClashResultsViewModel : ClashViewModel {
    public readonly ClashTestObject ClashTestObject;

    /**********************/
    //Private variables
    /**********************/
    private ClashResults clashesInModel;
    private int indexLastSelected = -1;

    /**********************/
    //Constructors
    /**********************/
    public ClashResultsViewModel(ClashTestViewModel _Parent) : base(true, _Parent) {
      OnPropertyChanged("ClashesList");
      OnPropertyChanged("NrOfActiveClashes");
    }

    public ClashResultsViewModel(ClashTestObject clashTestObject, string sActiveModelFile, ConfigurationSettings cfgSettings, ClashTestViewModel _Parent) : base(true, _Parent) {
      // A rooted path is reduced to its file name, so "C:\models\A.dwg" becomes "A.dwg". A
      // relative path such as "sub\A.dwg" is kept whole, and the drawing lookups then receive the
      // relative path.
      if (Path.IsPathRooted(sActiveModelFile)) { sActiveModelFile = Path.GetFileName(sActiveModelFile); }

      ActiveModelFile = sActiveModelFile;
      Configuration = cfgSettings;

      ClashTestObject = clashTestObject;

      // The subscription makes ClashTestObject hold a reference to this view model for as long as
      // the handler stays attached.
      ClashTestObject.PropertyChanged += DrawingViewModel_PropertyChanged;

      // These notifications are raised only after the fields above are set, so bound controls read
      // the new data.
      OnPropertyChanged("ClashesList");
      OnPropertyChanged("NrOfActiveClashes");
    }

    /**********************/
    //Methods
    /**********************/
    /// <summary>
    /// This method is used to force loading to stop. On a test node it is the node's own results.
    /// </summary>
    public void CancelOpen() {
      (SelectedClashTest ?? this).ClashResultsList.CancelOpen();
    }
    public bool IsBusy {
      get {
        return (SelectedClashTest ?? this).ClashResultsList.IsBusy;
      }
    }

    private void Black_Refresh(object sender, ClashPropertiesEventArgs e) {
    }

    private void Black_Refresh(ClashResultsViewModel sender, ClashResultsViewModelEventArgs e) {
    }
    private void White_Refresh(object sender, ClashPropertiesEventArgs e) {
    }
    private void White_Ignore(object sender, ClashPropertiesEventArgs e) {
    }

    private void White_Remove(object sender, ClashPropertiesEventArgs e) {
    }
    public bool IsIsolateClashEnabled {
      get { 
        return ClashesInModel.IsIsolateClashEnabled;
      }
    }

    public FilterStatus FilterStatus {
      get {
        // FilterStatus reads None until the cache exists, whatever filter the results list holds.
        if (clashesInModel == null) { return FilterStatus.None; }
        return ClashResultsList.FilterStatus;
      }
      set {
        ClashResultsList.FilterStatus = value;
        // The cache is rebuilt right after the new filter is stored in the results list.
        clashesInModel = ClashResultsList.ClashesByDrawing(ActiveModelFile);
        // The notifications go to Parent, not to this object, so views bound to the parent pick up
        // the changed list and selection.
        Parent.OnPropertyChanged("ClashesList");
        Parent.OnPropertyChanged("SelectedClash");
      }
    }

    public int ClashCount {
      get {
        int count = 0;
        try {
          // clashesInModel only gates this count; the number comes from ClashResultsList. Any
          // exception, including a null list, yields 0.
          if (clashesInModel == null || clashesInModel.IsBusy) { count = 0; } else { count = ClashResultsList.ClashesByDrawingStatusCount(ActiveModelFile, FilterStatus.None); }
        } catch { count = 0; }
        return count;
      }
    }
      public int NewCount {
        get {
          int count = 0;
          try {
            if (clashesInModel == null || clashesInModel.IsBusy) { count = 0; } else { count = ClashResultsList.ClashesByDrawingStatusCount(ActiveModelFile, FilterStatus.New); }
          } catch { count = 0; }
          return count;
        }
      }
      public int ActiveCount {
        get {
          int count = 0;
          try {
            if (clashesInModel == null || clashesInModel.IsBusy) { count = 0; } else { count = ClashResultsList.ClashesByDrawingStatusCount(ActiveModelFile, FilterStatus.Active); }
          } catch { count = 0; }
          return count;
        }
      }

      public int ReviewedCount {
        get {
          int count = 0;
          try {
            if (clashesInModel == null || clashesInModel.IsBusy) { count = 0; } else { count = ClashResultsList.ClashesByDrawingStatusCount(ActiveModelFile, FilterStatus.Reviewed); }
          } catch { count = 0; }
          return count;
        }
      }

      public int ApprovedCount {
        get {
          int count = 0;
          try {
            if (clashesInModel == null || clashesInModel.IsBusy) { count = 0; } else { count = ClashResultsList.ClashesByDrawingStatusCount(ActiveModelFile, FilterStatus.Approved); }
          } catch { count = 0; }
          return count;
        }
      }

      public int ResolvedCount {
        get {
          int count = 0;
          try {
            if (clashesInModel == null || clashesInModel.IsBusy) { count = 0; } else { count = ClashResultsList.ClashesByDrawingStatusCount(ActiveModelFile, FilterStatus.Resolved); }
          } catch { count = 0; }
          return count;
        }
      }

      /// <summary>
      /// The cache is filled on first read; if the lookup throws, an empty ClashResults is kept
      /// instead. Every read, including cached ones, raises change notifications for all six
      /// counts. Reading this property first therefore lets the counts move from 0 to real values.
      /// </summary>
      public ClashResults ClashesInModel {
      get {
          if ( clashesInModel == null) {
            try {
              clashesInModel = ClashResultsList.ClashesByDrawing(ActiveModelFile);
            } catch { 
              clashesInModel = new ClashResults(); 
            }
          }

          OnPropertyChanged("ClashCount");
          OnPropertyChanged("NewCount");
          OnPropertyChanged("ActiveCount");
          OnPropertyChanged("ReviewedCount");
          OnPropertyChanged("ApprovedCount");
          OnPropertyChanged("ResolvedCount");
          return clashesInModel;
        }
      }

    /// <summary>
    /// Returns null when reading ClashTestObject.ClashResults throws, for example when
    /// ClashTestObject is null.
    /// </summary>
    public ClashResults ClashResultsList {
        get {
          ClashResults retValue = default(ClashResults);
          try {
            retValue = ClashTestObject.ClashResults;
          } catch {
            retValue = null;
          }
          return retValue;
        }
      // Assigning a new list raises only ClashResultsList. clashesInModel keeps its old contents
      // until the FilterStatus setter runs again.
      set {
        ClashTestObject.ClashResults = value;
        OnPropertyChanged("ClashResultsList");
      }
    }
    public string WorkingFileName {
      get {
        return ClashTestObject.WorkingFileName;
      }
    }
    public string ClashTestFile {
      get {
        return ClashTestObject.ClashTestFileName;
      }
    }
    public string ClashTestName {
      get {
        return ClashTestObject.ClashTestName;
      }
    }
    public bool HasChanged {
      get {
        // Asks the results list whether its file content differs. The selected test's list is used
        // when a test is selected.
        return (SelectedClashTest ?? this).ClashResultsList.FileContentHasChanged();
      }
    }
    public bool WatchFileEnabled {
      get {
        return ClashTestObject.WatchFileEnabled;
      }
      set {
        ClashTestObject.WatchFileEnabled = value;
      }
    }
    
    /// <summary>
    /// Refresh the data binding properties
    /// </summary>
    public void Refresh () {
            // Any exception thrown by a change handler is swallowed, so a failing binding does not
            // stop Refresh.
            try {
            OnPropertyChanged("NrOfActiveClashes");
                OnPropertyChanged("ClashesList");
            OnPropertyChanged("ClashCount");
            OnPropertyChanged("NewCount");
            OnPropertyChanged("ActiveCount");
            OnPropertyChanged("ReviewedCount");
            OnPropertyChanged("ApprovedCount");
            OnPropertyChanged("ResolvedCount");
            } catch {      
            }
    }

    private void DrawingViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
    }
  }
}
