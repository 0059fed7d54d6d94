using System;

namespace Brasatro.Talsavio.CMSGlobal.Exceptions
{
    /// <summary>
    /// Processing a clash in the host failed; PermanentlyDisable asks to turn the failing feature off.
    /// </summary>
    public class ClashProcessingException : Exception
    {
        public bool PermanentlyDisable { get; set; }
    }

    public class ReportingException : Exception
    {
    }

    /// <summary>
    /// The model has no clash tests.
    /// </summary>
    public class ClashTestException : Exception
    {
    }

    /// <summary>
    /// An object of the clash lies in an xref that the current model does not hold.
    /// </summary>
    public class ClashObjectNotInCurrentModel : Exception
    {
        public ClashObjectNotInCurrentModel(string sClashName, string sXrefFile, string sXrefPath)
            : base(sClashName + ": " + sXrefFile + " (" + sXrefPath + ") is not in the current model.")
        {
            ClashName = sClashName;
            XrefFile = sXrefFile;
            XrefPath = sXrefPath;
        }

        public string ClashName { get; private set; }
        public string XrefFile { get; private set; }
        public string XrefPath { get; private set; }
    }
}
