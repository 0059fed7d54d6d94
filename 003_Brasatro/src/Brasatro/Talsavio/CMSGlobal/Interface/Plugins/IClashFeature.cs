/*
 * Defines the contract for a feature-type clash plug-in, with the same events, enums, control
 * properties and Initialize overloads as IClashDocMgt. It differs in naming its configuration
 * property ConfigurationSettings and its clash data ClashesInModel, in having no HasUserControl,
 * and in adding Execute overloads that take a data set or configuration settings.
 */
using Brasatro.Talsavio.CMSGlobal.Interface.Plugins.Events;
using Brasatro.Talsavio.CMSGlobal.Configuration;

namespace Brasatro.Talsavio.CMSGlobal.Interface.Plugins
{
    /// <summary>
    /// Design plug-in interface
    /// </summary>
    public interface IClashFeature
    {
        //Events
        event PluginEventHandler OnClashReportsRequested;
        event PluginEventHandler OnConfigurationRequested;
        event PluginEventHandler OnClashDataRequested;
        event PluginEventHandler OnRibbonEnabled;
        event PluginEventHandler OnRibbonDisabled;

        //Global variables
        bool HasData { get; }
        bool IsRibbonTabVisible { get; set; }
        string Name { get; }
        string Description { get; }
        string HostApplicationName { get; }
        int FeatureSet { get; }
        string ClashTestPath { get; set; }
        /// <summary>
        /// Because IClashDocMgt names this property Configuration, a class that implements both
        /// interfaces must provide both properties.
        /// </summary>
        ConfigurationSettings ConfigurationSettings { get; set; }
        object ClashesInModel { get; set; }


        //Enums
        ClashPluginType ClashPluginType { get; }
        DesignApplication DesignApplication { get; }
        HostApplication HostApplication { get; }

        //Windows.Forms and Windows.Controls
        System.Windows.Controls.UserControl ConfigControl { get; }
        System.Windows.Controls.UserControl PluginControl { get; }
        System.Windows.Controls.ToolBar Toolbar { get; }


        //Methods
        void Initialize(bool _bIsActivated);
        void Initialize(bool _bIsActivated, DesignApplication _DesignApplication);
        //UI is loaded as Data getting collected
        void Initialize(bool _bIsActivated, object _crClashesInModel);
        void Initialize(bool _bIsActivated, object _crClashesInModel, ConfigurationSettings _csConfiguration);

        //Execute Methods
        void Execute();
        /// <summary>
        /// A ConfigurationSettings argument binds to the next overload, since it is more specific
        /// than object, unless the caller casts it to object.
        /// </summary>
        void Execute(object _crDataSet);
        void Execute(ConfigurationSettings _cfDataSet);


    }
}
