/*
 * Publishes the palette control's notifications as public events. Their explicit add and remove
 * accessors combine subscriber delegates into, or take them out of, private delegate fields of the
 * same partial class. Each event maps to exactly one field, and the pairing is set by the accessor
 * rather than by the names; for example, OnMouseLeaveClashTest stores into clashHoverLeft.
 */
using Brasatro.Talsavio.CMSGlobal.Controls;
using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.CMSGlobal.Interface.Autocad;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace Brasatro.Talsavio.CMSGlobal.Controls
{
    public partial class ClashPaletteGui : System.Windows.Controls.UserControl, INotifyPropertyChanged, IPaletteSet
    {
        /// <summary>
        /// Adding the same handler twice stores it twice, so it runs twice each time the field is
        /// invoked; a single removal takes off only the last-added copy.
        /// </summary>
        public event ClashPropertyEventhandler OnMouseLeaveClashTest
        {
            add { clashHoverLeft += value; }
            // Removing the last handler leaves clashHoverLeft null, so invoking it needs a null
            // check. Removing a handler that was never added leaves the field unchanged.
            remove { clashHoverLeft -= value; }
        }

        public event ClashPropertiesEventhandler OnAreaChanged
        {
            add { areaChanged += value; }
            remove { areaChanged -= value; }
        }

        public event ClashPropertiesEventhandler OnClashReportFolderChanged
        {
            add { clashReportFolderChanged += value; }
            remove { clashReportFolderChanged -= value; }
        }

        public event ClashConfigEventHandler OnClashConfigurationChanged
        {
            add { clashConfigurationChanged += value; }
            remove { clashConfigurationChanged -= value; }
        }

        public event DataObjectCollectionEventhandler OnFilterChanged
        {
            add { filterChanged += value; }
            remove { filterChanged -= value; }
        }

        /// <summary>
        /// Subscribers go into clashTestChangedHandler, so that field name, not the event name, is
        /// what to search when tracing where this event fires.
        /// </summary>
        public event ClashPropertyEventhandler OnSelectedClashTestChanged
        {
            add { clashTestChangedHandler += value; }
            remove { clashTestChangedHandler -= value; }
        }

        /// <summary>
        /// Likewise, selection handlers are held in clashSelectionChangedHandler.
        /// </summary>
        public event ClashPropertyEventhandler OnSelectedClashResultChanged
        {
            add { clashSelectionChangedHandler += value; }
            remove { clashSelectionChangedHandler -= value; }
        }

        public event ClashPropertiesEventhandler OnEntityHandleLoaded
        {
            add { entityHandleLoaded += value; }
            remove { entityHandleLoaded -= value; }
        }

        /// <summary>
        /// Height and width changes use separate fields, so a handler that needs both must
        /// subscribe to each event.
        /// </summary>
        public event ClashPropertiesEventhandler OnViewportHeightChanged
        {
            add { viewportHeightChangedHandler += value; }
            remove { viewportHeightChangedHandler -= value; }
        }

        public event ClashPropertiesEventhandler OnViewportWidthChanged
        {
            add { viewportWidthChangedHandler += value; }
            remove { viewportWidthChangedHandler -= value; }
        }

        public event ClashPropertiesEventhandler OnClashFiltered
        {
            add { clashFiltered += value; }
            remove { clashFiltered -= value; }
        }

        public event ClashPropertiesEventhandler OnClashOpenComplete
        {
            add { clashOpenComplete += value; }
            remove { clashOpenComplete -= value; }
        }

        public event ClashPropertiesEventhandler OnClashReloadComplete
        {
            add { clashReloadComplete += value; }
            remove { clashReloadComplete -= value; }
        }

        public event ClashPropertyEventhandler OnClashTestUnloaded
        {
            add { clashTestUnloaded += value; }
            remove { clashTestUnloaded -= value; }
        }

        /// <summary>
        /// OnControlLoaded uses the same ClashPropertiesEventhandler type as the area, folder and
        /// viewport events, so one method with that signature can be attached to several of them.
        /// </summary>
        public event ClashPropertiesEventhandler OnControlLoaded
        {
            add { controlLoaded += value; }
            remove { controlLoaded -= value; }
        }
    }
}
