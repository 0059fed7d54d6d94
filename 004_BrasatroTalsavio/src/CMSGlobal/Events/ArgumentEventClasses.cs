/*
 * Argument objects passed with clash-report, model-collection and report-viewer events. Each class
 * is a plain bag of get/set properties with no validation, so a handler sees exactly what the
 * raising code assigned. Fields never set stay at their defaults: null for strings and
 * collections, false for ClashObjectsInModel.
 */
using System;
using System.Collections.Specialized;

using Brasatro.Talsavio.CMSGlobal.ClashReports;

namespace Brasatro.Talsavio.CMSGlobal.Events
{
	public class DataObjectEventArgs : EventArgs
	{
		private string clashType;
		private string clashName;
		private bool clashObjectsInModel;
		/// <summary>
		/// StringCollection is a reference type, so the setter keeps the caller's instance rather
		/// than a copy; later edits by either side are visible to both.
		/// </summary>
		private StringCollection entityHandles;
		private StringCollection layers;
		private Point3D point;
		private string xrefFile;
		private object value;
		private string xrefPath;
		private System.Windows.Media.Color highlightColor;
		private string previousClashName;

		public DataObjectEventArgs()
		{
		}

		public string ClashType
		{
			get
			{
				return clashType; 
			}
			set
			{
				clashType = value; 
			}
		}

		public string ClashName
		{
			get
			{
				return clashName; 
			}
			set
			{
				clashName = value; 
			}
		}

		public bool ClashObjectsInModel
		{
			get
			{
				return clashObjectsInModel; 
			}
			set
			{
				clashObjectsInModel = value; 
			}
		}

		public StringCollection EntityHandles
		{
			get
			{
				return entityHandles; 
			}
			set
			{
				entityHandles = value; 
			}
		}

		public StringCollection Layers
		{
			get
			{
				return layers; 
			}
			set
			{
				layers = value; 
			}
		}

		public Point3D Point
		{
			get
			{
				return point; 
			}
			set
			{
				point = value; 
			}
		}

		public string XRefFile
		{
			get
			{
				return xrefFile; 
			}
			set
			{
				xrefFile = value; 
			}
		}


		/// <summary>
		/// Typed as object, so a handler must cast it to whatever type the raiser stored.
		/// </summary>
		public object Value
		{
			get
			{
				return value; 
			}
			set
			{
				// Inside a setter the name value means the incoming argument, so this.value is
				// needed to reach the field; in the getter, plain value refers to the field.
				this.value = value; 
			}
		}

		public string XrefPath
		{
			get
			{
				return xrefPath; 
			}
			set
			{
				xrefPath = value; 
			}
		}

		public System.Windows.Media.Color HighlightColor
		{
			get
			{
				return highlightColor; 
			}
			set
			{
				highlightColor = value; 
			}
		}

		public string PreviousClashName
		{
			get
			{
				return previousClashName; 
			}
			
			set
			{
				previousClashName = value; 
			}
		}
	}

	public class ModelCollectionEventArgs : EventArgs
	{
		private string previousModel;

		public ModelCollectionEventArgs()
		{
		}

		public string PreviousModel
		{
			get
			{
				return previousModel; 
			}
			set
			{
				previousModel = value; 
			}
		}
	}

	/// <summary>
	/// Carries no data, so handlers learn only that the event occurred.
	/// </summary>
	public class ReportingEventArgs : EventArgs
	{
		public ReportingEventArgs()
		{
		}
	}

	public class ReportViewerEventArgs : EventArgs
	{
		private string clashTestName;
		private ClashResult clashResult;

		public ReportViewerEventArgs()
		{
		}

		public string ClashTestName
		{
			get
			{
				return clashTestName; 
			}
			set
			{
				clashTestName = value; 
			}
		}

		public ClashResult ClashResult
		{
			get
			{
				return clashResult; 
			}
			set
			{
				clashResult = value; 
			}
		}
	}
}
