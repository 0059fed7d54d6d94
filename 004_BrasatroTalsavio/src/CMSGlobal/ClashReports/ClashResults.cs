using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Brasatro.Talsavio.CMSGlobal.Events;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    /// <summary>
    /// The clash results of one clash test, read from and saved to an XML clash report. A report holds clash
    /// results (name and snapshot image href attributes; status, clash point, clash objects and comments elements)
    /// with a summary of the counts per status, either directly or in clashtest elements named by test.
    /// </summary>
    public class ClashResults : ClashResultsBase, INotifyPropertyChanged
    {
        private XmlDocument document;
        private XmlNode testNode;
        private DateTime fileTime;
        private bool isSaving;
        private bool cancelOpen;

        public event PropertyChangedEventHandler PropertyChanged;
        public event ClashPropertiesEventhandler OnOpenStarted;
        public event ClashPropertiesEventhandler OnPercentCompleteChanged;
        public event ClashPropertiesEventhandler OnOpenComplete;

        /// <summary>
        /// The clash test to read from a report that holds several.
        /// </summary>
        public string ClashName { get; set; }
        public string FileName { get; private set; }
        public FilterStatus FilterStatus { get; set; }
        public bool IsBusy { get; private set; }

        public bool IsIsolateClashEnabled
        {
            get { return Count > 0; }
        }

        /// <summary>
        /// Whether any clash has an object in another model, and the files of those models, each once (the xrefs the
        /// AutoCAD plug-in attaches).
        /// </summary>
        public bool HasXrefs
        {
            get { return this.Any(r => r.HasXrefs); }
        }

        public System.Collections.Specialized.StringCollection XrefList
        {
            get
            {
                var files = new System.Collections.Specialized.StringCollection();
                files.AddRange(this.SelectMany(r => r.ClashObjects).Where(o => o.IsXref).Select(o => o.FullPath).Distinct().ToArray());
                return files;
            }
        }

        public bool IsSaving
        {
            get { return isSaving; }
            set
            {
                isSaving = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSaving)));
            }
        }

        public ClashResult this[string sClashName]
        {
            get { return Find(r => r.Name == sClashName); }
        }

        /// <summary>
        /// Reads the clash results of the report. It makes the report the shared XmlClashDocument, so that each
        /// clash reads its comments and objects by name, and it listens to each clash, so that status and comment
        /// changes are written into the report.
        /// </summary>
        public void Open(string sFileName)
        {
            var report = new XmlDocument();
            report.Load(sFileName);
            IsBusy = true;
            cancelOpen = false;
            Clear();
            FileName = sFileName;
            OnOpenStarted?.Invoke(this, new ClashPropertiesEventArgs());
            document = report;
            fileTime = File.GetLastWriteTime(sFileName);
            XmlClashDocument = document;
            string testPath = "//clashtest[@name='" + ClashName + "']";
            testNode = document.SelectSingleNode(testPath);
            S_SCLASHRESULT = (testNode == null ? string.Empty : testPath) + "//clashresult[@name='{0}']";
            C_SCLASHCOMMENTSNODEPATH = S_SCLASHRESULT + "/comments";
            C_SCOBJECTSNODEPATH = S_SCLASHRESULT + "/clashobjects";
            testNode = testNode ?? document.DocumentElement;
            XmlNodeList nodes = testNode.SelectNodes(".//clashresult");
            var pointSerializer = new XmlSerializer(typeof(ClashPoint));
            for (int i = 0; i < nodes.Count && !cancelOpen; i++)
            {
                XmlNode node = nodes[i];
                if (node["comments"] == null)
                {
                    node.AppendChild(document.CreateElement("comments"));
                }
                var result = new ClashResult { Name = node.Attributes["name"].Value };
                result.xmlData = node;
                result.Image = node.Attributes["href"]?.Value;
                Enum.TryParse(node["status"]?.InnerText, true, out result._Status);
                if (node["clashpoint"] != null)
                {
                    result.Location = (ClashPoint)pointSerializer.Deserialize(new XmlNodeReader(node["clashpoint"]));
                }
                ClashCommentsEventhandler writeComments = delegate { WriteComments(result); };
                result.OnClashCommentAdded += writeComments;
                result.OnClashCommentEdited += writeComments;
                result.OnClashCommentRemoved += writeComments;
                result.OnClashCommentIDUpdated += delegate { WriteComments(result); };
                // With a listener, setting ResultStatus writes the status into the report.
                result.OnStatusChanged += delegate { };
                Add(result);
                OnPercentCompleteChanged?.Invoke(this, new ClashPropertiesEventArgs { FractionComplete = (i + 1.0) / nodes.Count, PercentComplete = 100.0 * (i + 1) / nodes.Count });
            }
            IsBusy = false;
            OnOpenComplete?.Invoke(this, new ClashPropertiesEventArgs { IsLoaded = true, HasData = Count > 0, FractionComplete = 1, PercentComplete = 100 });
        }

        public void CancelOpen()
        {
            cancelOpen = true;
        }

        /// <summary>
        /// Whether the report on disk changed since it was opened or saved.
        /// </summary>
        public bool FileContentHasChanged()
        {
            return File.GetLastWriteTime(FileName) != fileTime;
        }

        /// <summary>
        /// Writes the clashes' comments into the report and saves it, to its file or to the working copy in %TEMP%.
        /// </summary>
        public void Save(bool bUpdateSummary, bool bWorkingCopy)
        {
            IsSaving = true;
            try
            {
                ForEach(WriteComments);
                if (bUpdateSummary)
                {
                    UpdateSummary();
                }
                document.Save(bWorkingCopy ? Path.Combine(Environment.GetEnvironmentVariable("TEMP"), Path.GetFileName(FileName)) : FileName);
                if (!bWorkingCopy)
                {
                    fileTime = File.GetLastWriteTime(FileName);
                    SaveRequired = false;
                }
            }
            finally
            {
                IsSaving = false;
            }
        }

        /// <summary>
        /// Writes the count of clashes, in all and per status, into the summary of the report.
        /// </summary>
        public void UpdateSummary()
        {
            var summary = (XmlElement)(testNode.SelectSingleNode("summary") ?? testNode.PrependChild(document.CreateElement("summary")));
            summary.SetAttribute("total", Count.ToString());
            foreach (Status status in new[] { Status.New, Status.Active, Status.Reviewed, Status.Approved, Status.Resolved })
            {
                summary.SetAttribute(status.ToString().ToLower(), this.Count(r => r.ResultStatus == status).ToString());
            }
        }

        /// <summary>
        /// The clashes with an object in the drawing that pass the FilterStatus; their objects in other models are
        /// marked as xrefs.
        /// </summary>
        public ClashResults ClashesByDrawing(string sDrawing)
        {
            ClashResults clashes = Subset(r => InDrawing(r, sDrawing) && HasStatus(r, FilterStatus), false);
            foreach (ClashResult clash in clashes)
            {
                clash.ActiveModel = Path.GetFileName(sDrawing);
                clash.ClashObjects.ForEach(o => o.IsXref = !SameFile(o.Name, sDrawing));
            }
            return clashes;
        }

        public int ClashesByDrawingStatusCount(string sDrawing, FilterStatus status)
        {
            return this.Count(r => InDrawing(r, sDrawing) && HasStatus(r, status));
        }

        /// <summary>
        /// The clashes with an object of this handle; null when there is none.
        /// </summary>
        public ClashResults ClashesByEntityHandle(string sHandle)
        {
            return Subset(r => r.ClashObjects.Any(o => o.EntityHandle == sHandle), true);
        }

        /// <summary>
        /// The clashes between the object of this handle and either the object of the other handle or, for an
        /// xref, an object of the xref file; null when there is none.
        /// </summary>
        public ClashResults ClashesByEntityHandle(string sHandle, string sOther, bool bIsXref)
        {
            return Subset(r => r.ClashObjects.Any(o => o.EntityHandle == sHandle)
                && r.ClashObjects.Any(o => bIsXref ? SameFile(o.Name, sOther) : o.EntityHandle == sOther), true);
        }

        /// <summary>
        /// The clashes with comments added since the report was made; null when there is none.
        /// </summary>
        public ClashResults ClashesWithNewComments()
        {
            return Subset(r => r.HasNewComments, true);
        }

        private ClashResults Subset(Func<ClashResult, bool> match, bool bNullWhenEmpty)
        {
            var subset = new ClashResults { ClashName = ClashName, FileName = FileName, FilterStatus = FilterStatus, document = document, testNode = testNode, fileTime = fileTime };
            subset.AddRange(this.Where(match));
            return bNullWhenEmpty && subset.Count == 0 ? null : subset;
        }

        private static void WriteComments(ClashResult result)
        {
            XmlNode node = result.xmlData["comments"];
            node.ParentNode.ReplaceChild(node.OwnerDocument.ImportNode(result.Comments.xmlData, true), node);
        }

        private static bool InDrawing(ClashResult result, string sDrawing)
        {
            return result.ClashObjects.Any(o => SameFile(o.Name, sDrawing));
        }

        private static bool HasStatus(ClashResult result, FilterStatus status)
        {
            return status == FilterStatus.None || result.ResultStatus.ToString() == status.ToString();
        }

        private static bool SameFile(string sName, string sFile)
        {
            return string.Equals(sName, Path.GetFileName(sFile), StringComparison.OrdinalIgnoreCase);
        }
    }
}
