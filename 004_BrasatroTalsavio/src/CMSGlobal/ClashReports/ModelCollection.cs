using System.Collections.Generic;
using Brasatro.Talsavio.CMSGlobal.Events;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    /// <summary>
    /// The clash tests of each model opened, by model file name.
    /// </summary>
    public class ModelCollection : List<ClashTestCollection>
    {
        private string activeModelName;

        /// <summary>
        /// Raised when another model becomes the active one; PreviousModel names the model left.
        /// </summary>
        public event ModelCollectionEventHandler OnModelLoaded;

        public string ActiveModelName
        {
            get { return activeModelName; }
            set
            {
                if (value == activeModelName) { return; }
                ModelCollectionEventArgs e = new ModelCollectionEventArgs { PreviousModel = activeModelName };
                activeModelName = value;
                OnModelLoaded?.Invoke(this, e);
            }
        }

        public ClashTestCollection this[string sModelName]
        {
            get { return Find(m => m.ActiveModelName == sModelName); }
        }
    }
}
