/*
 * Hosts a WPF review pane that shows clash updates as a three-level tree of clash tests, their
 * results and those results' comments, and lets the user check items and apply them. A
 * ClashResultsUpdatedViewModel set as DataContext drives the tree. Every DataContext change
 * rehooks its PropertyChanged and re-evaluates the IsEnabled bindings of the approve-all toggle,
 * the apply button and the control itself. Checkbox handlers keep a cached flag of whether any
 * comment is checked. Applying raises OnUpdateModelRequested once per checked comment before
 * refreshing and unchecking its test group. Visibility changes are forwarded as events, and two
 * user settings are read and saved through Settings.Default.
 */
namespace Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Controls {
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Interop;
    using System.Windows.Media.Animation;
    using Brasatro.Talsavio.CMSGlobal.ClashReports;
    using Brasatro.Talsavio.CMSGlobal.Controls.ViewModels;
    using Brasatro.Talsavio.CMSGlobal.Events;
    using Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.Properties;
    
    
    /// <summary>
    /// Interaction logic for ReviewClashUpdates.xaml
    /// </summary>
    public partial class ReviewClashUpdates : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        /// <summary>
        /// Current view model, replaced by Refresh and by the DataContextChanged handler; it is
        /// null only until the first DataContext is applied.
        /// </summary>
        private ClashResultsUpdatedViewModel ClashResultsUpdatedView;
        private bool _hasCheckedItems;
        public ClashResultReviewObjects _ClashTestList;

        public event ReportViewerEventhandler OnUpdateModelRequested;
        public event ReportViewerEventhandler OnReviewPaneLoaded;
        public event ReportViewerEventhandler OnReviewPaneUnloaded;
        public event ReportViewerEventhandler OnReviewPaneVisibilityOn;
        public event ReportViewerEventhandler OnReviewPaneVisibilityOff;
        public event ReportViewerEventhandler OnReviewPaneVisibilityChanged;

        public string FileName {
            get {
                // Reads and writes through ClashResultsUpdatedViewModel, not through the
                // ClashResultsUpdatedView field, and the setter writes only when the text differs.
                return ClashResultsUpdatedViewModel.FileName;
            }
            set {
                if ((ClashResultsUpdatedViewModel.FileName != value)) {
                    ClashResultsUpdatedViewModel.FileName = value;
                }
            }
        }

        
        public string ClashResultsFolder {
            get {
                return ClashResultsUpdatedViewModel.ClashResultsFolder;
            }
            set {
                if ((ClashResultsUpdatedViewModel.ClashResultsFolder != value)) {
                    ClashResultsUpdatedViewModel.ClashResultsFolder = value;
                }
            }
        }
        
        public bool EnableControl {
            get {
                bool retValue;
                try {		
                    // True once any DataContext is set; both constructors set one, so it is false
                    // mainly when the parameterless constructor's view model creation threw.
                    retValue = (this.DataContext != null);	
                }
                catch {
                    retValue = false;
                }
                return retValue;
            }
        }
        
        public bool HasItems {
            get {
                bool retValue;
                try {
                    // Any failure, such as a null view model or a null ClashResults collection,
                    // reads as no items rather than throwing.
                    retValue = (this.ClashResultsUpdatedView.ClashResults.Count > 0);
                }
                catch {
                    retValue = false;
                }
                return retValue;
            }
        }
        
        public bool AutoApprove {
            get {
                return Settings.Default.AutoApprove;
            }
            set {
                if ((Settings.Default.AutoApprove != value)) {
                    // Saved only on an actual change, so repeated writes of the same value do not
                    // save the settings again.
                    Settings.Default.AutoApprove = value;
                    Settings.Default.Save();
                }
            }
        }

        public bool HasCheckedItems {
            get {
                return _hasCheckedItems;
            }
        }

        public bool ReviewCommentsOnOpen {
            get {
                return Settings.Default.ReviewCommentsAtStartup;
            }
            set {
                // Unlike AutoApprove, this saves on every set, even when the value is unchanged.
                Settings.Default.ReviewCommentsAtStartup = value;
                Settings.Default.Save();
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        public ClashResultReviewObjects ClashTestList {
            get {
                return this._ClashTestList;
            }
            set {
                this._ClashTestList = value;
            }
        }
        
        private void Checkbox_Click(System.Object sender, System.Windows.RoutedEventArgs e) {
            // Re-reads the source of the apply button's IsEnabled binding so the button reflects
            // the new checks at once.
            this.applyButton.GetBindingExpression(ReviewClashUpdates.IsEnabledProperty).UpdateTarget();
        }
        
        private void Checkbox_Loaded(object sender, System.Windows.RoutedEventArgs e) {
        }
        
        private void wnClashResults_Loaded(object sender, System.Windows.RoutedEventArgs e) {
        }
        
        private void btApply_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Walks groups, then their results, then each result's comments; only groups whose
            // checkbox is visible and not unchecked are applied.
            foreach (ClashResultsUpdateViewModel item in this.ClashResultsUpdatedView.ClashResults) {
                if (item.CheckBoxVisibility == Visibility.Visible) {
                    // Comparing with != false rather than == true lets a null IsChecked through as
                    // well, if the property allows null, so a partly checked node still counts.
                    if (item.IsChecked != false) {
                        foreach (ClashResultUpdateViewModel ictv in item.Children) {
                            if (ictv.IsChecked != false) {
                                foreach (ClashCommentUpdateViewModel ccuvm in ictv.Children) {
                                    // One event is raised per checked comment, carrying the parent
                                    // result's SelectedClashResult, so a result with two checked
                                    // comments is sent twice with the same result. When no handler
                                    // is attached, nothing is raised.
                                    if ((ccuvm.IsChecked != false & OnUpdateModelRequested != null)) {
                                        ReportViewerEventArgs m = new ReportViewerEventArgs();
                                        m.ClashTestName = item.ClashTestName;
                                        m.ClashResult = ccuvm.Parent.SelectedClashResult;
                                        OnUpdateModelRequested(this, m);
                                    }
                                }
                            }
                        }
                        // Refresh and the uncheck run once per applied group, after its events,
                        // and they happen even when no handler was attached.
                        item.Refresh();
                        item.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Builds and refreshes a new view model before making it the DataContext, which fires the
        /// DataContextChanged handler to hook it and update the enabled states.
        /// </summary>
        public void Refresh(ClashResultReviewObjects _ClashResults) {
            this.ClashResultsUpdatedView = new ClashResultsUpdatedViewModel(_ClashResults);
            this.ClashResultsUpdatedView.Refresh();
            this.DataContext = ClashResultsUpdatedView;
        }

        private void ckApproveAll_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
            // When the current view model has no collection, falls back to whatever view model is
            // the DataContext.
            if ((this.ClashResultsUpdatedView.ClashResults == null)) {
                this.ClashResultsUpdatedView = ((ClashResultsUpdatedViewModel)(this.DataContext));
            }
            foreach (ClashResultsUpdateViewModel item in this.ClashResultsUpdatedView.ClashResults) {
                if (item.CheckBoxVisibility == Visibility.Visible) {
                    if (item.IsChecked != false) {
                        item.IsChecked = false;
                    }
                }
            }
        }        

        private void ckApproveAll_Checked(object sender, System.Windows.RoutedEventArgs e) {
            if ((this.ClashResultsUpdatedView.ClashResults == null)) {
                this.ClashResultsUpdatedView = ((ClashResultsUpdatedViewModel)(this.DataContext));
            }
            // Same fallback as the unchecked handler; only groups with a visible checkbox are set,
            // and hidden ones keep their state.
            foreach (ClashResultsUpdateViewModel item in this.ClashResultsUpdatedView.ClashResults) {
                if (item.CheckBoxVisibility == Visibility.Visible) {
                    if (item.IsChecked != true) {
                        item.IsChecked = true;
                    }
                }
            }
        }
        
        private void ctlClashReview_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
            try {
                // Detaches from the previous view model; the catch covers a null field, as on the
                // first DataContext set by the parameterless constructor.
                ClashResultsUpdatedView.PropertyChanged -= new PropertyChangedEventHandler(ViewModel_PropertyChanged);
            }
            catch { }

            // The cast requires the DataContext to be a ClashResultsUpdatedViewModel or null; any
            // other type throws here.
            this.ClashResultsUpdatedView = (ClashResultsUpdatedViewModel)this.DataContext;
            if (ClashResultsUpdatedView != null)
            {
                ClashResultsUpdatedView.PropertyChanged += new PropertyChangedEventHandler(ViewModel_PropertyChanged);
            }

            // Update the Binding
            approveAllToggle.GetBindingExpression(ReviewClashUpdates.IsEnabledProperty).UpdateTarget();
            applyButton.GetBindingExpression(ReviewClashUpdates.IsEnabledProperty).UpdateTarget();
            // The control's own IsEnabled binding is refreshed too, so the whole pane follows the
            // new view model.
            this.GetBindingExpression(ReviewClashUpdates.IsEnabledProperty).UpdateTarget();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Update the Binding
            approveAllToggle.GetBindingExpression(ReviewClashUpdates.IsEnabledProperty).UpdateTarget();
            // Any property change on the view model, whatever its name, re-evaluates all three
            // bindings.
            applyButton.GetBindingExpression(ReviewClashUpdates.IsEnabledProperty).UpdateTarget();
            this.GetBindingExpression(ReviewClashUpdates.IsEnabledProperty).UpdateTarget();
        }

        private void ckComment_Click(object sender, RoutedEventArgs e)
        {
            this.applyButton.GetBindingExpression(ReviewClashUpdates.IsEnabledProperty).UpdateTarget();
        }
        
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Only the first check needs work: once the flag is true, further checks cannot change
            // it, so the binding refresh is skipped.
            if (_hasCheckedItems) {
                return;
            }
            _hasCheckedItems = true;
            this.applyButton.GetBindingExpression(ReviewClashUpdates.IsEnabledProperty).UpdateTarget();
        }
        
        private void CheckBox_Unchecked(System.Object sender, System.Windows.RoutedEventArgs e) {
            if (!_hasCheckedItems) {
                return;
            }
            // Clears the flag, then rescans the tree for any comment still checked under a checked
            // result of a checked, visible group. For example, with two comments checked,
            // unchecking one finds the other and the flag ends true again.
            _hasCheckedItems = false;
            if ((this.ClashResultsUpdatedView != null)) {
                if ((this.ClashResultsUpdatedView.ClashResults != null)) {
                    foreach (ClashResultsUpdateViewModel item in this.ClashResultsUpdatedView.ClashResults) {
                        if (item.CheckBoxVisibility == Visibility.Visible) {
                            if (item.IsChecked != false) {
                                foreach (ClashResultUpdateViewModel ictv in item.Children) {
                                    if (ictv.IsChecked != false) {
                                        foreach (ClashCommentUpdateViewModel ccuvm in ictv.Children) {
                                            if (ccuvm.IsChecked != false) {
                                                _hasCheckedItems = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Refreshed in every case past the early return, whether the rescan set the flag or
            // not.
            this.applyButton.GetBindingExpression(ReviewClashUpdates.IsEnabledProperty).UpdateTarget();
        }
        
        private void ctlClashReview_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ReportViewerEventArgs mea = new ReportViewerEventArgs();
            // The general event fires first, then exactly one of On or Off, all with the same args
            // object.
            if (OnReviewPaneVisibilityChanged != null) 
            {
                this.OnReviewPaneVisibilityChanged(this, mea);
            }

            // Branches on the control's own Visibility, not on IsVisible, so an IsVisible change
            // caused by a hidden parent still raises On while Visibility stays Visible.
            if ((this.Visibility == Visibility.Visible)) {
                if (OnReviewPaneVisibilityOn != null) {
                    this.OnReviewPaneVisibilityOn(this, mea);
                }
            }
            else if ((OnReviewPaneVisibilityOff != null)) {
                this.OnReviewPaneVisibilityOff(this, mea);
            }
        }

        public ReviewClashUpdates() 
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception exp)
            {
                // Construction continues after a failed InitializeComponent. The message goes to a
                // log file under LOCALAPPDATA, which this StreamWriter constructor overwrites, so
                // only the latest message is kept.
                using (StreamWriter errorMessageFile = new StreamWriter(Environment.GetEnvironmentVariable("LOCALAPPDATA") + @"\talsavio.log.txt"))
                {
                    errorMessageFile.WriteLine(exp.Message);
                    Console.WriteLine(exp.Message);
                }
            }


            try
            {
                // The handler is attached before the DataContext is set so that it runs for this
                // initial view model, which is built from null.
                this.DataContextChanged += new DependencyPropertyChangedEventHandler(ctlClashReview_DataContextChanged);
                this.DataContext = new ClashResultsUpdatedViewModel(null);
            }
            catch {}
            try
            {
                ResourceDictionary darkTheme = new ResourceDictionary();
                ResourceDictionary defaultTheme = new ResourceDictionary();
                defaultTheme.Source = new Uri("/Brasatro.Talsavio.Navisworks.Plugins.ClashManagement;component/UI/StylesAndColors/ResourceDictionary.xaml", UriKind.RelativeOrAbsolute);
                darkTheme.Source = new Uri("/Brasatro.Talsavio.Navisworks.Plugins.ClashManagement;component/UI/StylesAndColors/ResourceDictionary.DarkBackground.xaml", UriKind.RelativeOrAbsolute);
                // Only the dark dictionary is assigned. The style is set by resource key, so it is
                // looked up in these resources and follows later changes to them.
                this.Resources = darkTheme;
                this.SetResourceReference(StyleProperty, "NavisworksGridViewControl");                       
                this.UpdateLayout();
            }
            catch {}
        }
                
        public ReviewClashUpdates(ClashResultReviewObjects _ClashResults) 
        {
            
            try
            {
                this.InitializeComponent();
            }
            catch (Exception exp)
            {
                using (StreamWriter errorMessageFile = new StreamWriter(Environment.GetEnvironmentVariable("LOCALAPPDATA") + @"\talsavio.log.txt"))
                {
                    errorMessageFile.WriteLine(exp.Message);
                    Console.WriteLine(exp.Message);
                }
            }
            
            ResourceDictionary darkTheme = new ResourceDictionary();
            ResourceDictionary defaultTheme = new ResourceDictionary();
            // Kept as given; the view model below is built from the same objects.
            ClashTestList = _ClashResults;
            this.ClashResultsUpdatedView = new ClashResultsUpdatedViewModel(_ClashResults);
            // Here the field is set before the handler is attached, so the handler's detach finds
            // a view model that was never hooked and then hooks it.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(ctlClashReview_DataContextChanged);
            this.DataContext = this.ClashResultsUpdatedView;

            // Setting Source loads the dictionary straight away, and here it sits outside the try,
            // so a load failure leaves the constructor instead of being ignored as in the
            // parameterless one.
            defaultTheme.Source = new Uri("/Brasatro.Talsavio.Navisworks.Plugins.ClashManagement;component/UI/StylesAndColors/ResourceDictionary.xaml", UriKind.RelativeOrAbsolute);
            darkTheme.Source = new Uri("/Brasatro.Talsavio.Navisworks.Plugins.ClashManagement;component/UI/StylesAndColors/ResourceDictionary.DarkBackground.xaml", UriKind.RelativeOrAbsolute);
            
            try
            {
                this.Resources = darkTheme;
                this.SetResourceReference(StyleProperty, "NavisworksGridViewControl");          
                this.UpdateLayout();
            }
            catch {}
        }
    }
}
