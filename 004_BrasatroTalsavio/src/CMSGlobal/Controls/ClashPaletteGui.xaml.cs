/*
 * Defines a WPF user control for a clash palette that is also a property-change source and an
 * IPaletteSet. Each constructor runs the same sequence: it creates two empty resource
 * dictionaries, builds the XAML content, forces a layout pass at the content's natural size, loads
 * the license, points the dictionaries at two XAML resources in the library, and hooks the Loaded
 * and Unloaded handlers. The constructors differ in which inputs they keep: configuration settings
 * go either into a private field or into the Configuration property, and a drawing name goes into
 * ActiveModelName. Events use explicit add and remove accessors over private delegate fields, and
 * selection state lives in dependency properties plus one static flag.
 */
namespace Brasatro.Talsavio.CMSGlobal.Controls
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using Brasatro.Talsavio.CMSGlobal.ClashReports;
    using Brasatro.Talsavio.CMSGlobal.Configuration;
    using Brasatro.Talsavio.CMSGlobal.Controls.ViewModels;
    using Brasatro.Talsavio.CMSGlobal.Events;
    using Brasatro.Talsavio.CMSGlobal.Interface;
    using Brasatro.Talsavio.CMSGlobal.Interface.Autocad;
    using Brasatro.Talsavio.Licensing;
    using CMSClashlicensing = Brasatro.Talsavio.Licensing.CMSClashlicensing;
    using System;
    using System.Windows;
    using System.ComponentModel;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Controls.Primitives;
    using System.Collections.Specialized;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Interaction logic for ClashPaletteGui.xaml
    /// </summary>
    public partial class ClashPaletteGui : UserControl, INotifyPropertyChanged, IPaletteSet
    {
        /// <summary>
        /// Starts as an empty string rather than null, so it can be compared or concatenated
        /// without a null check until something reassigns it.
        /// </summary>
        string pendingModelName = String.Empty;
        /// <summary>
        /// Registered with no metadata, so its default is null and no change callback runs; the
        /// two-argument constructor sets it before InitializeComponent, the three-argument one only
        /// after the forced layout pass.
        /// </summary>
        public static readonly DependencyProperty ActiveModelNameProperty =
           DependencyProperty.Register("ActiveModelName", typeof(string), typeof(ClashPaletteGui));
        public static readonly DependencyProperty ConfigurationFileProperty =
            DependencyProperty.Register("ConfigurationFile", typeof(string), typeof(ClashPaletteGui));
        /// <summary>
        /// Only the constructor taking settings and a drawing name assigns this property; the
        /// settings-only constructor writes the configurationSettings field instead, leaving this
        /// property at its null default.
        /// </summary>
        public static readonly DependencyProperty ConfigurationProperty =
            DependencyProperty.Register("Configuration", typeof(ConfigurationSettings), typeof(ClashPaletteGui));

        /// <summary>
        /// Returns the data context as a clash test view model.
        /// </summary>
        public ClashTestViewModel DataContextViewModel
        {
            // A direct cast, so a DataContext of any other type throws InvalidCastException, while
            // a null DataContext simply returns null.
            get { return (ClashTestViewModel)DataContext; }
        }

        /// <summary>
        /// Both selection indexes are int dependency properties registered without metadata, so
        /// each defaults to 0, not to -1 as currentClashIndex does.
        /// </summary>
        public static readonly DependencyProperty SelectedClashTestIndexProperty =
            System.Windows.DependencyProperty.Register("SelectedClashTestIndex", typeof(int), typeof(ClashPaletteGui));
        public static readonly DependencyProperty SelectedClashIndexProperty =
            System.Windows.DependencyProperty.Register("SelectedClashIndex", typeof(int), typeof(ClashPaletteGui));
        /// <summary>
        /// Static, so one flag is shared by every palette instance in the process rather than held
        /// per control.
        /// </summary>
        public static bool SelectionChanging = false;
        private static void SelectedClashTest_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The accessors route subscriptions into a private delegate field, so code in this class
        /// raises the event by invoking that field, which is null while nobody is subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChangedHandler += value; }
            remove { propertyChangedHandler -= value; }
        }
        /// <summary>
        /// Declared with the same name and handler type as FrameworkElement.DataContextChanged;
        /// subscriptions made through a ClashPaletteGui reference go to the private field here, not
        /// to the WPF event.
        /// </summary>
        public event DependencyPropertyChangedEventHandler DataContextChanged
        {
            add { dataContextChangedHandler += value; }
            remove { dataContextChangedHandler -= value; }
        }
        /// <summary>
        /// Hover subscriptions collect in a separate field from clashHoverLeft, so entering and
        /// leaving a clash test are delivered to different handler lists.
        /// </summary>
        public event ClashPropertyEventhandler OnMouseOverClashTest
        {
            add { clashHovered += value; }
            remove { clashHovered -= value; }
        }

        private bool isInitialized;
        private ResourceDictionary darkResources;
        private ResourceDictionary lightResources;
        private ConfigurationSettings configSettings;
        private ConfigurationSettings configurationSettings;
        private System.Drawing.Color highlightColor;
        private int selectedIndex;
        private bool darkThemeEnabled;
        private bool isRefreshing;
        private bool isFiltered;
        private decimal viewportHeight;
        private decimal viewportWidth;
        private bool isExporting;
        private bool isDirty;
        private bool isExpanded;
        private bool isSearchActive;
        private string areaName;
        private string statusText;
        private string reportPath;
        private object paletteSetObject;
        private ClashResultsViewModel resultsViewModel;
        private ClashPropertyEventhandler clashHoverLeft;
        private ClashPropertiesEventhandler areaChanged;
        private ClashPropertiesEventhandler clashReportFolderChanged;
        private ClashConfigEventHandler clashConfigurationChanged;
        private DataObjectCollectionEventhandler filterChanged;
        private ClashPropertyEventhandler clashTestChangedHandler;
        private ClashPropertyEventhandler clashSelectionChangedHandler;
        private ClashPropertiesEventhandler entityHandleLoaded;
        private ClashPropertiesEventhandler viewportHeightChangedHandler;
        private ClashPropertiesEventhandler viewportWidthChangedHandler;
        private ClashPropertiesEventhandler clashFiltered;
        private ClashPropertiesEventhandler clashOpenComplete;
        private ClashPropertiesEventhandler clashReloadComplete;
        private ClashPropertyEventhandler clashTestUnloaded;
        private ClashPropertiesEventhandler controlLoaded;
        private ClashPropertiesEventhandler controlUnLoadedHandler;
        private ClashPropertyEventhandler viewToggleChangedHandler;
        private ClashPropertyEventhandler isolateClashChangedHandler;
        private ClashPropertyEventhandler toggleGlyphsChangedHandler;
        private ClashPropertyEventhandler clashPurgeRequested;
        private ClashPropertyEventhandler resolveClashesClickedHandler;
        private ClashPropertyEventhandler selectConfigurationClickedHandler;
        private ClashPropertyEventhandler statusChangedHandler;
        private ClashMemberEventhandler customColorChangedHandler;
        private ClashCommentsEventhandler clashCommentAddedHandler;
        private ClashCommentsEventhandler clashCommentDeletedHandler;
        private ClashCommentsEventhandler clashCommentEditedHandler;
        private ClashPropertyEventhandler operationChangedHandler;
        private ClashPropertyEventhandler clashMemberSelectedHandler;
        private ClashPropertyEventhandler clashMemberUnselectedHandler;
        private ControlEventHandler visibilityChangedHandler;
        private ClashPropertyEventhandler viewResetClickedHandler;
        private ClashPropertiesEventhandler xrefLoadChangedHandler;
        private ClashPropertiesEventhandler xrefRequestLoadStatusHandler;
        /// <summary>
        /// Starts at -1 rather than 0, unlike the SelectedClashIndex property, whose default is 0.
        /// </summary>
        private int currentClashIndex = -1;
        private bool isAutoRefreshEnabled = true;
        private string lastFilterText = "";
        private bool isVisibleOnStart = true;
        /// <summary>
        /// Created with the instance, so the recent-files list is empty, not null, from
        /// construction onward.
        /// </summary>
        System.Collections.Specialized.StringCollection recentFiles = new System.Collections.Specialized.StringCollection();
        /// <summary>
        /// Both result sets are created eagerly and are non-null from construction, whereas
        /// clashResults below stays null until assigned.
        /// </summary>
        private ClashResults primaryResults = new ClashResults();
        private ClashResults secondaryResults= new ClashResults();
        private ClashTestViewModel clashTestListViewModel;
        private ClashResults clashResults;
        private string activeReport;
        private string clashReportRootLocation;
        private bool firstRunFlag;
        private bool isLicenseChecked;
        /// <summary>
        /// Parameterless construction keeps no inputs; configuration and model name stay at their
        /// defaults until set from outside.
        /// </summary>
        public ClashPaletteGui()
        {
            darkResources = new ResourceDictionary();
            lightResources = new ResourceDictionary();
            InitializeComponent();
            // Measuring against infinite space yields the content's natural size, and arranging at
            // exactly that size gives the control a completed layout before any host displays it.
            this.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            this.Arrange(new Rect(0, 0, this.DesiredSize.Width, this.DesiredSize.Height));

            // The license load runs after the XAML content exists but before the resource
            // dictionaries get their sources.
            bool valid = CMSClashlicensing.InitializeLicense.Load();

            // Both pack URIs name this library's assembly, so they resolve inside any host.
            this.darkResources.Source = new Uri("/cmsgClashLibrary;component/Resources/ClashPaletteGui.xaml", UriKind.RelativeOrAbsolute);
            this.lightResources.Source = new Uri("/cmsgClashLibrary;component/ClashGui/ClashPaletteGui.xaml", UriKind.RelativeOrAbsolute);

            // Subscribed once per instance in the constructor; WPF can raise Loaded and Unloaded
            // more than once as the control is removed from and re-added to a visual tree.
            this.Loaded += new RoutedEventHandler(ClashPaletteGui_Loaded);
            this.Unloaded += new RoutedEventHandler(ClashPaletteGui_Unloaded);
        }

        private Brasatro.Talsavio.Licensing.Licensevalidation.InternalLicenseValidation licenseValidation;
        private string licenseInfo;
        private bool isOpening;

        /// <summary>
        /// Runs the same construction sequence as the parameterless constructor.
        /// </summary>
        public ClashPaletteGui(ClashTestCollection _ClashTests)
        {
            darkResources = new ResourceDictionary();
            lightResources = new ResourceDictionary();
            InitializeComponent();
            this.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            this.Arrange(new Rect(0, 0, this.DesiredSize.Width, this.DesiredSize.Height));

            // Same license load as every other constructor, placed between the layout pass and the
            // resource assignment.
            bool valid = CMSClashlicensing.InitializeLicense.Load();


            this.darkResources.Source = new Uri("/cmsgClashLibrary;component/Resources/ClashPaletteGui.xaml", UriKind.RelativeOrAbsolute);
            this.lightResources.Source = new Uri("/cmsgClashLibrary;component/ClashGui/ClashPaletteGui.xaml", UriKind.RelativeOrAbsolute);

            this.Loaded += new RoutedEventHandler(ClashPaletteGui_Loaded);
            this.Unloaded += new RoutedEventHandler(ClashPaletteGui_Unloaded);
        }
        /// <summary>
        /// The settings are stored before InitializeComponent, so they are already held when the
        /// XAML content is built.
        /// </summary>
        public ClashPaletteGui(ConfigurationSettings _ConfigSettings)
        {
            darkResources = new ResourceDictionary();
            lightResources = new ResourceDictionary();
            configurationSettings = _ConfigSettings;
            InitializeComponent();
            this.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            this.Arrange(new Rect(0, 0, this.DesiredSize.Width, this.DesiredSize.Height));

            CMSClashlicensing.InitializeLicense.Load();

            
            // Setting Source loads the dictionary at once, so a pack URI that cannot be resolved
            // throws here, during construction.
            this.darkResources.Source = new Uri("/cmsgClashLibrary;component/Resources/ClashPaletteGui.xaml", UriKind.RelativeOrAbsolute);
            this.lightResources.Source = new Uri("/cmsgClashLibrary;component/ClashGui/ClashPaletteGui.xaml", UriKind.RelativeOrAbsolute);

            this.Loaded += new RoutedEventHandler(ClashPaletteGui_Loaded);
            this.Unloaded += new RoutedEventHandler(ClashPaletteGui_Unloaded);
        }
        /// <summary>
        /// Both inputs go into dependency properties before InitializeComponent, so the values
        /// already exist when the XAML elements are created and any bindings to them first
        /// evaluate.
        /// </summary>
        public ClashPaletteGui(ConfigurationSettings _ConfigSettings, string sDrawingName)
        {
            darkResources = new ResourceDictionary();
            lightResources = new ResourceDictionary();
            this.Configuration = _ConfigSettings;
            this.ActiveModelName = sDrawingName;
            InitializeComponent();
            this.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            this.Arrange(new Rect(0, 0, this.DesiredSize.Width, this.DesiredSize.Height));

            // As in the other constructors, the license load comes after the layout pass, so it
            // never affects the measured size.
            bool valid = CMSClashlicensing.InitializeLicense.Load();


            this.darkResources.Source = new Uri("/cmsgClashLibrary;component/Resources/ClashPaletteGui.xaml", UriKind.RelativeOrAbsolute);
            this.lightResources.Source = new Uri("/cmsgClashLibrary;component/ClashGui/ClashPaletteGui.xaml", UriKind.RelativeOrAbsolute);

            this.Loaded += new RoutedEventHandler(ClashPaletteGui_Loaded);
            this.Unloaded += new RoutedEventHandler(ClashPaletteGui_Unloaded);
        }
        /// <summary>
        /// Only the drawing name is kept: ActiveModelName is set after the forced layout pass, so
        /// measure and arrange run while it is still null, and the settings are not assigned to any
        /// field or property here.
        /// </summary>
        public ClashPaletteGui(ConfigurationSettings _ConfigSettings, string sDrawingName, ClashTestCollection _ClashTestCollection)
        {
            darkResources = new ResourceDictionary();
            lightResources = new ResourceDictionary();
            InitializeComponent();
            this.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            this.Arrange(new Rect(0, 0, this.DesiredSize.Width, this.DesiredSize.Height));
            this.ActiveModelName = sDrawingName;
            // The license load follows the ActiveModelName assignment, so the model name is set
            // whatever the load does afterwards.
            bool valid = CMSClashlicensing.InitializeLicense.Load();
            

            this.darkResources.Source = new Uri("/cmsgClashLibrary;component/Resources/ClashPaletteGui.xaml", UriKind.RelativeOrAbsolute);
            this.lightResources.Source = new Uri("/cmsgClashLibrary;component/ClashGui/ClashPaletteGui.xaml", UriKind.RelativeOrAbsolute);

            // Handler wiring comes last in each constructor, after the resource dictionaries have
            // been given their sources.
            this.Loaded += new RoutedEventHandler(ClashPaletteGui_Loaded);
            this.Unloaded += new RoutedEventHandler(ClashPaletteGui_Unloaded);
        }
    }
}
