/*
 * Carries clash test counts and type/status text as XML-serializable fields. The counts become
 * attributes and the texts become child elements of a summary element. xmlData serializes the
 * instance into an in-memory document and returns its summary node, and Equals compares instances
 * by the six counts only.
 */
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
	[System.Serializable]

	[XmlType("summary")]
	[XmlRoot("summary")]
	public class Summary 
	{
		private int total;
		private int actNew;
		private int active;
		private int reviewed;
		private int approved;
		private int resolved;
		private string testtype;
		private string testStatus;
		
		#region Constructor
		public Summary()
		{}
		#endregion
		
		#region Attributes

		[XmlAttribute(AttributeName="total")]
		public int Total
		{
			get { return total; }
			set { total = value; }
		}

		
		
		
		[XmlAttribute(AttributeName="new")]
		public int New
		{
			get { return actNew; }
			set { actNew = value; }
		}

		[XmlAttribute(AttributeName="active")]
		public int Active
		{
			get { return active; }
			set { active = value; }
		}
		
		[XmlAttribute(AttributeName="reviewed")]
		public int Reviewed
		{
			get { return reviewed; }
			set { reviewed = value; }
		}

		[XmlAttribute(AttributeName="approved")]
		public int Approved
		{
			get { return approved; }
			set { approved = value; }
		}

		[XmlAttribute(AttributeName="resolved")]
		public int Resolved
		{
			get { return resolved; }
			set { resolved = value; }
		}
		
        [XmlElement(ElementName="testtype")]
        public string TestType
        {
            get { return testtype; }
            set { testtype = value; }
        }

		[XmlElement(ElementName = "teststatus")]
		public string TestStatus
		{
			get { return testStatus; }
			set { testStatus = value; }
		}

		public XmlNode xmlData
		{
			get
			{
				XmlDocument xDoc = new XmlDocument();
				XmlSerializer xSer = new XmlSerializer(this.GetType());
				System.IO.MemoryStream assMS = new System.IO.MemoryStream();
				
				try
				{
					xSer.Serialize(assMS,this);
					// The stream is rewound before loading because serialization leaves the
					// position at the end.
					assMS.Position=0;
					xDoc.Load(assMS);
					assMS.Close();
				}
				finally
				{
					assMS.Close();
				}
				
				// Must match the root name given by XmlRoot; the same path is held in
				// XMLPathConstants.S_SCLASHSUMMARY.
				return xDoc.SelectSingleNode("//summary");
			}
		}

		#endregion
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			Summary sObj;
			bool retVal;
			// TestType and TestStatus take no part in the comparison. A non-Summary argument fails
			// the cast and a null one fails on member access. Both are caught and fall back to
			// reference equality, which returns false for null.
			try{
				sObj = (Summary)obj;
				retVal = this.Active==sObj.Active && 
					this.Approved==sObj.Approved &&
						this.New== sObj.New &&
							this.Resolved==sObj.Resolved &&
								this.Reviewed ==sObj.Reviewed &&
									this.Total==sObj.Total;
			}
			catch{
				retVal  = base.Equals (obj);
			}
			


			return retVal;
		}
	}
}
