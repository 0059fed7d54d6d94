/*
 * Holds name/value pairs serialized as smarttag elements and collects them in a
 * CollectionBase-backed list that can be enumerated as typed SmartTag items. Items are added
 * through Add and read through an index that returns null instead of throwing. FilePath searches
 * the list for the tag named FilePath.
 */
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
	[Serializable()]
	[XmlRoot("smarttag")]
    [XmlType("smarttag")]
	public class SmartTag
	{
	    private string name;
		private string value;
		
		public SmartTag()
		{
		}
		

        [XmlElement(ElementName = "name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
		
        [XmlElement(ElementName = "value")]
        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }
	}
	
	[Serializable]
    [XmlRoot("smarttags")]
    [XmlType("smarttags")]
    public class SmartTags : CollectionBase, IEnumerable<SmartTag>
    {

        #region Data member
       

        private SmartTag smarttagMember;

        #endregion

        #region Constructor

        public SmartTags()
        {
        }

        #endregion


        #region SmartTags Class Attributes

		
        /// <summary>
        /// Stores one SmartTag in its own field, separate from the items in the list that Add, the
        /// indexer and the enumerator use.
        /// </summary>
        [XmlArray("smarttags")]
        [XmlArrayItem("smarttag")]
        public SmartTag SmartTag
        {
            get { return smarttagMember; }
            set { smarttagMember = value;}
        }

        #endregion

        #region Methods

        public void Add(SmartTag _SmartTag)
        {
            this.List.Add(_SmartTag);
        }

		public string FilePath{
			get{
				// Returns the directory part of the first tag named FilePath, so
				// "C:\Data\report.xml" gives "C:\Data". With no such tag, or if GetDirectoryName
				// throws on the value, the result is an empty string.
				string retVal = string.Empty;
				try
				{
					foreach(SmartTag st in this)
					{
						if(st.Name == "FilePath")
						{
							retVal = Path.GetDirectoryName(st.Value);
							break;
						}
					}
				}catch
				{}
				return retVal;
			}
		}
        #endregion

        #region Properties
       
        #endregion

        #region Indexers

        public SmartTag this[int index]
        {
            get
            {
                SmartTag retVal;
                try
                {
                    // An out-of-range index throws inside List and is turned into null, so callers
                    // must check the result for null.
                    retVal = (SmartTag)this.List[index];
                }
                catch
                {
                    retVal = null;
                }
                return retVal;
            }
        }

        IEnumerator<SmartTag> IEnumerable<SmartTag>.GetEnumerator()
        {
            foreach (SmartTag st in this.List)
            {
                yield return st;
            }
        }

        #endregion

    }
}
