/*
 * Customizes the property list that a property grid shows for an expandable value. Descriptors
 * named Item1 and Item2 are wrapped in ClashMemberDescriptor instances that keep the parent's
 * display name. Every other descriptor from the base converter passes through unchanged, in the
 * same order.
 */
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports.Converters
{
    public class ClashMemberConverter : ExpandableObjectConverter
    {
        public ClashMemberConverter()
            : base()
        { 
            
        }

        /// <summary>
        /// Returns a read-only collection (the true argument), so callers cannot add or remove
        /// descriptors. Wrapped descriptors are browsable and writable, because the two-argument
        /// constructor leaves read-only at false.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, System.Attribute[] attributes)
        {
            List<PropertyDescriptor> pdc;

            PropertyDescriptorCollection sourceCollection = base.GetProperties(context, value, attributes);
            pdc = new List<PropertyDescriptor>(sourceCollection.Count);
            string compName ;
            // The loop variable uses the base descriptor type, so every descriptor returned by
            // the base converter is accepted.
            foreach (PropertyDescriptor t in sourceCollection)
            {
                compName = t.Name;
                switch (compName)
                {
                    case "Item1":
                        pdc.Add(new ClashMemberDescriptor(t, t.DisplayName));
                        break;
                    case "Item2":
                        pdc.Add(new ClashMemberDescriptor(t, t.DisplayName));
                        break;
                    default:
                        pdc.Add(t);
                        break;

                }
            }
            return new PropertyDescriptorCollection(pdc.ToArray(),true);
        }
    }
}
