/*
 * Collects XPath expressions used to locate clash report nodes. Each begins with //, so it matches
 * at any depth in the document, and the longer ones also fix the chain of parent elements.
 */
namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    public static class XMLPathConstants
    {
        
        public static string S_SCLASHSUMMARY = "//summary";
        public static string S_SCLASHRESULTS = "//clashresults";
        public static string S_SCLASHRESULT = "//clashresult";
      
        public static string C_SCLASHCOMMENTSNODEPATH = "//clashresults/resultcoords/comments";
        public static string C_SCLASHCOMMENTNODEPATH = "//clashresults/resultcoords/comments/comment";
        public static string C_SCOBJECTSNODEPATH = "//clashresults/resultcoords/clashpoint/clashobjects";
        public static string C_SCOMMENTNODEPATH = "//clashresults/comments";
        public static string C_SEXISTINGCOMMENTNODEPATH = "//clashresults/comments/comment";
    }
}
