using System;
using System.Windows.Forms;

namespace Brasatro.Talsavio.CMSGlobal.FileUtilities
{
    /// <summary>
    /// A folder picker over the Windows Forms one. The options that one lacks (edit box, files shown beside
    /// folders, network folders) are kept but change nothing.
    /// </summary>
    public class FolderBrowserDialog : CommonDialog
    {
        public string Description { get; set; }
        public string SelectedPath { get; set; }
        public Environment.SpecialFolder RootFolder { get; set; } = Environment.SpecialFolder.Desktop;
        public bool ShowNewFolderButton { get; set; } = true;
        public bool ShowEditBox { get; set; }
        public bool ShowFullPathInEditBox { get; set; }
        public bool ShowBothFilesAndFolders { get; set; }
        public bool DontIncludeNetworkFoldersBelowDomainLevel { get; set; }

        public override void Reset()
        {
            Description = SelectedPath = null;
        }

        protected override bool RunDialog(IntPtr hwndOwner)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { RootFolder = RootFolder, Description = Description, SelectedPath = SelectedPath, ShowNewFolderButton = ShowNewFolderButton })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
