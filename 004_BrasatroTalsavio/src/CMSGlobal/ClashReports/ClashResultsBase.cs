using System.Collections.Generic;
using System.Xml;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    /// <summary>
    /// Base of a list of clash results, with the state its clashes and comments share: the report they were read
    /// from and the paths to a clash in it. The paths take the clash name in their {0} slot.
    /// </summary>
    public abstract class ClashResultsBase : List<ClashResult>
    {
        /// <summary>
        /// The clash report opened last.
        /// </summary>
        public static XmlDocument XmlClashDocument = new XmlDocument();
        public static bool SaveRequired;
        public static string CallingProgram;

        /// <summary>
        /// Drawing units per report unit.
        /// </summary>
        public static double ModelConversionFactor = 1.0;

        public static string S_SCLASHRESULT = "//clashresult[@name='{0}']";
        public static string C_SCLASHCOMMENTSNODEPATH = S_SCLASHRESULT + "/comments";
        public static string C_SCOBJECTSNODEPATH = S_SCLASHRESULT + "/clashobjects";
    }
}
