/*
 * Exposes the palette's user-interaction notifications as public events whose add and remove
 * accessors store subscribers in private delegate fields of the class, which the rest of the
 * partial class can invoke to raise them. Subscribers are grouped by delegate type: property-style
 * changes and button clicks, a member-level colour change, and comment add, delete and edit.
 */
using System.Windows;
using System.Windows.Controls;
using Brasatro.Talsavio.CMSGlobal.Interface.Autocad;
using Brasatro.Talsavio.CMSGlobal.Events;
using System.ComponentModel;

namespace Brasatro.Talsavio.CMSGlobal.Controls
{
    /// <summary>
    /// Lógica de interacción para ClashPaletteGui.xaml
    /// </summary>
    public partial class ClashPaletteGui : UserControl, INotifyPropertyChanged, IPaletteSet
    {
        #region ~~~~~~~~~~~~~			EVENTHANDLERS			~~~~~~~~~~~~~

        /// <summary>
        /// --==  EventHandlers  ==--
        /// </summary>
        /// 
        public event ClashPropertiesEventhandler OnControlUnLoaded
        {
            // Adding the same handler twice makes it run twice, because += keeps duplicates in the
            // invocation list.
            add { controlUnLoadedHandler += value; }
            // Removing drops only the last matching instance, a handler never added leaves the
            // list unchanged, and removing the last one sets the field back to null.
            remove { controlUnLoadedHandler -= value; }
        }
        /// <summary>
        /// Each property-type event keeps its own field, so subscribing to one never hooks another
        /// even though they share a delegate type.
        /// </summary>
        public event ClashPropertyEventhandler OnViewToggleChanged
        {
            add { viewToggleChangedHandler += value; }
            remove { viewToggleChangedHandler -= value; }
        }
        public event ClashPropertyEventhandler OnIsolateClashChanged
        {
            add { isolateClashChangedHandler += value; }
            remove { isolateClashChangedHandler -= value; }
        }
        public event ClashPropertyEventhandler OnToggleGlyphsChanged
        {
            add { toggleGlyphsChangedHandler += value; }
            remove { toggleGlyphsChangedHandler -= value; }
        }
        public event ClashPropertyEventhandler OnPurgeClashesClicked
        {
            // The backing field here is clashPurgeRequested rather than a ...Handler field like
            // its neighbours, so code raising this event must use that name.
            add { clashPurgeRequested += value; }
            remove { clashPurgeRequested -= value; }
        }
        public event ClashPropertyEventhandler OnResolveClashesClicked
        {
            add { resolveClashesClickedHandler += value; }
            remove { resolveClashesClickedHandler -= value; }
        }
        public event ClashPropertyEventhandler OnSelectConfigurationClicked
        {
            add { selectConfigurationClickedHandler += value; }
            remove { selectConfigurationClickedHandler -= value; }
        }

        public event ClashPropertyEventhandler OnStatusChanged
        {
            add { statusChangedHandler += value; }
            remove { statusChangedHandler -= value; }
        }
        /// <summary>
        /// Only this event uses ClashMemberEventhandler, so its subscribers need that signature
        /// rather than the property one.
        /// </summary>
        public event ClashMemberEventhandler OnCustomColorChanged
        {
            add { customColorChangedHandler += value; }
            remove { customColorChangedHandler -= value; }
        }
        /// <summary>
        /// The three comment events share ClashCommentsEventhandler but keep separate fields, so a
        /// listener tells add, delete and edit apart by which event it subscribed to.
        /// </summary>
        public event ClashCommentsEventhandler OnClashCommentAdded
        {
            add { clashCommentAddedHandler += value; }
            remove { clashCommentAddedHandler -= value; }
        }
        public event ClashCommentsEventhandler OnClashCommentDeleted
        {
            add { clashCommentDeletedHandler += value; }
            remove { clashCommentDeletedHandler -= value; }
        }
        public event ClashCommentsEventhandler OnClashCommentEdited
        {
            add { clashCommentEditedHandler += value; }
            remove { clashCommentEditedHandler -= value; }
        }
        public event ClashPropertyEventhandler OnOperationChanged
        {
            add { operationChangedHandler += value; }
            remove { operationChangedHandler -= value; }
        }
        public event ClashPropertyEventhandler OnClashMemberSelected
        {
            add { clashMemberSelectedHandler += value; }
            remove { clashMemberSelectedHandler -= value; }
        }
        /// <summary>
        /// Selection and unselection are separate events, so a listener tracking selection must
        /// subscribe to both to stay in step.
        /// </summary>
        public event ClashPropertyEventhandler OnClashMemberUnselected
        {
            add { clashMemberUnselectedHandler += value; }
            remove { clashMemberUnselectedHandler -= value; }
        }


        #endregion
    }
}
