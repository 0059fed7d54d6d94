using System.Collections.ObjectModel;
using System.Linq;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.CMSGlobal.Events;

namespace Brasatro.Talsavio.CMSGlobal.Controls.ViewModels
{
    /// <summary>
    /// The palette's data context: the clash tests of the active model, one per discipline; the test selected,
    /// whose report is read when it is selected; the clash selected in it; and the palette's view switches.
    /// </summary>
    public class ClashTestViewModel : ClashResultsViewModel
    {
        private ReadOnlyCollection<ClashResultsViewModel> disciplineClashTests;
        private ClashResult selectedClash;
        private bool isolateClash;
        private bool singleViewport;
        private bool toggleGlyphs;

        public event ClashPropertiesEventhandler OnOpenComplete;
        public event ClashPropertiesEventhandler OnReloadComplete;
        public event ClashPropertiesEventhandler OnXrefLoadedChanged;
        public event ClashPropertiesEventhandler OnXrefRequestLoadStatus;

        /// <summary>
        /// A collection that holds no test yet is filled from the configuration's report folder.
        /// </summary>
        public ClashTestViewModel(ClashTestCollection clashTests, string sActiveModel)
            : base(null)
        {
            ClashTestCollection = clashTests ?? new ClashTestCollection();
            ActiveModel = sActiveModel;
            Configuration = ClashTestCollection.Configuration;
            if (ClashTestCollection.Count == 0 && Configuration != null)
            {
                ClashTestCollection.CheckForClashTests();
            }
            ClashTestCollection.PropertyChanged += (sender, e) => ReadClashTests();
            ReadClashTests();
        }

        public ClashTestCollection ClashTestCollection { get; private set; }
        public string ActiveModel { get; private set; }
        public int Count => ClashTestCollection.Count;
        public new ReadOnlyCollection<ClashResultsViewModel> DisciplineClashTests => disciplineClashTests;
        public ClashResultsViewModel ClashResults => SelectedClashTest;
        public ClashResults ClashesList => SelectedClashTest?.ClashesInModel;
        public string ClashTestFileName => SelectedClashTest?.ClashTestObject?.ClashTestFileName;
        public ClashTestObject SelectedClashTestObject => SelectedClashTest?.ClashTestObject;
        public bool IsPaletteEnabled => Count > 0;
        public bool IsModelSpaceActive { get; set; }
        public bool EnableXrefLoad { get; set; }
        public bool EnableClashIsolation { get; set; }
        public bool IsXrefLoaded { get; set; }
        public ClashResult PreviousClash { get; private set; }

        public int SelectedClashTestIndex
        {
            get { return DisciplineClashTests.IndexOf(SelectedClashTest); }
            set { SelectedClashTest = value >= 0 && value < DisciplineClashTests.Count ? DisciplineClashTests[value] : null; }
        }

        /// <summary>
        /// With xref loading on, selecting a clash with objects in xrefs asks the host whether they are loaded,
        /// and to load them when they are not.
        /// </summary>
        public ClashResult SelectedClash
        {
            get { return selectedClash; }
            set
            {
                PreviousClash = selectedClash;
                selectedClash = value;
                base.OnPropertyChanged("SelectedClash");
                if (value != null && value.HasXrefs && EnableXrefLoad)
                {
                    var xrefs = new ClashPropertiesEventArgs { Value = value, HasXrefs = true };
                    value.ClashObjects.Where(o => o.IsXref).ToList().ForEach(o => xrefs.XrefList.Add(o.FullPath));
                    OnXrefRequestLoadStatus?.Invoke(this, xrefs);
                    if (!IsXrefLoaded)
                    {
                        OnXrefLoadedChanged?.Invoke(this, xrefs);
                    }
                }
            }
        }

        public bool IsolateClash
        {
            get { return isolateClash; }
            set { isolateClash = value; OnPropertyChanged("IsolateClash"); }
        }

        public bool SingleViewport
        {
            get { return singleViewport; }
            set { singleViewport = value; OnPropertyChanged("SingleViewport"); }
        }

        public bool ToggleGlyphs
        {
            get { return toggleGlyphs; }
            set { toggleGlyphs = value; OnPropertyChanged("ToggleGlyphs"); }
        }

        /// <summary>
        /// A change of selection is always announced; other changes announce "SelectedClash" only while a clash
        /// is selected, as the palette's handler reads it.
        /// </summary>
        public new void OnPropertyChanged(string propertyName)
        {
            if (propertyName == "SelectedClash" && selectedClash == null) { return; }
            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Drops the clash tests and the selection.
        /// </summary>
        public new void ClearData()
        {
            ClashTestCollection.Clear();
            ReadClashTests();
            SelectedClashTest = null;
        }

        /// <summary>
        /// Reads the selected test's report again when it changed on disk since it was read.
        /// </summary>
        public void ReloadRefreshedClashTests()
        {
            if (SelectedClashTestObject != null && SelectedClashTest.HasChanged)
            {
                LoadChildren();
            }
            OnReloadComplete?.Invoke(this, new ClashPropertiesEventArgs { IsLoaded = true });
        }

        /// <summary>
        /// Reads the selected test's results from its report, and its clashes in the active model.
        /// </summary>
        protected override void LoadChildren()
        {
            ClashResultsViewModel test = SelectedClashTest;
            ClashResults results = test.ClashResultsList;
            test.IsLoading = true;
            try
            {
                results.ClashName = test.ClashTestName;
                results.Open(test.ClashTestFile);
                test.ClashTestObject.IsFileLoaded = true;
            }
            finally
            {
                test.IsLoading = false;
            }
            // Setting the filter again picks the clashes of the active model afresh.
            test.FilterStatus = results.FilterStatus;
            OnPropertyChanged("SelectedClashTest");
            OnPropertyChanged("ClashResults");
            OnOpenComplete?.Invoke(this, new ClashPropertiesEventArgs { IsLoaded = true, HasData = test.ClashesInModel.Count > 0, HasXrefs = results.HasXrefs, XrefList = results.XrefList });
        }

        private void ReadClashTests()
        {
            disciplineClashTests = new ReadOnlyCollection<ClashResultsViewModel>(ClashTestCollection
                .Select(t => new ClashResultsViewModel(t, ActiveModel, Configuration, this)).ToList());
            OnPropertyChanged("DisciplineClashTests");
        }
    }
}
