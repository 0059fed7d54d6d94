using System;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Schema;
using Brasatro.Talsavio.CMSGlobal.Events;


namespace Brasatro.Talsavio.CMSGlobal.Configuration
{
  [Serializable]
  public class DisciplineObject: DisciplineObjectBase
  {
    #region Constructors

    /// <summary>
    /// Constructor for class
    /// </summary>
    public DisciplineObject(): base()
    {
    }

    #endregion

    #region DisciplineFileName
    // This property is retained here for backwards compatibility in code that may use it.

    public string DisciplineFileName
    {
      get { 
        // Drops folder and extension, e.g. FileName "Models\Pipes.nwd" gives "Pipes".
        return Path.GetFileNameWithoutExtension(FileName); 
      }
      // Assigned values are discarded; FileName is unchanged.
      set { 
      } 
    }

    #endregion
  }
}
