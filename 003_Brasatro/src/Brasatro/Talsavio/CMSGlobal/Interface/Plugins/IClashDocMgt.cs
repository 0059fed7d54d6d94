/*
 * Defines the contract a document-management clash plug-in exposes to its host, along with enums
 * that classify the plug-in kind, the design application and the host application. The plug-in
 * raises PluginEventHandler events and exposes its state and WPF controls through properties. The
 * interface fixes no call order: the Initialize overloads take an activation flag plus an optional
 * design application, clash data and configuration, and Execute takes no arguments.
 */
using Brasatro.Talsavio.CMSGlobal.Interface.Plugins.Events;
using Brasatro.Talsavio.CMSGlobal.Configuration;


namespace Brasatro.Talsavio.CMSGlobal.Interface.Plugins
{
    public enum ClashPluginType
    {
        /// <summary>
        /// Explicit values fix each member's integer, so reordering members does not change their
        /// numeric values.
        /// </summary>
        Feature = 0,
        DocumentManagement = 1,
    }
    public enum DesignApplication
    {
        AP = 0,
        CWX = 1,
        P3D = 2,
        Other = 3,
        /// <summary>
        /// Values are sequential rather than bit flags, so All is a value of its own and cannot be
        /// built from the other members with bitwise OR.
        /// </summary>
        All = 4
    }

    public enum  HostApplication
    {
        AutoCAD = 0,
        Revit = 1,
        Navisworks = 2,
        Other = 3
        
    }

    /// <summary>
    /// Design plug-in interface
    /// </summary>
    public interface IClashDocMgt
    {
        //Events
        event PluginEventHandler OnClashReportsRequested;
        event PluginEventHandler OnConfigurationRequested;
        event PluginEventHandler OnClashDataRequested;
        event PluginEventHandler OnRibbonEnabled;
        event PluginEventHandler OnRibbonDisabled;

        //Global variables
        bool HasUserControl { get; set; }
        bool IsRibbonTabVisible { get; set; }
        /// <summary>
        /// This property is get-only, so callers can ask whether data is present but cannot set it
        /// through the interface.
        /// </summary>
        bool HasData { get; }
        string Name { get; }
        string Description { get; }
        string HostApplicationName { get; }
        int FeatureSet { get; }       
        string ClashTestPath { get; set; }
        ConfigurationSettings Configuration { get; set; }
        /// <summary>
        /// Because this is typed as object, callers must cast it to whatever result type the
        /// implementation stores; the interface does not fix one.
        /// </summary>
        object ClashResults { get; set; }
        
        //Enums
        ClashPluginType ClashPluginType { get; }
        DesignApplication DesignApplication { get; }
        HostApplication HostApplication { get; }

        //Windows.Forms and Windows.Controls
        System.Windows.Controls.UserControl ConfigControl { get; }  
        /// <summary>
        /// All three controls are WPF types from System.Windows.Controls and are get-only, so the
        /// host can read them but cannot replace them through the interface.
        /// </summary>
        System.Windows.Controls.UserControl PluginControl { get; }
        System.Windows.Controls.ToolBar Toolbar { get; }         

        //Methods
        void Initialize(bool _bIsActivated);
        void Initialize(bool _bIsActivated, DesignApplication _DesignApplication);
        //UI is loaded as Data getting collected
        void Initialize(bool _bIsActivated, object _crClashesInModel);
        /// <summary>
        /// This is the fullest overload: the clash data is untyped like ClashResults, and
        /// _csConfiguration has the same type as the Configuration property.
        /// </summary>
        void Initialize(bool _bIsActivated, object _crClashesInModel, ConfigurationSettings _csConfiguration);    

        //Execute Methods
        void Execute();
	}
}
