using Autodesk.AutoCAD.DatabaseServices;

namespace ClashEditor {
/// <summary>
/// A plain holder with one file name and two lists of ObjectIds. Either list can be null when it
/// was supplied that way.
/// </summary>
internal class XrefInfo
    {

        /// <summary>
        /// Field for holding FileName
        /// </summary>
        private string _fileName;

        /// <summary>
        /// Field for holding TemporaryXrefCollection
        /// </summary>
        private ObjectIdCollection _temporaryXrefCollection;

        /// <summary>
        /// Field for holding UnloadedXrefCollection
        /// </summary>
        private ObjectIdCollection _unloadedXrefCollection;

        /// <summary>
        /// Gets or sets the File Name 
        /// </summary>
        internal string FileName
        {
            get
            {
                return _fileName;
            }

            set
            {
                _fileName = value;
            }
        }

        /// <summary>
        /// Gets or sets the Temporary Xref collection
        /// </summary>
        internal ObjectIdCollection TemporaryXrefCollection
        {
            // Returns the stored instance itself, so callers edit the collection held here.
            get
            {
                return _temporaryXrefCollection;
            }

            set
            {
                _temporaryXrefCollection = value;
            }
        }

        /// <summary>
        /// Gets or sets the Unloaded Xref Collection
        /// </summary>
        internal ObjectIdCollection UnloadedXrefCollection
        {
            get
            {
                return _unloadedXrefCollection;
            }

            set
            {
                _unloadedXrefCollection = value;
            }
        }
    }
}
