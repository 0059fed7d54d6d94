namespace Brasatro.Talsavio.CMSGlobal.Properties {
    
    
    /// <summary>
    ///   The shared library's user settings: the histories of the configuration editor's entries and the
    ///   addresses of the update feeds (the full one for the Auto_update feature, the free one otherwise).
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public System.Collections.Specialized.StringCollection TestNamePrefixHistory {
            get {
                return ((System.Collections.Specialized.StringCollection)(this["TestNamePrefixHistory"]));
            }
            set {
                this["TestNamePrefixHistory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public System.Collections.Specialized.StringCollection TestNameSuffixHistory {
            get {
                return ((System.Collections.Specialized.StringCollection)(this["TestNameSuffixHistory"]));
            }
            set {
                this["TestNameSuffixHistory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public System.Collections.Specialized.StringCollection AreaFormatHistory {
            get {
                return ((System.Collections.Specialized.StringCollection)(this["AreaFormatHistory"]));
            }
            set {
                this["AreaFormatHistory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public System.Collections.Specialized.StringCollection ModelNameFormatHistory {
            get {
                return ((System.Collections.Specialized.StringCollection)(this["ModelNameFormatHistory"]));
            }
            set {
                this["ModelNameFormatHistory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.updates.example/clash-management/updates/ClashManagement_update.xml")]
        public string UpdateFeedUrl {
            get {
                return ((string)(this["UpdateFeedUrl"]));
            }
            set {
                this["UpdateFeedUrl"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.updates.example/clash-management/updates/ClashManagement_free_update.xml")]
        public string FreeUpdateFeedUrl {
            get {
                return ((string)(this["FreeUpdateFeedUrl"]));
            }
            set {
                this["FreeUpdateFeedUrl"] = value;
            }
        }
    }
}
