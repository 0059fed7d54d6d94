/*
 * Wraps property descriptors of a clash result for a property grid. ClashResultDescriptor passes
 * every value, type, read-only and reset call straight to the descriptor it wraps. Only its
 * Description differs, showing the given path when the xref flag parses as true.
 */
using System;
using System.ComponentModel;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports.Converters
{
    public class ClashResultConverter : ExpandableObjectConverter
    {
    }

    /// <summary>
    /// Wraps a property of a clash result for the property grid. A property of a clash member that lies in an xref
    /// shows the xref's path as its description.
    /// </summary>
    public class ClashResultDescriptor : PropertyDescriptor
    {
        private readonly PropertyDescriptor parent;
        private readonly bool isXref;
        private readonly string path;

        /// <summary>
        /// Builds a descriptor that is not an xref: passing bool.FalseString makes Description fall
        /// back to the wrapped descriptor's own.
        /// </summary>
        public ClashResultDescriptor(PropertyDescriptor parent, ClashResult clash)
            : this(parent, clash, bool.FalseString, null)
        {
        }

        public ClashResultDescriptor(PropertyDescriptor parent, ClashResult clash, string isXref, string path)
            : base(parent)
        {
            this.parent = parent;
            // bool.Parse accepts "True" or "False" in any letter case. Any other text throws, and
            // so does null, so callers pass bool.TrueString or bool.FalseString.
            this.isXref = bool.Parse(isXref);
            this.path = path;
        }

        /// <summary>
        /// The only member that differs from the wrapped descriptor: for an xref it shows the path
        /// it was given.
        /// </summary>
        public override string Description => isXref ? path : parent.Description;
        public override Type ComponentType => parent.ComponentType;
        public override bool IsReadOnly => parent.IsReadOnly;
        public override Type PropertyType => parent.PropertyType;
        public override bool CanResetValue(object component) => parent.CanResetValue(component);
        public override object GetValue(object component) => parent.GetValue(component);
        public override void ResetValue(object component) => parent.ResetValue(component);
        public override void SetValue(object component, object value) => parent.SetValue(component, value);
        public override bool ShouldSerializeValue(object component) => parent.ShouldSerializeValue(component);
    }
}
