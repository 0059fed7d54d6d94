namespace Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ReviewCommentsAtStartup {
            get {
                return ((bool)(this["ReviewCommentsAtStartup"]));
            }
            set {
                this["ReviewCommentsAtStartup"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutoApprove {
            get {
                return ((bool)(this["AutoApprove"]));
            }
            set {
                this["AutoApprove"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TestNamePrefix {
            get {
                return ((string)(this["TestNamePrefix"]));
            }
            set {
                this["TestNamePrefix"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TestNameSuffix {
            get {
                return ((string)(this["TestNameSuffix"]));
            }
            set {
                this["TestNameSuffix"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-")]
        public string Delimeter {
            get {
                return ((string)(this["Delimeter"]));
            }
            set {
                this["Delimeter"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("A[0-9]")]
        public string AreaCode {
            get {
                return ((string)(this["AreaCode"]));
            }
            set {
                this["AreaCode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<DISCCODE>-<AREACODE>-[0-9]{4}-[0-9]{2}-[0-9]{2}")]
        public string ModelNameFormat {
            get {
                return ((string)(this["ModelNameFormat"]));
            }
            set {
                this["ModelNameFormat"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFFF0000")]
        public global::System.Windows.Media.Color ColorObject01 {
            get {
                return ((global::System.Windows.Media.Color)(this["ColorObject01"]));
            }
            set {
                this["ColorObject01"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#00000000")]
        public global::System.Windows.Media.Color ColorObject02 {
            get {
                return ((global::System.Windows.Media.Color)(this["ColorObject02"]));
            }
            set {
                this["ColorObject02"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Brasatro.Talsavio.CMSGlobal.Configuration.DisciplineObjectCollection DisciplineCodes {
            get {
                return ((global::Brasatro.Talsavio.CMSGlobal.Configuration.DisciplineObjectCollection)(this["DisciplineCodes"]));
            }
            set {
                this["DisciplineCodes"] = value;
            }
        }
                
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Brasatro.Talsavio.CMSGlobal.Configuration.FieldObjectCollection FieldList {
            get {
                return ((global::Brasatro.Talsavio.CMSGlobal.Configuration.FieldObjectCollection)(this["FieldList"]));
            }
            set {
                this["FieldList"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ConfigurationFile {
            get {
                return ((string)(this["ConfigurationFile"]));
            }
            set {
                this["ConfigurationFile"] = value;
            }
        }
    }
}
