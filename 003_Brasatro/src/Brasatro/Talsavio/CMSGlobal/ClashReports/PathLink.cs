/*
 * Holds the node strings of a Navisworks pathlink element, serialized as repeated node elements,
 * and derives a model file name from them. FileName scans the entries in order and returns the
 * name without extension of the first entry that mentions an .nwd or .nwf file, or an empty string
 * if none does.
 */
using System;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.IO;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    /// <summary>
    /// Elemento pathlink de Navisworks, 
    /// </summary>
    [Serializable]
    [XmlType("pathlink")]
    [XmlRoot("pathlink")]
    public class PathLink
    {
        string[] sNode;
        /// <summary>
        /// Default constructor
        /// </summary>
        public PathLink()
        {
            // The five slots start out null, and Regex.IsMatch throws ArgumentNullException on
            // null input, so FileName fails until every entry it reaches before a match is set.
            NodeValue = new string[5];
        }

        /// <summary>
        /// texto directo del nodo.
        /// </summary>
        [XmlElement("node")]
        public string[] NodeValue { get { return this.sNode; } set { this.sNode = value; } }
        /// <summary>
        /// Nombre del Archivo
        /// </summary>
        public string FileName
        {
            get
            {
                string sResult = string.Empty;
                foreach (string s in this.NodeValue)
                {
                    // The pattern is unanchored and case-insensitive, so "C:\models\Site.NWD"
                    // matches and yields "Site".
                    if (Regex.IsMatch(s, @".*\.nw[df]", RegexOptions.IgnoreCase))
                    {
                        sResult = Path.GetFileNameWithoutExtension(s);
                        break;

                    }
                }
                return sResult;
            }
        }
    }
}
