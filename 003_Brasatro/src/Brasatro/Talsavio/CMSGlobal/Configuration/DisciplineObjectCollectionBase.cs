/*
 * Keeps a typed list on top of CollectionBase, with every access going through the non-generic
 * List. CollectionBase's insert and remove hooks subscribe or unsubscribe the item and then
 * announce a change of "Count". After that, each change of an item is passed on as this
 * collection's PropertyChanged, with the item as the sender.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Brasatro.Talsavio.CMSGlobal.Configuration
{
    /// <summary>
    /// A list of configuration items that reports every added or removed item, and every change of an item, as
    /// PropertyChanged (the configuration is saved on it).
    /// </summary>
    [Serializable]
    public abstract class ConfigurationItemCollection<T> : CollectionBase, IEnumerable<T>, INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public T this[int index]
        {
            get { return (T)List[index]; }
            set { List[index] = value; }
        }

        public void Add(T item)
        {
            List.Add(item);
        }

        /// <summary>
        /// LINQ and generic callers use this enumerator, while a foreach on the collection type
        /// uses CollectionBase's non-generic one.
        /// </summary>
        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            foreach (T item in List)
            {
                yield return item;
            }
        }

        protected override void OnInsertComplete(int index, object value)
        {
            Hook(value as INotifyPropertyChanged, true);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            Hook(value as INotifyPropertyChanged, false);
        }

        private void Hook(INotifyPropertyChanged item, bool bAdded)
        {
            if (item != null)
            {
                // Unsubscribing first keeps an item that is inserted twice from forwarding each of
                // its changes twice.
                item.PropertyChanged -= Item_PropertyChanged;
                if (bAdded)
                {
                    item.PropertyChanged += Item_PropertyChanged;
                }
            }
            // This is raised for items that don't notify as well, with the collection as sender,
            // so listeners see every add and remove.
            Item_PropertyChanged(this, new PropertyChangedEventArgs("Count"));
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is passed on unchanged, so handlers can tell an item's change from a
            // change of Count.
            PropertyChanged?.Invoke(sender, e);
        }
    }

    [Serializable]
    public abstract class DisciplineObjectCollectionBase : ConfigurationItemCollection<DisciplineObject>
    {
    }
}
