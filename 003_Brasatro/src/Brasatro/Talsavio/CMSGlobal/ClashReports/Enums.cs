using System.Xml.Serialization;
using System.ComponentModel;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    /// <summary>
    /// Represents the ClashReview status of AutoDesk Navisworks
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// Represents the New AutodDesk Navisworks status
        /// </summary>
        [XmlEnum(Name = "new")]
        New,
        /// <summary>
        /// Represents the Active AutodDesk Navisworks status
        /// </summary>
        [XmlEnum(Name = "active")]
        Active,
        /// <summary>
        /// Represents the Reviewed AutodDesk Navisworks status
        /// </summary>
        [XmlEnum(Name = "reviewed")]
        Reviewed,
        /// <summary>
        /// Represents the Approved AutodDesk Navisworks status
        /// </summary>
        [XmlEnum(Name = "approved")]
        Approved,
        /// <summary>
        /// Represents the Resolved AutodDesk Navisworks status
        /// </summary>
        [ReadOnly(true)]
        [XmlEnum(Name = "resolved")]
        Resolved,
        [XmlEnum(Name = "disabled")]
        Disabled,
        [XmlEnum(Name = "falsepositive")]
        FalsePositive,
        [XmlEnum(Name = "unmanaged")]
        Unmanaged,
        [XmlEnum(Name = "soft")]
        Soft,
        [XmlEnum(Name = "hard")]
        Hard,
        [XmlEnum(Name = "editfail")]
        EditFail,
    }

    /// <summary>
    /// Filter over the clash review states; unlike Status, its members carry no XmlEnum names, so
    /// XML serialization writes them by member name with initial capitals.
    /// </summary>
    public enum FilterStatus
    {
        /// <summary>
        /// None takes the value 0, which is also the default, so every other member sits one above
        /// its Status counterpart (FilterStatus.New is 1, Status.New is 0). Converting between the
        /// two must therefore go by name, not by a numeric cast.
        /// </summary>
        None,
        New,
        Active,
        Reviewed,
        Approved,
        Resolved,
    }

    /// <summary>
    /// Represents the measurement units of AutoDesk Navisworks
    /// </summary>
    public enum Units
    {
        /// <summary>
        /// Units in inches
        /// </summary>
        [XmlEnum("in")]
        IN,
        /// <summary>
        /// Units in feet
        /// </summary>
        [XmlEnum("ft")]
        ft,
        /// <summary>
        /// Units in yards 
        /// </summary>
        [XmlEnum("yd")]
        yd,
        /// <summary>
        /// Units in milimeters
        /// </summary>
        [XmlEnum("mm")]
        mm,
        /// <summary>
        /// Units in centimeters
        /// </summary>
        [XmlEnum("cm")]
        cm,
        /// <summary>
        /// Units in meters 
        /// </summary>
        [XmlEnum("m")]
        m,
    }
}
