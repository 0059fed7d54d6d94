// Stand-in for Autodesk's ribbon library AdWindows (Autodesk.Windows): the component manager, ribbon, tabs, panels, panel sources, row panels, buttons and tooltips.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Internal.InfoCenter;

#pragma warning disable CS0067 // events the host would raise on user input

namespace Autodesk.Windows
{
    public enum RibbonItemSize { Standard = 0, Large = 1 }
    public enum RibbonItemResizeStyles { NoResize = 0, NoTextNoRow = 4 }

    public class UIElementActivatedEventArgs : EventArgs { }

    // The ribbon field is untyped so that the class loads where WPF is absent; only the Ribbon getter needs WPF.
    public static class ComponentManager
    {
        private static object ribbon;
        /// <summary>
        /// Never null here, because the ribbon is built on first read; in AutoCAD this property is
        /// null until the host has created its ribbon.
        /// </summary>
        public static RibbonControl Ribbon => (RibbonControl)(ribbon ?? (ribbon = new RibbonControl()));
        public static InfoCenterPaletteManager InfoCenterPaletteManager { get; } = new InfoCenterPaletteManager();
        public static event EventHandler<UIElementActivatedEventArgs> UIElementActivated;
        public static event EventHandler ToolTipOpened;
        public static event EventHandler ToolTipClosed;
    }

    // The ribbon is a WPF control (the XAML names it as a root); it holds the tabs.
    public class RibbonControl : Control
    {
        public Collection<RibbonTab> Tabs { get; } = new Collection<RibbonTab>();
        public RibbonTab FindTab(string id) => Tabs.FirstOrDefault(t => t.Id == id);
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string UID { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public Collection<RibbonPanel> Panels { get; } = new Collection<RibbonPanel>();
        public event EventHandler Activated;
        public event EventHandler Deactivated;
    }

    public class RibbonPanel
    {
        public string UID { get; set; }
        public string SourceId { get; set; }
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonPanelSource
    {
        public string Id { get; set; }
        public string UID { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public Collection<RibbonItem> Items { get; } = new Collection<RibbonItem>();
        // Searches the items and the items of row panels.
        public RibbonItem FindItem(string id) => Find(Items, id);
        internal static RibbonItem Find(Collection<RibbonItem> items, string id) =>
            items.FirstOrDefault(i => i.Id == id) ?? items.OfType<RibbonRowPanel>().Select(r => Find(r.Items, id)).FirstOrDefault(i => i != null);
    }

    public class RibbonItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public object ToolTip { get; set; }
        public RibbonItemSize Size { get; set; }
        public RibbonItemResizeStyles ResizeStyle { get; set; }
        public bool ShowText { get; set; }
        public bool ShowImage { get; set; }
        public bool IsEnabled { get; set; } = true;
        public bool IsVisible { get; set; } = true;
    }

    public class RibbonRowPanel : RibbonItem
    {
        public bool IsTopJustified { get; set; }
        public Collection<RibbonItem> Items { get; } = new Collection<RibbonItem>();
    }

    public class RibbonRowBreak : RibbonItem { }
    public class RibbonSeparator : RibbonItem { }

    // Image and orientation are WPF types; they are kept untyped so the button loads without WPF.
    public class RibbonButton : RibbonItem
    {
        private object image, largeImage, orientation;
        public ICommand CommandHandler { get; set; }
        public ImageSource Image { get => (ImageSource)image; set => image = value; }
        public ImageSource LargeImage { get => (ImageSource)largeImage; set => largeImage = value; }
        public Orientation Orientation { get => orientation == null ? Orientation.Horizontal : (Orientation)orientation; set => orientation = value; }
        public Uri HelpSource { get; set; }
        public string HelpTopic { get; set; }
        public event EventHandler MouseEntered;
        public event EventHandler MouseLeft;
    }

    public class RibbonToggleButton : RibbonButton
    {
        public bool IsChecked { get; set; }
    }

    public class RibbonToolTip
    {
        public string Title { get; set; }
        public object Content { get; set; }
        public Uri HelpSource { get; set; }
        public string HelpTopic { get; set; }
        public bool IsHelpEnabled { get; set; }
    }
}

namespace Autodesk.Internal.Windows
{
    public class ToolTip
    {
        public string HelpTopic { get; set; }
    }
}

namespace Autodesk.Internal.InfoCenter
{
    public class ResultItem
    {
        public string Category { get; set; }
        public string Title { get; set; }
        public Uri Uri { get; set; }
        public bool IsFavorite { get; set; }
        public bool IsNew { get; set; }
    }

    // Keeps every balloon shown, in order.
    public class InfoCenterPaletteManager
    {
        public static Collection<ResultItem> Balloons { get; } = new Collection<ResultItem>();
        /// <summary>
        /// Nothing is displayed, unlike the host's manager, which pops up an InfoCenter balloon;
        /// items only gather in the static list.
        /// </summary>
        public void ShowBalloon(ResultItem item) => Balloons.Add(item);
    }
}
