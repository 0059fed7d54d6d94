using System.Collections;
using Autodesk.AutoCAD.DatabaseServices;
using ClashEditor;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface.Objects
{

    /// <summary>
    /// Class to store the Xref collection per Document
    /// </summary>
    public class XrefCollection : CollectionBase
    {

        /// <summary>
        /// Constructor to just add file name to XrefCollection
        /// </summary>
        /// <param name="fileName">Instance of string, file path name</param>
        internal XrefCollection(string fileName)
        {
            // Every constructor stores exactly one entry. This overload starts it with two empty
            // collections.
            var xrefInfo = new XrefInfo
                                {
                                    FileName = fileName,
                                    TemporaryXrefCollection = new ObjectIdCollection(),
                                    UnloadedXrefCollection = new ObjectIdCollection()
                                };

            List.Add(xrefInfo);
        }

        /// <summary>
        /// Constructor to add all the three parameters - 1. Filename, 2. Temporary Xrefcollection 3. Unloaded XRef collection
        /// </summary>
        /// <param name="fileName">Instance of string, file path name</param>
        /// <param name="temporaryXrefs">Instance of Temporary xrefcollection</param>
        /// <param name="unloadedXrefs">Instance of Unloaded Xrefcollection</param>
        internal XrefCollection(string fileName, ObjectIdCollection temporaryXrefs, ObjectIdCollection unloadedXrefs)
        {
            // The passed collections are stored by reference, so later changes by the caller show
            // up here.
            var xrefInfo = new XrefInfo
                                {
                                    FileName = fileName,
                                    TemporaryXrefCollection = temporaryXrefs,
                                    UnloadedXrefCollection = unloadedXrefs
                                };

            List.Add(xrefInfo);
        }

        internal XrefCollection(XrefInfo xrefInfo)
        {
            List.Add(xrefInfo);
        }

        /// <summary>
        /// No check for duplicate file names is made on any Add.
        /// </summary>
        internal void Add(XrefInfo xrefInfo)
        {
            List.Add(xrefInfo);
        }

        /// <summary>
        /// Method to add the three parameters -  1. Filename, 2. Temporary Xrefcollection 3. Unloaded XRef collection
        /// </summary>
        /// <param name="fileName">Instance of string, file path name</param>
        /// <param name="temporaryXrefs">Instance of Temporary xrefcollection</param>
        /// <param name="unloadedXrefs">Instance of Unloaded Xrefcollection</param>
        internal void Add(string fileName, ObjectIdCollection temporaryXrefs, ObjectIdCollection unloadedXrefs)
        {
            XrefInfo xrefInfo = null;

            xrefInfo = new XrefInfo
                            {
                                FileName = fileName,
                                TemporaryXrefCollection = temporaryXrefs,
                                UnloadedXrefCollection = unloadedXrefs
                            };

            List.Add(xrefInfo);
        }

        /// <summary>
        /// Method to Construct the model from the file path.
        /// </summary>
        /// <param name="fileName">Instance of string, file path name</param>
        internal void Add(string fileName)
        {
            XrefInfo xrefInfo = null;

            xrefInfo = new XrefInfo
                            {
                                FileName = fileName,
                                TemporaryXrefCollection = new ObjectIdCollection(),
                                UnloadedXrefCollection = new ObjectIdCollection()
                            };

            List.Add(xrefInfo);
        }

        /// <summary>
        /// Gets the Xref Collection based on the index
        /// </summary>
        internal XrefInfo this[int index]
        {
            get
            {
                XrefInfo xrefInfo;

                try
                {
                    // An index out of range returns null instead of throwing. The setter below
                    // still throws.
                    xrefInfo = (XrefInfo)List[index];
                }
                catch
                {
                    xrefInfo = null;
                }

                return xrefInfo;
            }

            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Gets the Xref Collection based on the File Name.
        /// </summary>
        internal XrefInfo this[string fileName]
        {
            get
            {
                XrefInfo xrefInfo;

                xrefInfo = null;

                // Linear search using case-sensitive ordinal string equality.
                for (int index = 0; index < List.Count; index++)
                {
                    XrefInfo w = (XrefInfo)List[index];

                    if (w.FileName == fileName)
                    {
                        // The loop does not stop at the first match, so with duplicate names the
                        // last one wins.
                        xrefInfo = w;
                    }
                }

                return xrefInfo;
            }

            set
            {
                // Replaces only the first match. If no entry has this name, nothing is added or
                // changed.
                for (int index = 0; index < List.Count; index++)
                {
                    XrefInfo w = (XrefInfo)List[index];
                    if (w.FileName == fileName)
                    {
                        List[index] = value;
                        return;
                    }
                }
            }
        }
    }
}
