/*
 * Collection of DisciplineObject entries that starts empty or with one blank entry, and can return
 * a new collection holding just the entries that share a given code, sorted by name.
 */
using System.Linq;
using System;
using System.Linq;
namespace Brasatro.Talsavio.CMSGlobal.Configuration
{
    /// <summary>
    /// Strongly typed collection of DisciplineObject.
    /// </summary>
    [System.Xml.Serialization.XmlInclude(typeof(DisciplineObject))]
    [Serializable()]
    public class DisciplineObjectCollection : DisciplineObjectCollectionBase
    {
        public DisciplineObjectCollection()
        {
        }

        /// <summary>
        /// Adds one new DisciplineObject whatever value is passed, so the collection starts with a
        /// single blank entry.
        /// </summary>
        public DisciplineObjectCollection(bool AddNewObject)
        {
            Add(new DisciplineObject());
        }

        public DisciplineObjectCollection DisciplineCodes(string sDisciplineCode)
        {
            try
            {
                // The query is deferred, so Count() and the foreach below each run the filter and
                // sort.
                var selection = (from scmd in this.AsEnumerable()
                                 where scmd.Code == sDisciplineCode
                                 orderby scmd.Name
                                 select scmd);
                if (selection.Count() == 0)
                {
                    // No match returns null rather than an empty collection, because this throw
                    // lands in the catch below; a NullReferenceException raised while filtering,
                    // such as from a null entry, also ends in null.
                    throw new NullReferenceException();
                }
                var collection = new DisciplineObjectCollection();
                foreach (DisciplineObject scmd in selection)
                {
                    collection.List.Add(scmd);
                }
                return collection;
            }
            catch (NullReferenceException)
            {
                return null;
            }
        }
    }
}
