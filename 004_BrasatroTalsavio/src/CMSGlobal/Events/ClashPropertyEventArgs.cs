/*
 * Carries the state of a clash test or result from an event sender to its handlers: file names,
 * selected indices, statuses, highlight settings, license state and an optional data stream. Every
 * property is a plain field wrapper with no validation, so the sender chooses which members to
 * fill. A handler must know which members a given event uses, and anything left unset keeps its
 * type's default value.
 */
using System;
using System.IO;
using System.Windows.Media;

using Brasatro.Talsavio.CMSGlobal.ClashReports;

namespace Brasatro.Talsavio.CMSGlobal.Events
{
    public class ClashPropertyEventArgs : EventArgs
    {
        /// <summary>
        /// Fills nothing in, so the strings, Value and ClashTestData start null, the bools false,
        /// both indices 0 and HighlightColor as the all-zero default(Color).
        /// </summary>
        public ClashPropertyEventArgs()
        {

        }

        private string _ClashTestFile;
        public string ClashTestFile
        {
            get { return _ClashTestFile; }
            set { _ClashTestFile = value; }
        }

        private Comments _Comments;
        public Comments Comments
        {
            get { return _Comments; }
            set { _Comments = value; }
        }

        private FilterStatus _FilterStatus;
        public FilterStatus FilterStatus
        {
            get { return _FilterStatus; }
            set { _FilterStatus = value; }
        }

        private string _ClashType;
        public string ClashType
        {
            get { return _ClashType; }
            set { _ClashType = value; }
        }

        private string _ClashName;
        public string ClashName
        {
            get { return _ClashName; }
            set { _ClashName = value; }
        }

        private bool _ClashObjectsInModel;
        public bool ClashObjectsInModel
        {
            get { return _ClashObjectsInModel; }
            set { _ClashObjectsInModel = value; }
        }

        private string _EntityHandle;
        public string EntityHandle
        {
            get { return _EntityHandle; }
            set { _EntityHandle = value; }
        }

        private Point3D _Point;
        public Point3D Point
        {
            get { return _Point; }
            set { _Point = value; }
        }

        private string _XRefFile;
        public string XRefFile
        {
            get { return _XRefFile; }
            set { _XRefFile = value; }
        }

        /// <summary>
        /// Typed as object, so a handler must cast it to whatever the sender stored, and it is null
        /// when unset.
        /// </summary>
        private object _Value;
        public object Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        private string _XrefPath;
        public string XrefPath
        {
            get { return _XrefPath; }
            set { _XrefPath = value; }
        }

        private Color _HighlightColor;
        public Color HighlightColor
        {
            get { return _HighlightColor; }
            set { _HighlightColor = value; }
        }

        /// <summary>
        /// Paired with ClashName so one event can carry a name from before and after a change; the
        /// class neither compares nor links the two.
        /// </summary>
        private string _PreviousClashName;
        public string PreviousClashName
        {
            get { return _PreviousClashName; }
            set { _PreviousClashName = value; }
        }

        /// <summary>
        /// A plain flag beside HighlightColor; nothing here ties the two, so the handler decides
        /// how they combine.
        /// </summary>
        private bool _OverrideHighlightColor;
        public bool OverrideHighlightColor
        {
            get { return _OverrideHighlightColor; }
            set { _OverrideHighlightColor = value; }
        }

        /// <summary>
        /// Both indices default to 0, which is also the first entry, so an unset index cannot be
        /// told from a selection of the first item.
        /// </summary>
        private int _SelectedClashTestIndex;
        public int SelectedClashTestIndex
        {
            get { return _SelectedClashTestIndex; }
            set { _SelectedClashTestIndex = value; }
        }

        private int _SelectedResultIndex;
        public int SelectedResultIndex
        {
            get { return _SelectedResultIndex; }
            set { _SelectedResultIndex = value; }
        }

        private bool _IsLicenseValid;
        public bool IsLicenseValid
        {
            get { return _IsLicenseValid; }
            set { _IsLicenseValid = value; }
        }

        private string _LicenseStatus;
        public string LicenseStatus
        {
            get { return _LicenseStatus; }
            set { _LicenseStatus = value; }
        }

        /// <summary>
        /// Holds only the reference: the class never opens, rewinds or disposes the stream, so its
        /// position and lifetime stay with the code that sets it.
        /// </summary>
        private Stream _ClashTestData;
        public Stream ClashTestData
        {
            get { return _ClashTestData; }
            set { _ClashTestData = value; }
        }

        private Status _ResultStatus;
        public Status ResultStatus
        {
            get { return _ResultStatus; }
            set { _ResultStatus = value; }
        }

        /// <summary>
        /// With ResultStatus this lets a handler see a status change; both start at the Status
        /// type's default value.
        /// </summary>
        private Status _PreviousResultStatus;
        public Status PreviousResultStatus
        {
            get { return _PreviousResultStatus; }
            set { _PreviousResultStatus = value; }
        }

        private bool _IsStatusValid;
        public bool IsStatusValid
        {
            get { return _IsStatusValid; }
            set { _IsStatusValid = value; }
        }
    }
}
