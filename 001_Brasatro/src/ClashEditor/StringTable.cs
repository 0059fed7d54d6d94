/*
 * Declares an attribute whose constructor takes one string and discards it, and StringTable, whose
 * internal static fields each hold a ResourceStrings entry that is looked up by number when the
 * class is initialized.
 */
using System;

namespace ClashEditor
{
    public class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(String str) { }
    }

    class StringTable
    {
        /// <summary>
        /// All fourteen lookups run together in the static initializer, so a
        /// ResourceStrings.GetString that throws surfaces as a TypeInitializationException on first
        /// use of any field.
        /// </summary>
        internal static String ResourceText01 = ResourceStrings.GetString(18179);
        internal static String ResourceText02 = ResourceStrings.GetString(18311);
        internal static String ResourceText03 = ResourceStrings.GetString(18380);
        internal static String ResourceText04 = ResourceStrings.GetString(18662);
        internal static String ResourceText05 = ResourceStrings.GetString(18693);
        internal static String ResourceText06 = ResourceStrings.GetString(18752);
        internal static String ResourceText07 = ResourceStrings.GetString(18823);
        internal static String ResourceText08 = ResourceStrings.GetString(17444);
        internal static String ResourceText09 = ResourceStrings.GetString(18836);
        internal static String ResourceText10 = ResourceStrings.GetString(18847);
        internal static String ResourceText11 = ResourceStrings.GetString(18910);
        internal static String ResourceText12 = ResourceStrings.GetString(18983);
        internal static String ResourceText13 = ResourceStrings.GetString(18992);
        internal static String ResourceText14 = ResourceStrings.GetString(19053);
    }
}
