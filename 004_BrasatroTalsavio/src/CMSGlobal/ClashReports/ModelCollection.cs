using System.Collections.Generic;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    /// <summary>
    /// The clash tests of each model opened, by model file name.
    /// </summary>
    public class ModelCollection : List<ClashTestCollection>
    {
        public string ActiveModelName { get; set; }

        public ClashTestCollection this[string sModelName]
        {
            get { return Find(m => m.ActiveModelName == sModelName); }
        }
    }
}
