/*
 * Keeps license records in a typed collection built on CollectionBase's untyped List, with
 * indexers by position and by host assembly name, lookups that filter by host assembly or by
 * validation key plus host assembly, and add and remove operations that raise per-record events.
 * The LINQ queries run over the IEnumerable<LicenseObject> implementation, so they visit records
 * in index order. Each lookup builds a new ObservableCollection on every call: empty when nothing
 * matches, null when a NullReferenceException is raised during the search. DoesLicenseExist is
 * built on ReadLicenseData, so both apply the same matching rule.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using System.Windows;
using System.CodeDom;
using Brasatro.Talsavio.Licensing.Licensevalidation.Storage.Events;

namespace Brasatro.Talsavio.Licensing.Licensevalidation.Storage
{
    [Serializable]
    public class LicenseObjectCollection : CollectionBase , IEnumerable<LicenseObject>, INotifyPropertyChanged
    {

        #region members

        #region property changed
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Collection Changed
        public event LicenseObjectEventHandler OnLicenseObjectAdded;
        public event LicenseObjectEventHandler OnLicenseObjectRemoved;
        public event LicenseObjectEventHandler OnLicenseObjectsCleared;
        public event LicenseObjectEventHandler OnLicenseObjectEdited;
        #endregion

        #endregion

        #region public methods

        #region Inline
        [XmlIgnore]
        public bool HasData
        {
            get
            {
                try
                {
                    return (Count > 0);
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Yields records one at a time through the typed indexer, so every item is cast to
        /// LicenseObject; Count is re-read on each step.
        /// </summary>
        IEnumerator<LicenseObject> IEnumerable<LicenseObject>.GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                LicenseObject oCurrent = this[i];
                yield return oCurrent;
            }

        }
        #endregion

        public ObservableCollection<LicenseObject> GetLicenceObject(string sHostAssembly)
        {
            try
            {
                // The query is deferred, so Count() runs the filter once and the
                // ObservableCollection constructor runs it again. The match is ordinal,
                // case-sensitive string equality.
                var Results = this.AsEnumerable().Where<LicenseObject>(obj => (obj.HostAssembly == sHostAssembly ));
                if (Results.Count() == 0)
                {
                    return new ObservableCollection<LicenseObject>();
                }
                else
                {
                    return new ObservableCollection<LicenseObject>(Results);
                }
            }
            catch (NullReferenceException)
            {
                // Callers must handle a null result as well as an empty one.
                return null;
            }
        }
        public ObservableCollection<LicenseObject> ReadLicenseData(string sValidationKey, Assembly _asHostAssembly)
        {
            try
            {
                // The host is matched by the file name of its Location without extension; for
                // example, an assembly at C:\app\Foo.dll matches records whose HostAssembly is
                // "Foo". The lambda touches _asHostAssembly only when a record is tested, so with
                // an empty collection a null assembly still yields an empty result rather than
                // null.
                var Results = this.AsEnumerable().Where<LicenseObject>(obj => (obj.ValidationKey == sValidationKey && obj.HostAssembly == System.IO.Path.GetFileNameWithoutExtension(_asHostAssembly.Location)));
                if (Results.Count() == 0)
                {
                    return new ObservableCollection<LicenseObject>();
                }
                else
                {
                    return new ObservableCollection<LicenseObject>(Results);
                }
            }
            catch (NullReferenceException)
            {
                return null;
            }
        }
        /// <summary>
        /// True when a record with the same validation key and host assembly (the host's file name without
        /// extension) is already in the collection.
        /// </summary>
        public bool DoesLicenseExist(string sValidationKey, Assembly _asHostAssembly, LicenseObject _oLicenseObject)
        {
            var Results = ReadLicenseData(sValidationKey, _asHostAssembly);
            // A null result from a caught exception counts as no match.
            return Results != null && Results.Count > 0;
        }
        /// <summary>
        /// Method to add a license object to the collection
        /// </summary>
        /// <param name="_NewObject"></param> the object to add
        public void Add(LicenseObject _NewObject)
        {
            // List.Add goes through CollectionBase's validate and insert hooks before the record
            // is stored. The event fires only after the record is in the list, and its arguments
            // come from the default constructor.
            int indx = List.Add(_NewObject);
            if (OnLicenseObjectAdded != null)
            {
                LicenseObjectEventArgs e = new LicenseObjectEventArgs();
                OnLicenseObjectAdded(this, e);
            }
        }

        /// <summary>
        /// Method to remove all objects from the collection
        /// </summary>
        public void RemoveAll()
        {
            try
            {
                // Removal works from a snapshot array because removing from List while enumerating
                // List itself would break the enumeration. An empty collection gives a zero-length
                // array and raises no events.
                Array arytemp = Array.CreateInstance(typeof(LicenseObject), List.Count);
                List.CopyTo(arytemp, 0);
                foreach (LicenseObject oActual in arytemp)
                {
                    // Remove takes out the first equal entry, so each duplicate in the snapshot
                    // removes one copy. Because the catch below is empty, an exception from a
                    // handler ends the loop silently and leaves the remaining records in place.
                    List.Remove(oActual);
                    if (OnLicenseObjectRemoved != null)
                    {
                        LicenseObjectEventArgs e = new LicenseObjectEventArgs();
                        OnLicenseObjectRemoved(this, e);
                    }
                }
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Method to remove an object from the collection
        /// </summary>
        /// <param name="_RemObject"></param> the object to remove
        public void  Remove(LicenseObject _RemObject)
        {
            try
            {
                // CollectionBase's Remove throws ArgumentException when the record is absent, so
                // the event is skipped and only the message is written to the console.
                List.Remove(_RemObject);
                if (OnLicenseObjectRemoved != null)
                {
                    LicenseObjectEventArgs e = new LicenseObjectEventArgs();
                    OnLicenseObjectRemoved(this, e);
                }
            }
            catch (Exception e)
            {
                Console.Write(e.Message);
            }
        }

        #endregion
        #region properties
        /// <summary>
        /// Property to return the license object based on its index in the collection
        /// </summary>
        /// <param name="iIndex"></param> index of the license object in the collection
        public LicenseObject this[int iIndex]
        {
            get
            {
                // An index outside 0 to Count - 1 throws ArgumentOutOfRangeException from the
                // underlying list.
                return (LicenseObject)List[iIndex];
            }
        }

        /// <summary>
        /// Property to return the first license object for the specified host assembly
        /// </summary>
        /// <param name="sValue"></param> the host assembly name
        public LicenseObject this[string sValue]
        {
            get
            {
                int iIndex = 0;
                // A linear scan that returns the earliest match in insertion order, or null. For
                // example, with HostAssembly values "A", "B", "A", this["A"] returns the record at
                // index 0.
                while (iIndex < List.Count)
                {
                    LicenseObject oTemp = (LicenseObject)List[iIndex];
                    if (oTemp.HostAssembly == sValue)
                    {
                        return oTemp;
                    }
                    iIndex = iIndex + 1;
                }
                return null;
            }
        }

        #endregion
    }
}
