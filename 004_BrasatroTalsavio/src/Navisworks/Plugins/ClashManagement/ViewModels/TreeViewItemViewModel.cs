/*
 * Presents one node of a hierarchical, checkable, lazily loaded tree to a WPF view through
 * INotifyPropertyChanged, and passes edits to a selected clash result and comment through to that
 * data. When lazy loading is requested, a node's children start as one shared placeholder;
 * expanding the node swaps it for whatever the overridable LoadChildren adds. Check state flows
 * down to children and back up to ancestors, and a parent becomes null (indeterminate) when its
 * children disagree. The comment setters and several event handlers save through the ClashResults
 * of Parent or Parent.Parent, so those paths rely on those ancestors existing and holding results.
 * The license properties only read static license state for display.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.CMSGlobal.Controls.ViewModels;
using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.Licensing.CMSClashlicensing;

namespace Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.ViewModels
{
    /// <summary>
    /// Base for tree node view models; the constructor is protected, so derived types create the
    /// nodes and supply children by overriding LoadChildren.
    /// </summary>
    public class TreeViewItemViewModel : INotifyPropertyChanged
    {
        private ClashResults _ClashResults;
        private ClashResult _SelectedClashResult;
        private Comment _SelectedComment;
        /// <summary>
        /// Starts as false rather than null, so a new node reads as unchecked; null is reserved for
        /// the mixed state computed from children.
        /// </summary>
        private bool? _isChecked = false;
        /// <summary>
        /// Created once per node and never replaced, so bindings to Children stay valid; until the
        /// first expansion it may hold only DummyChild.
        /// </summary>
        private readonly ObservableCollection<TreeViewItemViewModel> _children;
        /// <summary>
        /// Null for a root node, which is where upward propagation of expansion and check state
        /// stops.
        /// </summary>
        private readonly TreeViewItemViewModel _parent;
        private bool _isExpanded;
        private bool _isSelected;
        /// <summary>
        /// Read by EditControlsVisibility and ReadOnlyControlsVisibility; with its default of
        /// false, read-only controls show and edit controls are collapsed.
        /// </summary>
        private bool _isInEditMode = false;
        /// <summary>
        /// Backing field for CheckBoxVisibility; the checkbox is collapsed until a caller sets it.
        /// </summary>
        private Visibility _checkBoxVisibility = Visibility.Collapsed;
        private Visibility _editControlsVisibility = Visibility.Collapsed;
        private Visibility _readOnlyControlsVisibility = Visibility.Collapsed;

        /// <summary>
        /// Passing lazyLoadChildren as true seeds the placeholder so the tree view draws an
        /// expander before any real children exist; HasDummyChild detects it and IsExpanded
        /// replaces it.
        /// </summary>
        protected TreeViewItemViewModel(TreeViewItemViewModel parent, bool lazyLoadChildren)
        {
            _parent = parent;

            _children = new ObservableCollection<TreeViewItemViewModel>();
            if (lazyLoadChildren)
                _children.Add(DummyChild);
        }

        /// <summary>
        /// Builds the placeholder node; this path leaves both _children and _parent null, which is
        /// why the child loop in SetIsChecked skips DummyChild.
        /// </summary>
        private TreeViewItemViewModel()
        {
        }

        /// <summary>
        /// One static instance shared by every lazily loaded node and recognised by reference
        /// comparison.
        /// </summary>
        private static readonly TreeViewItemViewModel DummyChild = new TreeViewItemViewModel();

        #region Properties

        /// <summary>
        /// Plain storage with no change notification; EnableControl tests it for null, and
        /// descendant nodes reach it through Parent or Parent.Parent to save.
        /// </summary>
        public ClashResults ClashResults
        {
            get
            {
                try
                {
                    return _ClashResults;
                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;
                }
            }
            set
            {
                try
                {
                    _ClashResults = value;
                }
                catch (Exception e)
                {
                    e.ProcessException(this, value);
                    throw;
                }
            }

        }

        /// <summary>
        /// Source for ResultStatus and for the name lookup in the clash status and comment
        /// handlers; setting it raises no notification.
        /// </summary>
        public Brasatro.Talsavio.CMSGlobal.ClashReports.ClashResult SelectedClashResult
        {
            get
            {
                try
                {
                    return _SelectedClashResult;
                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;
                }
            }
            set
            {
                try
                {
                    _SelectedClashResult = value;
                }
                catch (Exception e)
                {
                    e.ProcessException(this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// Body, User and CommentStatus all read and write through this comment, so it must be set
        /// before those properties are used.
        /// </summary>
        public Comment SelectedComment
        {
            get
            {
                try
                {
                    return _SelectedComment;
                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;
                }
            }
            set
            {
                try
                {
                    _SelectedComment = value;
                }
                catch (Exception e)
                {
                    e.ProcessException(this, value);
                    throw;
                }
            }

        }

        /// <summary>
        /// Forwards to SelectedClashResult with no null check; a failure is reported through
        /// ProcessException and then rethrown.
        /// </summary>
        public Status ResultStatus
        {
            get
            {
                try
                {
                    return SelectedClashResult.ResultStatus;
                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;
                }
            }
            set
            {
                try
                {
                    SelectedClashResult.ResultStatus = value;
                }
                catch (Exception e)
                {
                    e.ProcessException(this, value);
                    throw;
                }
            }
        }
        public Status CommentStatus
        {
            get
            {
                try
                {
                    // The inner catch swallows any failure, for example a null SelectedComment,
                    // and returns Status.Unmanaged, so a binding can read this property before a
                    // comment is selected.
                    try
                    {
                        return SelectedComment.CommentStatus;
                    }
                    catch { return Status.Unmanaged; }
                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;
                }
            }
            set
            {
                try
                {
                    // Comparing first means that re-assigning the current status neither saves the
                    // results nor raises notifications.
                    if (SelectedComment.CommentStatus != value)
                    {
                        SelectedComment.CommentStatus = value;

                        // Save the comment change only if it is registered to the parent
                        // so as new comments to not end up in the file
                        if (ClashResultsBase.SaveRequired)
                            Parent.Parent.ClashResults.Save(true, false);

                        // Raises Results, ResultStatus and CommentStatus together so every binding
                        // that depends on the comment refreshes after one edit.
                        PropertyChanged(this, new PropertyChangedEventArgs("Results"));
                        PropertyChanged(this, new PropertyChangedEventArgs("ResultStatus"));
                        PropertyChanged(this, new PropertyChangedEventArgs("CommentStatus"));
                    }
                }
                catch (Exception e)
                {
                    e.ProcessException(this, value);
                    throw;

                }
            }
        }

        private void handlerCommentChanged(Comment source, ClashCommentEventArgs e)
        {
            try
            {
            }
            catch (Exception m)
            {
                m.ProcessException(this, source, e);
                throw;
            }
        }

        /// <summary>
        /// Forwards to SelectedComment.Body and follows the same compare, conditional save and
        /// notify sequence as CommentStatus.
        /// </summary>
        public string Body
        {
            get
            {
                try
                {
                    return SelectedComment.Body;
                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;
                }
            }
            set
            {
                try
                {
                    if (SelectedComment.Body != value)
                    {
                        SelectedComment.Body = value;

                        // Save the comment change only if it is registered to the parent
                        // so as new comments to not end up in the file
                        if (ClashResultsBase.SaveRequired)
                            Parent.Parent.ClashResults.Save(true, false);

                        PropertyChanged(this, new PropertyChangedEventArgs("Results"));
                        PropertyChanged(this, new PropertyChangedEventArgs("ResultStatus"));
                        PropertyChanged(this, new PropertyChangedEventArgs("CommentStatus"));
                    }
                }
                catch (Exception e)
                {
                    e.ProcessException(this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// Forwards to SelectedComment.User with the same compare, conditional save and notify
        /// sequence as Body.
        /// </summary>
        public string User
        {
            get
            {
                try
                {
                    return SelectedComment.User;
                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;
                }
            }
            set
            {
                try
                {
                    if (SelectedComment.User != value)
                    {
                        SelectedComment.User = value;

                        // Save the comment change only if it is registered to the parent
                        // so as new comments to not end up in the file
                        if (ClashResultsBase.SaveRequired)
                            Parent.Parent.ClashResults.Save(true, false);

                        PropertyChanged(this, new PropertyChangedEventArgs("Results"));
                        PropertyChanged(this, new PropertyChangedEventArgs("ResultStatus"));
                        PropertyChanged(this, new PropertyChangedEventArgs("CommentStatus"));
                    }
                }
                catch (Exception e)
                {
                    e.ProcessException(this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// Read-only; both visibility properties derive from the same field, so they always show
        /// opposite states.
        /// </summary>
        public bool IsInEditMode
        {
            get
            {
                try
                {
                    return (this._isInEditMode);
                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;
                }
            }
        }

        /// <summary>
        /// Unlike the other comment handlers, this one saves without checking
        /// ClashResultsBase.SaveRequired, and it saves through Parent rather than Parent.Parent.
        /// </summary>
        private void handlerCommentDeleted(Comment source, ClashCommentEventArgs e)
        {
            try
            {
                this.Parent.ClashResults.Save(true, false);

                this.PropertyChanged(this, new PropertyChangedEventArgs(("Results")));
                this.PropertyChanged(this, new PropertyChangedEventArgs(("ResultStatus")));
                this.PropertyChanged(this, new PropertyChangedEventArgs(("CommentStatus")));
            }
            catch (Exception m)
            {
                m.ProcessException(this, source, e);
                throw;
            }
        }
        /// <summary>
        /// Saves and notifies only while ClashResultsBase.SaveRequired is true; otherwise clearing
        /// the comments changes neither the stored results nor the bindings.
        /// </summary>
        private void handlerAllCommentsDeleted(Comments source, ClashCommentsEventArgs e)
        {
            try
            {
                if (ClashResultsBase.SaveRequired)
                {
                    this.Parent.ClashResults.Save(true, false);
                    this.PropertyChanged(this, new PropertyChangedEventArgs(("Results")));
                    this.PropertyChanged(this, new PropertyChangedEventArgs(("ResultStatus")));
                    this.PropertyChanged(this, new PropertyChangedEventArgs(("CommentStatus")));

                }
            }
            catch (Exception m)
            {
                m.ProcessException(this, source, e);
                throw;
            }
        }
        /// <summary>
        /// Uses the same SaveRequired gate as the deletion handler, so a load that does not require
        /// saving raises no notifications.
        /// </summary>
        private void handlerCommentsLoaded(Comments source, ClashCommentsEventArgs e)
        {
            try
            {
                if (ClashResultsBase.SaveRequired)
                {
                    this.Parent.ClashResults.Save(true, false);
                    this.PropertyChanged(this, new PropertyChangedEventArgs(("Results")));
                    this.PropertyChanged(this, new PropertyChangedEventArgs(("ResultStatus")));
                    this.PropertyChanged(this, new PropertyChangedEventArgs(("CommentStatus")));
                }
            }
            catch (Exception m)
            {
                m.ProcessException(this, source, e);
                throw;
            }
        }
        private void handlerClashStatusChanged(object source, ClashPropertyEventArgs e)
        {
            try
            {
                // No status change on more than one clash result at a time

                // Test to see whether the event was called from this or not
                Brasatro.Talsavio.CMSGlobal.ClashReports.ClashResult changedClashResult;
                try
                {
                    // The cast acts as a guard: a source that is not a ClashResult throws here,
                    // the empty catch below discards it, and nothing is saved or raised.
                    changedClashResult =
                        (Brasatro.Talsavio.CMSGlobal.ClashReports.ClashResult)source;

                    // Looks up the parent's entry by this node's SelectedClashResult name and
                    // copies this node's status onto it only when the two differ; the save that
                    // follows runs either way.
                    if (Parent.ClashResults[this.SelectedClashResult.Name].ResultStatus !=
                                this.SelectedClashResult.ResultStatus)
                    {
                        Parent.ClashResults[this.SelectedClashResult.Name].ResultStatus =
                                this.SelectedClashResult.ResultStatus;
                    }

                    // The results are saved and ResultStatus is raised even when no status was
                    // copied, provided the lookup did not throw.
                    this.Parent.ClashResults.Save(true, false);
                    OnPropertyChanged("ResultStatus");
                }
                catch
                { }

            }
            catch (Exception m)
            {
                m.ProcessException(this, source, e);
                throw;
            }
        }
        /// <summary>
        /// When saving is required, replaces the Comments of the matching entry in Parent.Parent's
        /// results with the event's source collection and then saves, so that ancestor's data takes
        /// in the added comment.
        /// </summary>
        private void handlerCommentAdded(Comments source, ClashCommentsEventArgs e)
        {
            try
            {
                if (ClashResultsBase.SaveRequired)
                {
                    Parent.Parent.ClashResults[this.SelectedClashResult.Name].Comments = source;
                    Parent.Parent.ClashResults.Save(true, false);

                    this.PropertyChanged(this, new PropertyChangedEventArgs(("Results")));
                    this.PropertyChanged(this, new PropertyChangedEventArgs(("ResultStatus")));
                    this.PropertyChanged(this, new PropertyChangedEventArgs(("CommentStatus")));
                }
            }
            catch (Exception m)
            {
                m.ProcessException(this, source, e);
                throw;
            }

        }


        private void handlerClashResultAdded(Comments source, ClashCommentsEventArgs e)
        {
            try
            {
            }
            catch (Exception m)
            {
                m.ProcessException(this, source, e);
                throw;
            }
        }
        private void handlerClashResultRemoved(Comments source, ClashCommentsEventArgs e)
        {
            try
            {
            }
            catch (Exception m)
            {
                m.ProcessException(this, source, e);
                throw;
            }
        }


        /// <summary>
        /// Mirrors ReadOnlyControlsVisibility, so exactly one of the edit and read-only control
        /// sets is Visible.
        /// </summary>
        public Visibility EditControlsVisibility
        {
            get
            {
                try
                {
                    if (this._isInEditMode)
                        return Visibility.Visible;
                    else
                        return Visibility.Collapsed;
                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;
                }
            }
        }

        public Visibility ReadOnlyControlsVisibility
        {
            get
            {
                try
                {
                    if (!this._isInEditMode)
                        return Visibility.Visible;
                    else
                        return Visibility.Collapsed;
                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;
                }
            }
        }

        /// <summary>
        /// Whether any of the items in the tree is checked
        /// </summary>
        public bool HasCheckedItems
        {
            get
            {
                bool result = false;
                int i = 0;
                bool? childChecked = null;
                try
                {
                    // Scans direct Children only, not deeper descendants; the assignment inside
                    // the if stores the comparison and breaks on the first true. With children
                    // [false, null, true], i=0 and i=1 leave result false, and i=2 sets it true
                    // and breaks; a null (mixed) child never counts as checked.
                    for (i = 0; i < Children.Count; i++)
                    {
                        childChecked = Children[i].IsChecked;
                        if (result = (childChecked == true)) break;
                    }
                    return result;
                }
                catch (Exception e)
                {
                    e.ProcessException(this, result, i, childChecked);
                    throw;
                }
            }
        }

        /// <summary>
        /// Unlike most setters here, this one raises CheckBoxVisibility even when the value has not
        /// changed.
        /// </summary>
        public Visibility CheckBoxVisibility
        {
            get
            {
                try
                {
                    return this._checkBoxVisibility;
                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;

                }
            }
            set
            {
                try
                {
                    this._checkBoxVisibility = value;
                    this.OnPropertyChanged("CheckBoxVisibility");
                }
                catch (Exception e)
                {
                    e.ProcessException(this, value);
                    throw;
                }
            }
        }
        public ObservableCollection<TreeViewItemViewModel> Children
        {
            get
            {
                try
                {
                    return _children;
                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;
                }
            }
        }
        /// <summary>
        /// True once ClashResults holds a value; the inner catch turns any failure into false
        /// instead of reaching the outer handler.
        /// </summary>
        public bool EnableControl
        {
            get
            {
                bool result = false;
                try
                {
                    try
                    { result = (this.ClashResults != null); }
                    catch
                    { result = false; }
                    return result;
                }
                catch (Exception e)
                {
                    e.ProcessException(this, result);
                    throw;
                }
            }
        }

        public bool HasDummyChild
        {
            get
            {
                try
                {
                    // Only a single child that is the shared placeholder, compared by reference,
                    // counts; an empty list or one with real children returns false.
                    if (this.Children.Count == 1)
                        return this.Children[0] == DummyChild;
                    else
                        return false;
                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;
                }
            }
        }

        /// <summary>
        /// Triggers lazy load of children
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                try
                {
                    return _isExpanded;
                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;
                }
            }
            set
            {
                try
                {
                    // The notification fires only on an actual change, but the steps below run on
                    // every assignment.
                    if (value != _isExpanded)
                    {
                        _isExpanded = value;
                        OnPropertyChanged("IsExpanded");
                    }

                    // Setting the parent's IsExpanded runs this same setter on the parent, so
                    // expanding a node expands every ancestor up to the root; collapsing does not
                    // propagate.
                    if (this._isExpanded && this._parent != null)
                        this._parent.IsExpanded = true;

                    // Because this runs on any assignment, setting false on a node that still
                    // holds the placeholder also loads its children.
                    if (this.HasDummyChild)
                    {
                        try
                        {
                            // Removing the placeholder first means HasDummyChild is false
                            // afterwards, so LoadChildren is attempted only once even if it
                            // throws.
                            this.Children.Remove(DummyChild);

                        }
                        catch { }
                        try
                        {
                            // Any exception from a derived LoadChildren is discarded here, leaving
                            // whatever children it managed to add.
                            this.LoadChildren();
                        }
                        catch { }

                    }
                }
                catch (Exception e)
                {
                    e.ProcessException(this, value);
                    throw;
                }
            }
        }
        /// <summary>
        /// Setting this pushes the new value down to the children and then asks the parent to
        /// recompute its own state.
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                try
                {
                    return _isChecked;
                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;
                }
            }
            set
            {
                try
                {
                    SetIsChecked(value, true, true);
                }
                catch (Exception e)
                {
                    e.ProcessException(this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// With expandChildren true and a node that is not mixed, it recurses through the whole
        /// subtree; it changes no state and returns false in every case.
        /// </summary>
        bool VerifyCheckState(bool expandChildren)
        {
            try
            {
                bool state = false;
                if (expandChildren)
                {
                    if (this._isChecked != null)
                    {
                        Children.ForEach(c => c.VerifyCheckState(true));
                    }
                }
                return state;
            }
            catch (Exception e)
            {
                e.ProcessException(this, expandChildren);
                throw;
            }
        }
        void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            bool? backup = null;
            bool? value2 = null;
            try
            {
                backup = value;
                value2 = this._isChecked;
                // Nullable equality written out by hand: the values match when both are null or
                // both hold the same bool. This early return stops the recursion between parent
                // and child updates.
                if (value.GetValueOrDefault() == value2.GetValueOrDefault() && value.HasValue == value2.HasValue)
                    return;

                this._isChecked = value;
                if (updateChildren)
                {
                    // Only a definite true or false is pushed down, so a mixed parent leaves its
                    // children alone. Children get updateParent false so the parent is not
                    // recomputed once per child; this node does it once, below.
                    if (this._isChecked != null)
                        Children.ForEach(c => { if (c != DummyChild) c.SetIsChecked(this._isChecked, true, false); });
                }

                // The parent rebuilds its state from all of its children, and its own SetIsChecked
                // call can climb further toward the root.
                if (updateParent && this._parent != null)
                    _parent.VerifyCheckState();

                this.OnPropertyChanged("IsChecked");
            }
            catch (Exception e)
            {
                e.ProcessException(this, value, updateChildren, updateParent,value,value2,backup);
                throw;
            }
        }

        void VerifyCheckState()
        {
            bool? state = null;
            int i=0;
            bool? childChecked =null;
            bool? value=null;
            bool? value2 = null;

            try
            {
                state = null;
                // The first child sets the candidate state, and the first child that differs makes
                // it null and stops the loop. For example, [true, true] gives true and [true,
                // false] gives null at i=1; with no children the state stays null.
                for (i = 0; i < this.Children.Count; ++i)
                {
                    childChecked = Children[i].IsChecked;
                    if (i == 0)
                    {
                        state = childChecked;
                        continue;
                    }
                    
                    value = state;
                    value2 = childChecked;
                    if (!(value.GetValueOrDefault() == value2.GetValueOrDefault() && value.HasValue == value2.HasValue))
                    {
                        state = null;
                        break;
                    }
                }
                // updateChildren is false so the computed state is not pushed back down over the
                // children it came from, while updateParent continues the check upward.
                this.SetIsChecked(state, false, true);
            }
            catch (Exception e)
            {
                e.ProcessException(this, state);
                throw;
            }
        }

        public bool IsSelected
        {
            get
            {
                try
                {
                    return _isSelected;
                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;
                }
            }
            set
            {
                try
                {
                    // Raises IsSelected only when the value actually changes, so repeated
                    // assignments from the view do not loop.
                    if (value != _isSelected)
                    {
                        _isSelected = value;
                        OnPropertyChanged("IsSelected");
                    }
                }
                catch (Exception e)
                {
                    e.ProcessException(this, value);
                    throw;
                }
            }
        }
        /// <summary>
        /// The base does nothing; derived nodes override it to fill Children. IsExpanded calls it
        /// after removing the placeholder and ignores any exception it throws.
        /// </summary>
        protected virtual void LoadChildren()
        {
            try
            { }
            catch (Exception e)
            {
                e.ProcessException(this);
                throw;
            }
        }
        /// <summary>
        /// Parent of this Tree View Control
        /// </summary>
        public TreeViewItemViewModel Parent
        {
            get
            {
                try
                {
                    return _parent;
                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;
                }
            }
        }
        #endregion // Properties

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised when a TreView property changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invoke to raise PropertyChanged.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            try
            {
                // The null check makes raising the event with no subscribers do nothing.
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this,
                        new PropertyChangedEventArgs(propertyName));
            }
            catch (Exception e)
            {
                e.ProcessException(this, propertyName);
                throw;
            }
        }
        #endregion // INotifyPropertyChanged Members


        public string LicenseCaption
        { 
            get 
            {
                try
                {
                    // The evaluation check comes first, so an evaluation license shows
                    // "Evaluation" even if IsLicenseValid is false; a valid full license yields an
                    // empty caption.
                    if (InitializeLicense.IsEvaluationLicense)
                        return ("Evaluation");
                    else if (!InitializeLicense.IsLicenseValid)
                        return "This product does not have a valid license.";
                    else
                        return string.Empty;

                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;
                }
            } 
        }

        /// <summary>
        /// Passes through the static InitializeLicense state, so every node reports the same value.
        /// </summary>
        public bool IsLicenseValid
        {
            get
            {
                try
                {
                    return InitializeLicense.IsLicenseValid;
                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;
                }
            }
        }
        /// <summary>
        /// True whenever InitializeLicense reports an evaluation license; binds alongside
        /// EvaluationMessage.
        /// </summary>
        public bool ShowEvaluationMessage
        {
            get
            {
                try
                {
                    return InitializeLicense.IsEvaluationLicense;
                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;
                }
            }
        }
        /// <summary>
        /// Returns the static evaluation text from InitializeLicense unchanged, the same for every
        /// node.
        /// </summary>
        public string EvaluationMessage
        {
            get
            {
                try
                {
                    return InitializeLicense.EvaluationLicenseMessage;
                }
                catch (Exception e)
                {
                    e.ProcessException(this);
                    throw;
                }
            }
        }
    }
}
