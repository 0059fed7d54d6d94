using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Xml.Schema;
using System.Runtime.Serialization;
using Brasatro.Talsavio.CMSGlobal.Events;


namespace Brasatro.Talsavio.CMSGlobal.Configuration
{
  /// <summary>
  /// DisciplineObjectBase is the base class used exclusively for storing and retrieving
  /// configuration data locally, typically in application settings.
  /// It implements both event and method access to the properties and backout
  /// handling for de-serialization of instances of derived classes.
  /// 
  /// Note: This is an abstract class intended for use as a base class and is
  /// thus not fully annotated with XML Attributes. Derived classes must be complete in all regards.
  /// </summary>
  [Serializable]
  public abstract class DisciplineObjectBase : INotifyPropertyChanged, IDeserializationCallback
  {
    #region Events and Associated Members

    #region OnDisciplineNameChanged
    /// <summary>
    /// OnDisciplineNameChanged notifies consuming components when a change is made to the discipline name.
    /// </summary>
    public event DisciplineObjectEventHandler OnDisciplineNameChanged;

    #endregion OnDisciplineNameChanged

    #region OnDisciplineCodeChanged
    /// <summary>
    /// OnDisciplineCodeChanged notifies consuming components when a change is made to the discipline code.
    /// </summary>
    public event DisciplineObjectEventHandler OnDisciplineCodeChanged;

    #endregion OnDisciplineCodeChanged

    #region OnFileNameChanged
    /// <summary>
    /// OnFileNameChanged notifies consuming components when a change is made to the discipline fileName.
    /// </summary>
    public event DisciplineObjectEventHandler OnFileNameChanged;

    #endregion OnFileNameChanged

    #region PropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion PropertyChanged

    #endregion Events and Associated Members


    #region Backing Store

    private string _sName;

    private string _sCode;

    private string _sFileName;

    #endregion Backing Store


    #region Constructors

    /// <summary>
    /// Constructor for class
    /// </summary>
    protected DisciplineObjectBase()
    {
    }

    #endregion Constructors


    #region Properties

    #region Name
    /// <summary>
    /// Accessor/Mutator for XML Element Name
    /// </summary>
    public string Name
    {
      get { return _sName; }
      set
      {
        // The value is stored before any listener runs, and listeners are called even when the new
        // value equals the old one.
        _sName = value;

        if (OnDisciplineNameChanged != null)
        {
          DisciplineObjectEventArgs args = new DisciplineObjectEventArgs();
          args.Name = Name;
          args.Code = Code;
          // Reading FileName here may copy the new name into the file name if it was still empty.
          args.FileName = FileName;

          OnDisciplineNameChanged(this, args);
        }

        // The discipline-specific event always fires before PropertyChanged. Binding listeners
        // receive "DisciplineName" here, not "Name".
        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs("DisciplineName"));
        }
      }
    }

    #endregion

    #region Code
    /// <summary>
    /// Accessor/Mutator for XML Element Code
    /// </summary>
    public string Code
    {
      get { return _sCode; }
      set
      {
        _sCode = value;

        if (OnDisciplineCodeChanged != null)
        {
          DisciplineObjectEventArgs args = new DisciplineObjectEventArgs();
          args.Name = Name;
          args.Code = Code;
          args.FileName = FileName;

          OnDisciplineCodeChanged(this, args);
        }

        if (PropertyChanged != null)
        {
          // Listeners must match on "DisciplineCode", not "Code".
          PropertyChanged(this, new PropertyChangedEventArgs("DisciplineCode"));
        }
      }
    }

    #endregion

    #region FileName
    /// <summary>
    /// Accessor/Mutator for XML Element FileName
    /// </summary>
    public string FileName
    {
      get
      { 
        // An empty or null file name falls back to the current name, and reading it also stores
        // that name. From then on, FileName stays at that value and does not follow later Name
        // changes unless FileName is set again.
        if (string.IsNullOrEmpty(_sFileName))
        {
          _sFileName = _sName;
        }

        return _sFileName; 
      }

      set
      {
        _sFileName = value;

        if (OnFileNameChanged != null)
        {
          DisciplineObjectEventArgs args = new DisciplineObjectEventArgs();
          args.Name = Name;
          args.Code = Code;
          args.FileName = FileName;

          OnFileNameChanged(this, args);
        }

        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs("FileName"));
        }
      }
    }

    #endregion

    #endregion


    #region De-Serialization Support

    /// <summary>
    /// OnDeserialization is the de-serialization backout mechanism.
    /// It's typical use is to make any changes to properties that might be desired after
    /// object construction is complete, but before any attempt is made to use them.
    /// </summary>
    /// <param name="sender"></param>
    public void OnDeserialization(object sender)
    {
      // The getter already falls back to Name, so this only passes when Name is also null or
      // empty. The assignment then raises OnFileNameChanged and PropertyChanged.
      if (string.IsNullOrEmpty(FileName))
      {
        FileName = Name;
      }
    }

    #endregion De-Serialization Support

  }
}
