/*
 * Presents one clash Comment as a tree item under a ClashResultUpdateViewModel, keeping the
 * comment privately and as SelectedComment, and showing its creation date as text.
 */
using System.Windows.Controls;

using Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.ViewModels;

using Microsoft.CSharp;


using Brasatro.Talsavio.CMSGlobal.ClashReports;

namespace Brasatro.Talsavio.CMSGlobal.Controls.ViewModels
{
    /// <summary>
    /// View items on collection of Updates.
    /// </summary>
    public class ClashCommentUpdateViewModel : TreeViewItemViewModel
    {
        private readonly Comment _clshComment;
        public ClashCommentUpdateViewModel(Comment _clshComment, ClashResultUpdateViewModel _Parent) : base(_Parent, false)
        {
            this._clshComment = _clshComment;
            this.SelectedComment = _clshComment;
        }

        /// <summary>
        /// ToString formats the date with the current culture's settings.
        /// </summary>
        public string DateModified { get { return _clshComment.CreatedDate.ToString(); } }
    }
}
