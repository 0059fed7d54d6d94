/*
 * Wraps a property descriptor so its display name, description, category, browsability and
 * read-only state can be overridden, or stands for one element of a ClashObjects collection
 * addressed by index. Each override checks which mode is active. When ClashPoints is set, values
 * are read and written through the collection's indexer and the property type is ClashObject.
 * Otherwise reads, writes, resets, serialization checks and change notifications are forwarded to
 * the wrapped descriptor. Text overrides left empty fall back to the name.
 */
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using System;
using System.ComponentModel;
using System.Linq;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports.Converters
{
    public class ClashMemberDescriptor : PropertyDescriptor
    {
        #region Private members

		private string _displayName ;
		private string _description ;
		private string _category ;
		private bool _isReadOnly = false;
        /// <summary>
        /// Null only after the index constructor; members that use it without a null check are
        /// reached only when ClashPoints is null.
        /// </summary>
        readonly PropertyDescriptor _ParentDescriptor;
        private ClashObjects ClashPoints;
        private bool _isBrowsable = true;
        /// <summary>
        /// Stays -1 unless the index constructor sets it together with ClashPoints, so it is used
        /// only when ClashPoints is non-null.
        /// </summary>
        private int ClashPointIndex = -1;
		#endregion

        #region Constructors
		 /// <summary>
		 /// Hides the wrapped property from the grid while keeping its name and value forwarding.
		 /// </summary>
		 public ClashMemberDescriptor(PropertyDescriptor parent):base(parent)
		{
            _ParentDescriptor = parent;
            _isBrowsable = false;
		}

        
		public ClashMemberDescriptor(PropertyDescriptor parent, string displayName): base(parent)
		{
			_displayName = displayName;
			_ParentDescriptor = parent;
            _isBrowsable = true;
		}

        public ClashMemberDescriptor(PropertyDescriptor parent, bool isBrowsable)
            : base(parent)
        {
            _isBrowsable = isBrowsable;
            _ParentDescriptor = parent;
        }
		public ClashMemberDescriptor(PropertyDescriptor parent, string sDisplayName, bool isBrowsable):base(parent)
		{
			_displayName = sDisplayName;
			_isBrowsable = isBrowsable;
			_ParentDescriptor = parent;
		}

        public ClashMemberDescriptor(PropertyDescriptor parent, string sDisplayName, string sDescription,bool isBrowsable):base(parent)
		{
			_displayName = sDisplayName;
			_description = sDescription;
			_isBrowsable = isBrowsable;
			_ParentDescriptor = parent;
		}

        public ClashMemberDescriptor(PropertyDescriptor parent, string sDisplayName, string sDescription, string sCategory,bool isBrowsable) : base(parent)
        {
            _displayName = sDisplayName;
            _description = sDescription;
            _category = sCategory;
            _isBrowsable = isBrowsable;
            // Only this constructor derives read-only state: a display name without the substring
            // Name, such as Item1, makes the property read-only, while Part Name stays writable;
            // the check is case-sensitive.
            _isReadOnly = !sDisplayName.Contains("Name");
            _ParentDescriptor = parent;
        }
        /// <summary>
        /// Named by position, so idx 2 gives "#2". No parent descriptor is assigned: the value is
        /// the collection's item at idx, and browsability keeps its default of true.
        /// </summary>
        public ClashMemberDescriptor(ClashObjects coll, int idx) : base("#" + idx.ToString(), null)
        {
            ClashPoints = coll;
            ClashPointIndex = idx;
            
        }
        #endregion
		#region Class Overrides
		public override bool IsBrowsable
		{
		get
			{
				return _isBrowsable;
			}
		}
		
		public override bool IsReadOnly
        {
            get { return _isReadOnly; }
        }
		/// <summary>
		/// A null or empty override falls back to base.Name, which is the name copied from the
		/// wrapped descriptor, or "#idx" for an indexed element.
		/// </summary>
		public override string DisplayName
        {
            get
            {
				if(string.IsNullOrEmpty(_displayName))
				{
	                return base.Name;
				}
				else
				{
					return _displayName;
				}
					
            }
        }
        public override string Description
        {
            get
            {
				// Falls back to Name, so a description left empty repeats the property name rather
				// than the wrapped descriptor's description.
				if(string.IsNullOrEmpty(_description))
				{
	                return Name;
				}
				else
				{
					return _description;
				}
            }
        }
        public override string Category
        {
            get
            {
				if(string.IsNullOrEmpty(_category))
				{
	                return base.Category;
				}
				else
				{
					return _category;
				}
            }
        }

        public override bool ShouldSerializeValue(object component)
        {

            // Without a wrapped descriptor the value is never reported as needing serialization.
            return _ParentDescriptor != null && _ParentDescriptor.ShouldSerializeValue(component);
        }

        public override void SetValue(object component, object value)
        {
            // The cast requires value to be a ClashObject. In indexed mode the component argument
            // is ignored and the collection captured at construction is written.
            if (ClashPoints != null) ClashPoints[ClashPointIndex] = (ClashObject)value;
            else _ParentDescriptor.SetValue(component, value);

        }

        public override object GetValue(object component)
        {

            return ClashPoints != null ? ClashPoints[ClashPointIndex] : _ParentDescriptor.GetValue(component);
        }

        public override void ResetValue(object component)
        {
            _ParentDescriptor?.ResetValue(component);

        }

        public override bool CanResetValue(object component)
        {
            return _ParentDescriptor != null && _ParentDescriptor.CanResetValue(component);
        }

        /// <summary>
        /// Handlers go to the wrapped descriptor so they fire on its change events; in indexed mode
        /// the base implementation keeps them.
        /// </summary>
        public override void AddValueChanged(object component, System.EventHandler handler)
        {
            if (_ParentDescriptor == null) base.AddValueChanged(component, handler);
            else _ParentDescriptor.AddValueChanged(component, handler);

        }

        public override void RemoveValueChanged(object component, System.EventHandler handler)
        {
            if (_ParentDescriptor == null) base.RemoveValueChanged(component, handler);
            else _ParentDescriptor.RemoveValueChanged(component, handler);
        }

        public override bool SupportsChangeEvents
        {
            get { return _ParentDescriptor != null && _ParentDescriptor.SupportsChangeEvents; }
        }

        public override Type PropertyType
        {
            get { return ClashPoints != null ? typeof(ClashObject) : _ParentDescriptor.PropertyType; }
        }

        public override TypeConverter Converter
        {
            get
            {
                return _ParentDescriptor?.Converter ?? base.Converter;
            }
        }

        public override Type ComponentType
        {
            get
            {
                return ClashPoints != null ? ClashPoints.GetType() : _ParentDescriptor.ComponentType;
            }
        }

        public override PropertyDescriptorCollection GetChildProperties(object instance, System.Attribute[] filter)
        {
            return _ParentDescriptor?.GetChildProperties(instance, filter) ?? base.GetChildProperties(instance, filter);
        }

        public override string Name
        {
            get
            {
                // The wrapped descriptor's name wins over any display name, so lookups by name
                // still match the underlying property.
                return _ParentDescriptor?.Name ?? base.Name;
            }
        }
		#endregion
    }
}
