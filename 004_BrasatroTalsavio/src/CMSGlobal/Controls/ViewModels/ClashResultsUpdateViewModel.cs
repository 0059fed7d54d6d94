/*
 * Builds the top node of a review tree, with one child per updated clash result, and keeps it in
 * step with the review object's loading events. Construction subscribes to the review's loading,
 * progress and loaded events, then runs Refresh to build rows from the results already present.
 * While loading, IsLoading drives the cursor and progress-bar values and PercentComplete follows
 * the reported progress. When loading ends, rows for the updated results are added. Each row's
 * clash result is also watched, and any property change saves the review's results when a save is
 * flagged as required.
 */
using AppSupport;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Brasatro.Talsavio.CMSGlobal.Controls.ViewModels
{
    public class ClashResultsUpdateViewModel : TreeViewItemViewModel
    {
        #region TCs
        /// <summary>
        /// Created holding only dummyChild; the result rows themselves go into the inherited
        /// Children collection.
        /// </summary>
        private readonly ObservableCollection<ClashResultUpdateViewModel> _children;
        /// <summary>
        /// Static, so all instances share one field and each new instance replaces the value the
        /// previous one set.
        /// </summary>
        static ClashResultUpdateViewModel dummyChild;
        #endregion

        #region Fields
        ClashResultReviewObject _ClashResultsReview;
        #endregion

        #region Variables
        /// <summary>
        /// Backing value for IsLoading; the loading event sets it to true and the loaded event sets
        /// it back to false.
        /// </summary>
        bool _isLoading;
        double _PercentComplete;
        #endregion

        #region Constructors
        public ClashResultsUpdateViewModel(ClashResultReviewObject clashResult)
            : base(null, true)
        {
            _ClashResultsReview = clashResult;
            // Passes the review's full result set to the inherited ClashResults property, while
            // the rows themselves are built from UpdatedClashResults.
            this.ClashResults = clashResult.ClashResults;

            // Created and added before the events are wired and Refresh runs. Refresh clears
            // Children, not _children, so the dummy stays in _children.
            dummyChild = new ClashResultUpdateViewModel(new ClashResult(), this);

            _children = new ObservableCollection<ClashResultUpdateViewModel>();
            try
            {
                this._children.Add(dummyChild);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            // The review's report was read when the review was made: its rows are built now, and again
            // as the report is read again.
            _ClashResultsReview.ClashResultsLoadingEvent += _ClashResultsReview_ClashResultsLoadingEvent;
            _ClashResultsReview.UpdatingClashResultsEvent += _ClashResultsReview_UpdatingClashResultsEvent;
            _ClashResultsReview.ClashResultsLoadedEvent += _ClashResultsReview_ClashResultsLoadedEvent;
            Refresh();

            OnPropertyChanged("Cursor");

            OnPropertyChanged("ProgressBarVisibility");
            OnPropertyChanged("PercentageCompleteVisibility");
        }
        #endregion

        #region Public Members
        public System.Windows.Forms.Cursor Cursor
        {
            get
            {
                try
                {
                    // Uses WinForms cursors: the wait cursor while IsLoading is true, the default
                    // otherwise.
                    return this.IsLoading ? System.Windows.Forms.Cursors.WaitCursor : System.Windows.Forms.Cursors.Default;
                }
                catch (Exception ex)
                {
                    ErrorReporter.ReportGetterException(ex, this);
                    throw;
                }
            }
        }



        public System.Windows.Visibility ProgressBarVisibility
        {
            get
            {
                try
                {
                    return this.IsLoading ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                }
                catch (Exception ex)
                {
                    ErrorReporter.ReportGetterException(ex, this);
                    throw;
                }
            }
        }

        public bool IsLoading
        {
            get
            {
                try
                {
                    return _isLoading;
                }
                catch (Exception ex)
                {
                    ErrorReporter.ReportGetterException(ex, this);
                    throw;
                }
            }
            set
            {
                try
                {
                    // Notifies only on a real change. The dependent names are raised because
                    // Cursor and ProgressBarVisibility are computed from IsLoading.
                    if (value != _isLoading)
                    {
                        _isLoading = value;
                        
                        OnPropertyChanged("Cursor");
                        OnPropertyChanged("ProgressBarVisibility");

                        OnPropertyChanged("PercentageCompleteVisibility");

                    }
                }
                catch (Exception ex)
                {
                    ErrorReporter.ReportSetterException(ex, this, value);
                    throw;
                }
            }
        }

        public double PercentComplete
        {
            get
            {
                try
                {
                    return _PercentComplete;
                }
                catch (Exception ex)
                {
                    ErrorReporter.ReportGetterException(ex, this);
                    throw;
                }
            }
            set
            {
                try
                {
                    // Raised on every assignment with no equality check, so each progress event
                    // produces a notification.
                    _PercentComplete = value;
                    OnPropertyChanged("PercentComplete");
                }
                catch (Exception ex)
                {
                    ErrorReporter.ReportSetterException(ex, this, value);
                    throw;
                }
            }
        }

        public string ClashTestName
        {
            get
            {
                try
                {
                    return _ClashResultsReview.ClashTestName;
                }
                catch (Exception ex)
                {
                    ErrorReporter.ReportGetterException(ex, this);
                    throw;
                }
            }
        }
        #endregion

        #region Public Methods
        public void Refresh()
        {
            ClashResults updatedClashResults = null;
            // These locals sit outside the try so the error report gets the collection, iterator
            // and item reached at the point of failure.
            IEnumerator<ClashResult> updatedClashResultsIterator = null;
            ClashResult updatedClashResult = null;
            try
            {
                // Old rows are dropped first, so each call rebuilds the rows from the current
                // UpdatedClashResults.
                this.Children.Clear();
                updatedClashResults = _ClashResultsReview.UpdatedClashResults;
                // A null collection hides the checkboxes and leaves no rows; an empty but non-null
                // one still shows them.
                if (updatedClashResults != null)
                {
                    updatedClashResultsIterator = updatedClashResults.GetEnumerator();
                    try
                    {
                        while (updatedClashResultsIterator.MoveNext())
                        {
                            updatedClashResult = updatedClashResultsIterator.Current;
                            try
                            {
                                // A result whose row cannot be built, or whose handler cannot be
                                // attached, is skipped silently and the loop continues.
                                this.Children.Add(
                                        new ClashResultUpdateViewModel(updatedClashResult, this)
                                );
                                // Once each: the report is saved when the row's clash result changes.
                                updatedClashResult.PropertyChanged -= UpdatedClashResult_PropertyChanged;
                                updatedClashResult.PropertyChanged += UpdatedClashResult_PropertyChanged;
                            }
                            catch (Exception) { }
                        }
                    }
                    finally
                    {
                        // The enumerator is disposed even if the loop throws.
                        if (updatedClashResultsIterator != null)
                        {
                            updatedClashResultsIterator.Dispose();
                        }
                    }
                    CheckBoxVisibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    CheckBoxVisibility = System.Windows.Visibility.Collapsed;
                }

                // These names are raised whether or not any rows were built.
                this.OnPropertyChanged("ClashName");
                this.OnPropertyChanged("ClashTestName");
                this.OnPropertyChanged("ClashImage");
            }
            catch (Exception ex)
            {
                ErrorReporter.ReportMethodLocalsException(ex, this, updatedClashResults, updatedClashResultsIterator, updatedClashResult);
                throw;
            }
        }
        #endregion

        #region Non-Public Methods
        void UpdatedClashResult_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Any property change on any watched row triggers this check. Saving happens only
                // when the full result set has items and the shared ClashResultsBase.SaveRequired
                // flag is set.
                if (_ClashResultsReview.ClashResults.Count > 0)
                {
                    if (ClashResultsBase.SaveRequired)
                    {
                        _ClashResultsReview.ClashResults.Save(true, false);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.ReportMethodException(ex, this, sender, e);
                throw;
            }
        }

        void _ClashResultsReview_ClashResultsLoadingEvent(object sender, ClashPropertiesEventArgs args)
        {
            try
            {
                // Expands the node when loading starts; IsLoading then switches the cursor and
                // progress bar to their loading values.
                if (!this.IsExpanded)
                {
                    this.IsExpanded = true;
                }
                this.IsLoading = true;
                // Raised again here because the IsLoading setter notifies only on a change, so a
                // second loading event would otherwise send nothing for this name.
                OnPropertyChanged("PercentageCompleteVisibility");
            }
            catch (Exception ex)
            {
                ErrorReporter.ReportMethodException(ex, this, sender, args);
                throw;
            }
        }

        void _ClashResultsReview_UpdatingClashResultsEvent(object sender, ClashPropertiesEventArgs args)
        {
            try
            {
                // The event's FractionComplete is stored unchanged as PercentComplete.
                this.PercentComplete = args.FractionComplete;
            }
            catch (Exception ex)
            {
                ErrorReporter.ReportMethodException(ex, this, sender, args);
                throw;
            }
        }

        void _ClashResultsReview_ClashResultsLoadedEvent(object sender, ClashPropertiesEventArgs args)
        {
            ClashResults updatedClashResults = null;
            IEnumerator<ClashResult> updatedClashResultsIterator = null;
            ClashResult updatedClashResult = null;
            try
            {
                // Unlike Refresh, this does not clear Children first, so these rows are appended
                // to any already present. A null collection leaves CheckBoxVisibility as it was.
                updatedClashResults = _ClashResultsReview.UpdatedClashResults;
                if (updatedClashResults != null)
                {
                    updatedClashResultsIterator = updatedClashResults.GetEnumerator();
                    try
                    {
                        while (updatedClashResultsIterator.MoveNext())
                        {
                            updatedClashResult = updatedClashResultsIterator.Current;
                            try
                            {
                                this.Children.Add(
                                        new ClashResultUpdateViewModel(updatedClashResult, this)
                                );
                                // Once each: the report is saved when the row's clash result changes.
                                updatedClashResult.PropertyChanged -= UpdatedClashResult_PropertyChanged;
                                updatedClashResult.PropertyChanged += UpdatedClashResult_PropertyChanged;
                            }
                            catch (Exception) { }
                        }
                    }
                    finally
                    {
                        if (updatedClashResultsIterator != null)
                        {
                            updatedClashResultsIterator.Dispose();
                        }
                    }
                    CheckBoxVisibility = System.Windows.Visibility.Visible;
                }

                // Reached only when nothing above throws; after a failure, IsLoading stays true
                // and the wait cursor stays showing.
                IsLoading = false;
                this.OnPropertyChanged("ClashName");
                this.OnPropertyChanged("ClashTestName");
                this.OnPropertyChanged("ClashImage");
            }
            catch (Exception ex)
            {
                ErrorReporter.ReportHandlerLocalsException(ex, this, sender, args, updatedClashResults, updatedClashResultsIterator, updatedClashResult);
                throw;
            }
        }
        #endregion
    }
}
