/*
 * Exposes a ConfigurationSettings object to WPF bindings as editable properties and writes each
 * change straight back through its Save(false). Most setters compare against the stored value,
 * assign it, save and then raise PropertyChanged. The format and prefix/suffix setters first
 * record the new value in per-user history lists that the matching History getters read back. A
 * constructor that takes a settings object subscribes to its collection and list events so that
 * edits made inside those collections are saved too. It also carries accordion-style expansion
 * flags, where opening one panel closes its siblings, and a check of a model name against a
 * pattern built from the settings.
 */
namespace Brasatro.Talsavio.CMSGlobal.Controls.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Media;
    using System.Text.RegularExpressions;
    using System.Collections.Specialized;
    using System.Collections;
    using System.Linq;

    using Brasatro.Talsavio.CMSGlobal.Configuration; 
    using System.Windows.Forms; 
    using System.IO; 
    public class ConfigurationDefaultViewModel:INotifyPropertyChanged

    {
        #region Private Data

         /// <summary>
         /// Optional owner; only ShowSelectConfiguration reads it, and it is set only by the
         /// constructor that takes a parent.
         /// </summary>
         private ConfigurationDefaultsViewModel _Parent;
        /// <summary>
        /// The settings every property reads and writes. It stays null when a constructor is given
        /// null or an empty file name, and the null-guarded getters cover that case.
        /// </summary>
        ConfigurationSettings _configSettings;  
        /// <summary>
        /// Raised through OnPropertyChanged; an empty name means every property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Source of the tooltip colour when the model name matches. It is a System.Drawing colour
        /// and is converted to a WPF colour in ToolTipBackgroundColor.
        /// </summary>
        private System.Drawing.Color _ToolTipBackgroundColor;
        /// <summary>
        /// Model name tested by ModelMatchesFormat; only the constructor that takes a model name
        /// sets it.
        /// </summary>
        private string _sNewModelName;
        /// <summary>
        /// This flag and _IsFieldListExpanded exclude each other; see their properties.
        /// </summary>
        private bool _IsDisciplineExpanded;
        private bool _IsFieldListExpanded;
        private bool _IsViewerDefaultsExpanded;
        /// <summary>
        /// This flag, _IsProjectDefaultsExpanded and _IsViewerDefaultsExpanded form a group where
        /// at most one is set to true through the setters.
        /// </summary>
        private bool _IsClashReportDefaultsExpanded=false;
        private bool _IsProjectDefaultsExpanded=false;   
        #endregion 

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigurationDefaultViewModel()
        {
           // Creates settings without subscribing to any of their events, so edits inside
           // collections are not saved automatically from this instance.
           _configSettings=new ConfigurationSettings();
        }
        public ConfigurationDefaultViewModel(string sConfigFileName)
        {
          // With a null or empty name _configSettings stays null, and the guarded getters then
          // return empty strings, null or default colours.
          if(!String.IsNullOrEmpty(sConfigFileName))
             _configSettings=new ConfigurationSettings(sConfigFileName);

          
        }
        /// <summary>
        /// The parameter shares its name with the field, so 'this.' picks the field, and the bare
        /// name in the null-fallback lines is the same object once the field has been assigned.
        /// </summary>
        public ConfigurationDefaultViewModel(ConfigurationSettings _configSettings )
        {
        try
         {
        
        // Returning early leaves _configSettings null and no handlers attached.
        if(_configSettings == null)
                return; 
        this._configSettings=_configSettings;
        // Any add, remove or replace in the settings collection triggers an immediate Save(false).
        this._configSettings.CollectionChanged +=new NotifyCollectionChangedEventHandler(_configSettings_CollectionChanged); 
        // Empty collections are put in place first because attaching a handler to a null
        // collection would throw.
        if(this._configSettings.DisciplineCodes == null)
            _configSettings.DisciplineCodes= new DisciplineObjectCollection(); 
         this._configSettings.DisciplineCodes.PropertyChanged +=new PropertyChangedEventHandler(DisciplineList_PropertyChanged);
        
        
        if(this._configSettings.FieldList == null)
            _configSettings.FieldList= new FieldObjectCollection(); 
       this._configSettings.FieldList.PropertyChanged +=new PropertyChangedEventHandler(FieldList_PropertyChanged);
         
       }
       catch (Exception ex)
         {
             // Any failure during setup is shown to the user in a message box and not rethrown, so
             // the object may be only partly wired.
             MessageBox.Show(ex.ToString());
         }
        }
        /// <summary>
        /// As the single-argument constructor; ModelMatchesFormat checks the model's name.
        /// </summary>
        public ConfigurationDefaultViewModel(ConfigurationSettings _configSettings, string sModelName) : this(_configSettings)
        {
            // Runs after the chained constructor, so the name is stored even when that constructor
            // returned early on null settings.
            _sNewModelName = sModelName;
        }
        public ConfigurationDefaultViewModel(ConfigurationSettings _configSettings , ConfigurationDefaultsViewModel _Parent)
        {
            // Stored before the null check, so ShowSelectConfiguration can reach the parent even
            // when no settings were given.
            this._Parent=_Parent;  
            try
            {
            
            if(_configSettings == null)
            {
                return; 
            }
            else
            {
                // From here the steps match the single-argument constructor: subscribe, fill null
                // lists, then subscribe to list changes so that edits persist.
                this._configSettings=_configSettings;
                this._configSettings.CollectionChanged +=new NotifyCollectionChangedEventHandler(_configSettings_CollectionChanged); 
                if(this._configSettings.DisciplineCodes == null)
                    _configSettings.DisciplineCodes= new DisciplineObjectCollection(); 
                 this._configSettings.DisciplineCodes.PropertyChanged +=new PropertyChangedEventHandler(DisciplineList_PropertyChanged);

            if(this._configSettings.FieldList == null)
            {
                _configSettings.FieldList= new FieldObjectCollection(); 
            }
            this._configSettings.FieldList.PropertyChanged +=new PropertyChangedEventHandler(FieldList_PropertyChanged);
       }
       }
       catch (Exception ex)
         {
             MessageBox.Show(ex.ToString());
         }
        }
        #endregion
         /// <summary>
        /// Toggle
        /// </summary>
        public bool IsClashReportDefaultsExpanded
        {
            get
            {
                return _IsClashReportDefaultsExpanded;
            }
            set
            {
                // Only opening closes the siblings; setting false never touches the others. Each
                // sibling is closed through its own setter, which raises its own notification.
                // Because the value it passes is false, the cascade stops after one level.
                if(value==true)
                {
                    if(IsProjectDefaultsExpanded==true)
                    {
                            IsProjectDefaultsExpanded=false; 
                    }
                    if(IsViewerDefaultsExpanded==true)
                    {
                            IsViewerDefaultsExpanded=false;
                    
                    }
                    
                }
                // Stored after the siblings are closed, so listeners that see this change find the
                // others already collapsed.
                _IsClashReportDefaultsExpanded= value;
                OnPropertyChanged("IsClashReportDefaultsExpanded");
            }
        }
        /// <summary>
        /// Toggle
        /// </summary>
        public bool IsProjectDefaultsExpanded
        {
            get
            {
                return _IsProjectDefaultsExpanded;
            }
            set
            {
                // Same rule as IsClashReportDefaultsExpanded: opening this panel collapses the
                // clash-report and viewer panels first.
                if(value==true)
                {
                    if(IsClashReportDefaultsExpanded==true)
                    {
                            IsClashReportDefaultsExpanded=false; 
                    }
                      if(IsViewerDefaultsExpanded==true)
                    {
                            IsViewerDefaultsExpanded=false;
                    
                    }
                }
             _IsProjectDefaultsExpanded= value;
                OnPropertyChanged("IsProjectDefaultsExpanded");
            }
        }
        /// <summary>
        /// Toggle
        /// </summary>
        public bool IsViewerDefaultsExpanded
        {
            get
            {
                return _IsViewerDefaultsExpanded;
            }
            set
            {
                // Opening the viewer panel collapses the project and clash-report panels in the
                // same way.
                if(value==true)
                {
                    if(IsProjectDefaultsExpanded==true)
                    {
                            IsProjectDefaultsExpanded=false; 
                    }
                      if(IsClashReportDefaultsExpanded==true)
                    {
                            IsClashReportDefaultsExpanded=false;
                    
                    }
                }
                _IsViewerDefaultsExpanded= value;
                OnPropertyChanged("IsViewerDefaultsExpanded");
            }
        }
        /// <summary>
        /// Read-only and computed on each read: true when AreaFormat is not null or empty. Setting
        /// AreaFormat raises only "AreaFormat".
        /// </summary>
        public bool UseArea
        {
            get
            {
                return !String.IsNullOrEmpty(this.AreaFormat);  
            }
        }
        public bool ShowSelectConfiguration
        {
            get
            {
                bool bSS = false; 
                try
                {
                    // The catch returns false when _Parent is null, which is the case for every
                    // constructor except the one that takes a parent, and also when the parent's
                    // getter throws.
                    bSS = _Parent.ShowSelectConfiguration;
                }
                catch
                {
                    bSS = false; 
                }
                return bSS; 
            }
        }
        /// <summary>
        /// Used to handle to COn PropertyChanged 
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
         // The null check skips raising when nothing is subscribed.
         if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #region Collection Changed

        private void _configSettings_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
                // These three handlers save on every change notification from the settings
                // collection or its discipline and field lists, so each edit is written at once.
                this._configSettings.Save(false); 
        }
        private void FieldList_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
                this._configSettings.Save(false);  
        }
        private void DisciplineList_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
                this._configSettings.Save(false);  
        }

        #endregion

        #region Validation

        /// <summary>
        /// Shows red while the model name does not match the format. Otherwise the stored ARGB
        /// components are copied into a WPF colour; the brush built around it gives back that same
        /// colour.
        /// </summary>
        public System.Windows.Media.Color ToolTipBackgroundColor
        {
        get
        {
            if(this.ModelMatchesFormat)
            {
                return new SolidColorBrush(System.Windows.Media.Color.FromArgb(this._ToolTipBackgroundColor.A,this._ToolTipBackgroundColor.R,this._ToolTipBackgroundColor.G,this._ToolTipBackgroundColor.B
                    )).Color;
            }
            else
            {
               return  Colors.Red ;
            }
        }
        }
        /// <summary>
        /// Builds a regex from ModelNameFormat and tests _sNewModelName against it. It returns
        /// false when either string is null or empty.
        /// </summary>
        public bool ModelMatchesFormat
        {
        get
        {
         string area = string.Empty;
         string sdisc = string.Empty;
         string replace = string.Empty;
         if(String.IsNullOrEmpty(this.ModelNameFormat))
            return false;
         if(String.IsNullOrEmpty(this._sNewModelName  ))
            return false;
         
         this._configSettings.GetFields(this._sNewModelName);
         // The area value replaces every "_A_" in the format.
         area= this._configSettings.GetArea(this._sNewModelName);
            replace = string.Empty; 
            sdisc = string.Empty;  
            // The assignment inside Contains leaves 'replace' holding the token that was tested
            // last. "_D_" takes the discipline name and otherwise "_C_" takes the discipline code,
            // so a format holding both has only "_D_" replaced. If neither is present, 'replace'
            // ends as "_C_" and sdisc stays empty, so that Replace changes nothing.
            if(this.ModelNameFormat.Contains(replace = "_D_"))
                sdisc = this._configSettings.Discipline(this._sNewModelName,DisciplineReturnType.Name );
            else if(this.ModelNameFormat.Contains(replace = "_C_"))
                sdisc = this._configSettings.Discipline(this._sNewModelName,DisciplineReturnType.Code );
            
         
        
            // Example: format "^P-_D_-_A_" with discipline name "Mech" and area "L1" becomes the
            // pattern "^P-Mech-L1". The name is then tested against it without anchoring beyond
            // what the format itself contains.
            return Regex.IsMatch(this._sNewModelName, (this.ModelNameFormat.Replace(replace,sdisc ).Replace("_A_",area)));
        }
        }

        #endregion

        #region Properties
        public string Name
        {
            get
            {
                  // Directory and extension are dropped, so a FileName of "cfg/Site.xml" gives
                  // "Site".
                  return Path.GetFileNameWithoutExtension(this._configSettings.FileName );
            }
        }
        public string FileName
        {
            get
            {
                // Unlike the other setters, the FileName setter neither saves nor raises a change
                // notification.
                return this._configSettings.FileName;
            }
            set
            {this._configSettings.FileName = value;}
        }
        /// <summary>
        /// Gets or sets the Project Folder where clash files are stored.
        /// </summary>
        public string ProjectFolder
        {
            get
            {
                return this._configSettings.ProjectFolder;
            }
            set
            {
                // Assigning an equal value does nothing. Otherwise the value is saved right away
                // and then announced. The setter uses _configSettings without a null check, so it
                // needs a constructor that set it.
                if(this._configSettings.ProjectFolder!=value)
                { 
                    this._configSettings.ProjectFolder=value;
                    this._configSettings.Save(false); 
                    OnPropertyChanged("ProjectFolder");
                }
            }
        }
        /// <summary>
        /// Gets or sets the folder where clash reports are stored.
        /// </summary>
        public string ClashReportFolder
        {
            get
            {
                return this._configSettings.ClashReportFolder;
            }
            set
            {
                // Same compare, assign, save and notify sequence as ProjectFolder.
                if(this._configSettings.ClashReportFolder!=value)
                { 
                    this._configSettings.ClashReportFolder=value;
                    this._configSettings.Save(false); 
                    OnPropertyChanged("ClashReportFolder");
                }
            }
        }
        public string ClashTestPrefix
        {
            get
            {
                // The getter guards against missing settings; the setter does not.
                if(this._configSettings == null)
                    return string.Empty; 
            return this._configSettings.ClashTestPrefix;
            }
            set
            {  if(this._configSettings.ClashTestPrefix != value)
                {
                        try 
                        {
                            // Before the value is stored, it is appended to the per-user prefix
                            // history if not already present, and the user settings are saved.
                            // Duplicates are not added again, and the history keeps insertion
                            // order.
                            if (Talsavio.CMSGlobal.Properties.Settings.Default.TestNamePrefixHistory == null)
                            {
                                Talsavio.CMSGlobal.Properties.Settings.Default.TestNamePrefixHistory = new StringCollection();
                            }
                            if (Talsavio.CMSGlobal.Properties.Settings.Default.TestNamePrefixHistory.IndexOf(value) == -1)
                            {
                                Talsavio.CMSGlobal.Properties.Settings.Default.TestNamePrefixHistory.Add(value);
                                Talsavio.CMSGlobal.Properties.Settings.Default.Save();
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure while updating the history is only written to the console.
                            // The configuration is still updated below.
                            Console.WriteLine(ex.Message);
                        }



                this._configSettings.ClashTestPrefix = value;
                    this._configSettings.Save(false); 
                    OnPropertyChanged("ClashTestPrefix");
                }
            }
        }
        public string ClashTestSuffix
        {
            get
            {
                if(this._configSettings == null)
                    return string.Empty; 
            return this._configSettings.ClashTestSuffix;
            }
            set
            {
                if(this._configSettings.ClashTestSuffix != value)
                {
                try 
                {
                    // Same history handling as ClashTestPrefix, but using the suffix history.
                    // Failures here are ignored silently.
                    if (Talsavio.CMSGlobal.Properties.Settings.Default.TestNameSuffixHistory == null)
                    {
                        Talsavio.CMSGlobal.Properties.Settings.Default.TestNameSuffixHistory = new StringCollection();
                    }
                    if (Talsavio.CMSGlobal.Properties.Settings.Default.TestNameSuffixHistory.IndexOf(value) == -1)
                    {
                        Talsavio.CMSGlobal.Properties.Settings.Default.TestNameSuffixHistory.Add(value);
                        Talsavio.CMSGlobal.Properties.Settings.Default.Save();
                    }
                }
                catch
                {

                }
                this._configSettings.ClashTestSuffix = value;
                    this._configSettings.Save(false); 
                    OnPropertyChanged("ClashTestSuffix");
                }
            }
        }
        /// <summary>
        /// A '|'-separated list, with optional carriage returns, that DisciplineNames parses.
        /// Changing it raises only "ClashTestNames".
        /// </summary>
        public string ClashTestNames
        {
            get
            {
            return this._configSettings.ClashTestNames;
            }
            set
            {
                if(this._configSettings.ClashTestNames != value)
                {
                    this._configSettings.ClashTestNames = value;
                    this._configSettings.Save(false); 
                    OnPropertyChanged("ClashTestNames");
                }
            }
        }
        public string Delimeter
        {
            get
            {
                if(this._configSettings == null)
                    return string.Empty; 
                return this._configSettings.Delimeter;
            }
            set
            {
                // Same compare, assign, save and notify sequence; the getter returns an empty
                // string when there are no settings.
                if(this._configSettings.Delimeter != value)
                {
                    this._configSettings.Delimeter = value;
                    this._configSettings.Save(false); 
                    OnPropertyChanged("Delimeter");
                }
            }
        }
        public string AreaFormat
        {
            get
            {
                if(this._configSettings == null)
                    return string.Empty; 
                return this._configSettings.AreaFormat;
            }
            set
            {
                
                   // Records new values in AreaFormatHistory, ignoring any errors, before saving.
                   // UseArea follows this value.
                   if(this._configSettings.AreaFormat != value)
                    {
                        try 
                        {
                            if (Talsavio.CMSGlobal.Properties.Settings.Default.AreaFormatHistory == null)
                            {
                                Talsavio.CMSGlobal.Properties.Settings.Default.AreaFormatHistory = new StringCollection();
                            }
                            if (Talsavio.CMSGlobal.Properties.Settings.Default.AreaFormatHistory.IndexOf(value) == -1)
                            {
                                Talsavio.CMSGlobal.Properties.Settings.Default.AreaFormatHistory.Add(value);
                                Talsavio.CMSGlobal.Properties.Settings.Default.Save();
                            }
                        }
                        catch
                        {

                        }

                    this._configSettings.AreaFormat = value;
                        this._configSettings.Save(false); 
                        OnPropertyChanged("AreaFormat");
                   }
                  
            }
        }
        /// <summary>
        /// Gets or sets the format that model names are checked against.
        /// </summary>
        public string ModelNameFormat
        {
         get
            {
                if(this._configSettings == null)
                    return string.Empty;
                return this._configSettings.ModelNameFormat;
            }
            set
            {
                // History update as for the prefix, with errors written to the console.
                // ModelMatchesFormat reads the stored value on each call.
                if(this._configSettings.ModelNameFormat != value)
                {
                try 
                {
                    if (Talsavio.CMSGlobal.Properties.Settings.Default.ModelNameFormatHistory == null)
                    {
                        Talsavio.CMSGlobal.Properties.Settings.Default.ModelNameFormatHistory = new StringCollection();
                    }
                    if (Talsavio.CMSGlobal.Properties.Settings.Default.ModelNameFormatHistory.IndexOf(value) == -1)
                    {
                        Talsavio.CMSGlobal.Properties.Settings.Default.ModelNameFormatHistory.Add(value);
                        Talsavio.CMSGlobal.Properties.Settings.Default.Save();
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                    this._configSettings.ModelNameFormat = value;
                    this._configSettings.Save(false); 
                    OnPropertyChanged("ModelNameFormat");
                }
            }
        }
        public System.Windows.Media.Color ColorObject01
        {
            get
            {
            // Red is the fallback when no settings exist. The setter saves only when the colour
            // actually differs.
            if(this._configSettings == null)
                return Colors.Red;  
            return  this._configSettings.ColorObject01  ;
            }
            set 
                {

                    if(this._configSettings.ColorObject01   != value)
                    {
                    this._configSettings.ColorObject01  = value;
                    this._configSettings.Save(false); 
                    OnPropertyChanged("ColorObject01");
                }
            }
        }

        public System.Windows.Media.Color ColorObject02
        {
            get
            {
                // Green is the fallback when no settings exist.
                if(this._configSettings == null)
                return Colors.  Green; 
                return this._configSettings.ColorObject02; 
            }
            set 
            {
                    if(this._configSettings.ColorObject02 != value)
                    {
                    this._configSettings.ColorObject02 = value;
                    this._configSettings.Save(false); 
                    OnPropertyChanged("ColorObject02");
                }
            }
        }

        public FieldObjectCollection FieldList
        {
            get
            {
                if(this._configSettings == null)
                    return null; 
                return this._configSettings.FieldList;
            }
            set
            {
                // Replacing the list does not move the FieldList_PropertyChanged handler from the
                // constructor onto the new list.
                if(this._configSettings.FieldList != value)
                {
                    this._configSettings.FieldList = value;
                    this._configSettings.Save(false); 
                    OnPropertyChanged("FieldList");
                }
            }

        }

        /// <summary>
        /// Rebuilt on every read from ClashTestNames, so each read returns a new collection.
        /// Entries are split on '|' after carriage returns are removed, sorted, pruned, and then an
        /// empty string is placed first.
        /// </summary>
        public ObservableCollection<String> DisciplineNames
        {
            get
            {
            StringCollection specialties = new StringCollection();
            // The entry lists stay unchanged until the sort on the next line.
            specialties.AddRange(this.ClashTestNames.Replace("\r","").Split('|'));
              
             
              // StringCollection has no Sort of its own, so an ArrayList adapter over it sorts the
              // same storage in place.
              ArrayList.Adapter(specialties).Sort();
              // Removes every entry that starts or ends with another, shorter entry, keeping the
              // shorter one. For example "Mech" and "MechDuct" leave only "Mech". The list is
              // changed while it is being walked, so after a RemoveAt index y is stepped back so
              // the entry that moved into it is still checked.
              for(int x=0; x < specialties.Count; x++) 
              {
                  string s = specialties[x];
                  // Empty entries are never used as the shorter string, since every entry contains
                  // the empty string.
                  if(String.IsNullOrEmpty(s))
                      continue;
                    for(int y=0;y < specialties.Count; y++) 
                    {
                        // Identical duplicates are skipped by this check, so "Mech|Mech" keeps
                        // both copies.
                        if(specialties [y] != s)
                        {
                            // An entry that holds s only in the middle, such as "AMechB" for
                            // "Mech", fails both the StartsWith and EndsWith tests and is kept.
                            if(specialties[y].Contains(s))
                            {
                                if(specialties[y].StartsWith(s))
                                {
                                    if(specialties[y].Length > s .Length )
                                    { 
                                        specialties .RemoveAt (y );
                                        // When the removed entry lay before x, x is moved back so
                                        // it still points at s.
                                        if(y < x) x--;
                                        y--;
                                        // Skips the EndsWith test, because index y now holds a
                                        // different entry.
                                        continue;
                                    }
                                }
                                if(specialties[y].EndsWith (s )) 
                                {
                                    if(specialties[y].Length> s .Length) 
                                    {
                                        specialties.RemoveAt (y );
                                        if(y < x) x--;
                                        y--;
                                      
                                    }
                                }


                            }
                        }
                    }
              }
                // The leading empty string gives bound lists a blank first choice.
                specialties.Insert(0, string.Empty ); 

              return new ObservableCollection<string>(specialties .Cast <string >().ToList ());
            }
        }
        public DisciplineObjectCollection  DisciplineCodes
        {
            get
            {
                if(this._configSettings == null    )
                    return null; 
                return this._configSettings.DisciplineCodes;
            }
            set
            {
                // Along with its own notification it raises DisciplineNames, so bindings read that
                // list again.
                if(this._configSettings.DisciplineCodes != value)
                {
                    this._configSettings.DisciplineCodes = value;
                    this._configSettings.Save(false); 
                    OnPropertyChanged("DisciplineCodes");
                    OnPropertyChanged("DisciplineNames");
                }
            }

        }
        public bool IsFieldListExpanded
        {
            get
            {
                return _IsFieldListExpanded;
            }
            set
            {
                // Opening the field list closes the discipline panel. That setter raises no
                // notification itself, so the change is announced here. The field list's own
                // change is not announced.
                if(value == true)
                {
                    if(this.IsDisciplineExpanded== true)
                    {
                        this.IsDisciplineExpanded = false;
                        OnPropertyChanged("IsDisciplineExpanded");
                    }
                }
                this._IsFieldListExpanded= value;
            }
        }
        
        public bool IsDisciplineExpanded
        {
            get
            {
                return _IsDisciplineExpanded;
            }
            set
            {
                if(value == true)
                {
                    // Mirror of IsFieldListExpanded: it closes the field list and announces that
                    // change, but its own change is not announced.
                    if(this.IsFieldListExpanded == true)
                    {
                        this.IsFieldListExpanded = false;
                        OnPropertyChanged("IsFieldListExpanded");
                    }
                }
                this._IsDisciplineExpanded= value;
            }
        }

        public ObservableCollection<string> TestNamePrefixHistory
        {
        get
        {
                            // A missing history is created empty and saved once. Each read returns
                            // a new copy, so edits to the returned collection do not reach the
                            // stored settings.
                            if (Talsavio.CMSGlobal.Properties.Settings.Default.TestNamePrefixHistory == null)
                            {
                                Talsavio.CMSGlobal.Properties.Settings.Default.TestNamePrefixHistory = new StringCollection();
                                Talsavio.CMSGlobal.Properties.Settings.Default.Save();
                            }
                 return new ObservableCollection <string> (Talsavio.CMSGlobal.Properties.Settings.Default.TestNamePrefixHistory .Cast <string>().ToList()); 
        }
        }
    public ObservableCollection<string> TestNameSuffixHistory
    {
        get
        {
                            // Same create-if-null and copy behaviour for the suffix history.
                            if (Talsavio.CMSGlobal.Properties.Settings.Default.TestNameSuffixHistory == null)
                            {
                                Talsavio.CMSGlobal.Properties.Settings.Default.TestNameSuffixHistory = new StringCollection();
                                Talsavio.CMSGlobal.Properties.Settings.Default.Save();
                            }
                 return new ObservableCollection <string> (Talsavio.CMSGlobal.Properties.Settings.Default.TestNameSuffixHistory .Cast <string>().ToList()); 
        }
        }

     public ObservableCollection<string> AreaFormatHistory
        {
        get
        {
                            // Same create-if-null and copy behaviour for the area-format history.
                            if (Talsavio.CMSGlobal.Properties.Settings.Default.AreaFormatHistory == null)
                            {
                                Talsavio.CMSGlobal.Properties.Settings.Default.AreaFormatHistory = new StringCollection();
                                Talsavio.CMSGlobal.Properties.Settings.Default.Save();
                            }
                 return new ObservableCollection <string> (Talsavio.CMSGlobal.Properties.Settings.Default.AreaFormatHistory .Cast <string>().ToList()); 
        }
        }

        public ObservableCollection<string> ModelNameFormatHistory
        {
        get
        {
                            // Same create-if-null and copy behaviour for the model-name-format
                            // history.
                            if (Talsavio.CMSGlobal.Properties.Settings.Default.ModelNameFormatHistory == null)
                            {
                                Talsavio.CMSGlobal.Properties.Settings.Default.ModelNameFormatHistory = new StringCollection();
                                Talsavio.CMSGlobal.Properties.Settings.Default.Save();
                            }
                 return new ObservableCollection <string> (Talsavio.CMSGlobal.Properties.Settings.Default.ModelNameFormatHistory .Cast <string>().ToList()); 
        }
        }


        #endregion

        #region Functions
         /// <summary>
        /// Opens A configuration from File or Creates A New One.
        /// </summary>
        /// <param name="bOpenFile"></param>
   
        public void OpenSaveConfiguration(bool bOpenFile=true)

        {
         // Settings created here have no event handlers attached. Any exception from opening or
         // saving is caught and dropped, and no notification is raised in that case.
         try
         {
            if(_configSettings == null )
            {
                _configSettings = new ConfigurationSettings();
            }
            this._configSettings.OpenSaveConfiguration(bOpenFile );
            if(bOpenFile)
            {
                // After a file is opened, every property may have changed, so an empty name tells
                // bindings to re-read them all.
                OnPropertyChanged("");
            }
         }
        catch (Exception ex)
        {
           
        }
        }
        public void Save()
        {
                // Requires _configSettings to be set; the same Save(false) call that each setter
                // and handler uses.
                this._configSettings.Save(false);
        }
        public void Refresh()
        {
               // Forces bindings to re-read every property, for example after the settings were
               // changed by other code.
               OnPropertyChanged("");
        }
        #endregion
    }
}
