/*
 * Holds one field definition (name, description and length) for configuration. The Name setter
 * refuses any name containing a character other than an ASCII letter or digit: it shows a message
 * box and keeps the old value. Equality compares names only. The three events are kept in private
 * delegate fields, and their add and remove accessors update those fields with a lock-free
 * compare-and-swap loop.
 */
using Brasatro.Talsavio.CMSGlobal.Events;
using System.Windows.Forms;

namespace Brasatro.Talsavio.CMSGlobal.Configuration
{
    [System.Serializable()]
    public class FieldObject : System.IEquatable<FieldObject>
    {
        private FieldObjectEventHandler FieldNameChangedEvent;
        /// <summary>
        /// Adds or removes a handler for the FieldObject.Name property changed event
        /// </summary>
        public event FieldObjectEventHandler OnFieldNameChanged
        {
            // Lock-free subscribe: read the current delegate, build a combined one, and store it
            // only if the field still holds the value that was read. Example: A is subscribed and
            // another thread adds B before this swap, so the swap fails, handler becomes A+B, and
            // the next pass stores A+B+C.
            add
            {
                FieldObjectEventHandler handler = FieldNameChangedEvent;
                FieldObjectEventHandler temp1;
                do
                {
                    temp1 = handler;
                    FieldObjectEventHandler temp2 = (FieldObjectEventHandler)System.Delegate.Combine(temp1, value);
                    // CompareExchange returns the field's value from before the call, which equals
                    // temp1 only when the swap took place, and that ends the loop.
                    handler = System.Threading.Interlocked.CompareExchange(ref FieldNameChangedEvent, temp2, temp1);
                }
                while (handler != temp1);
            }
            // Same retry loop as add, but Delegate.Remove drops the last occurrence of value from
            // the invocation list; removing a handler that was never added leaves the list
            // unchanged.
            remove
            {
                FieldObjectEventHandler handler = FieldNameChangedEvent;
                FieldObjectEventHandler temp1;
                do
                {
                    temp1 = handler;
                    FieldObjectEventHandler temp2 = (FieldObjectEventHandler)System.Delegate.Remove(temp1, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref FieldNameChangedEvent, temp2, temp1);
                }
                while (handler != temp1);
            }
        }

        private FieldObjectEventHandler FieldDescChangedEvent;
        /// <summary>
        /// Adds or removes a handler for the FieldObject.Description property changed event
        /// </summary>
        public event FieldObjectEventHandler OnFieldDescriptionChanged
        {
            // Same compare-and-swap subscribe loop as OnFieldNameChanged, applied to the
            // description delegate field.
            add
            {
                FieldObjectEventHandler handler = FieldDescChangedEvent;
                FieldObjectEventHandler temp1;
                do
                {
                    temp1 = handler;
                    FieldObjectEventHandler temp2 = (FieldObjectEventHandler)System.Delegate.Combine(temp1, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref FieldDescChangedEvent, temp2, temp1);
                }
                while (handler != temp1);
            }
            remove
            {
                FieldObjectEventHandler handler = FieldDescChangedEvent;
                FieldObjectEventHandler temp1;
                do
                {
                    temp1 = handler;
                    FieldObjectEventHandler temp2 = (FieldObjectEventHandler)System.Delegate.Remove(temp1, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref FieldDescChangedEvent, temp2, temp1);
                }
                while (handler != temp1);
            }
        }


        /// <summary>
        /// Occurs when any FieldObject property is changed.
        /// </summary>

        private System.ComponentModel.PropertyChangedEventHandler propertyChanged;
        /// <summary>
        /// Adds or removes a handler for the PropertyChanged event
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            // Same compare-and-swap loops as the events above, here guarding propertyChanged.
            add
            {
                System.ComponentModel.PropertyChangedEventHandler handler = propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler temp1;
                do
                {
                    temp1 = handler;
                    System.ComponentModel.PropertyChangedEventHandler temp2 = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Combine(temp1, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, temp2, temp1);
                }
                while (handler != temp1);
            }
            remove
            {
                System.ComponentModel.PropertyChangedEventHandler handler = propertyChanged;
                System.ComponentModel.PropertyChangedEventHandler temp1;
                do
                {
                    temp1 = handler;
                    System.ComponentModel.PropertyChangedEventHandler temp2 = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Remove(temp1, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, temp2, temp1);
                }
                while (handler != temp1);
            }
        }


        /// <summary>
        /// Leaves name and description null and length zero.
        /// </summary>
        public FieldObject()
        {
        }

        /// <summary>
        /// Writes the backing fields directly, so a name passed here skips the character check in
        /// the Name setter and may contain spaces or punctuation.
        /// </summary>
        public FieldObject(string sFieldName, string sDescription, int iLength)
        {
            _sName = sFieldName;
            _sDescription = sDescription;
            _iLength = iLength;

        }

        private string _sName;
        public string Name
        {
            get
            {
                return _sName;
            }
            set
            {
                // Matches any single character that is not an ASCII digit or letter, so one space,
                // underscore or accented letter is enough to reject the value.
                System.Text.RegularExpressions.Regex rg = new System.Text.RegularExpressions.Regex("[^0-9a-zA-Z]");
                // Null and empty values skip the check and are stored, so the name can be cleared.
                if (!string.IsNullOrEmpty(value))
                {
                    if (rg.IsMatch(value))
                    {
                        // Shows a modal dialog, then returns without storing, so the previous name
                        // stays and the caller gets no exception. Example: setting "Cust_ID" shows
                        // the message and Name keeps its old value.
                        MessageBox.Show(value + " is not a valid name.", "FIELD NAME ARE ALLOWED", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                        return;
                    }
                }
                _sName = value;
            }
        }
        private string _sDescription;
        public string Description
        {
            get
            {
                return _sDescription;
            }
            set
            {
                _sDescription = value;
            }
        }
        private int _iLength;
        public int Length
        {
            get
            {
                return _iLength;
            }
            // Any int is stored as given, including zero or negative values.
            set
            {
                _iLength = value;
            }
        }
        public override string ToString()
        {
            string sOut;
            try
            {
                // Concatenating a null name yields an empty string here, so an unnamed field
                // prints "[FieldObject: ]".
                sOut = "[FieldObject: " + _sName + "]";
            }
            catch
            {
                sOut = base.ToString();
            }
            return sOut;
        }
        public bool Equals(FieldObject other)
        {
            bool isequal;
            try
            {
                // Names are compared with ordinal, case-sensitive string equality, while
                // description and length are ignored. Two fields with null names count as equal,
                // and a null other is never equal.
                isequal = other != null && Name == other.Name;
            }
            catch
            {
                isequal = false;
            }
            return isequal;
        }
    }
}
