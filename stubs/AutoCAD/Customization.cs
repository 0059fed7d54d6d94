// Stand-in for AutoCAD's Autodesk.AutoCAD.Customization: customization sections (menu group, macros, pop menus, toolbars, ribbon tabs, workspaces) kept in memory and saved as plain XML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.AutoCAD.Customization
{
    public enum MacroType { Any = 0 }

    public class DuplicateContainerException : Exception
    {
        public DuplicateContainerException(string message) : base(message) { }
    }

    public class CustomizationElement
    {
        public string ElementID { get; set; } = "ID_" + Guid.NewGuid().ToString("N").Substring(0, 12);
    }

    // A collection whose Add keeps one entry per element.
    public class ElementCollection<T> : Collection<T>
    {
        protected override void InsertItem(int index, T item) { if (!Contains(item)) base.InsertItem(index, item); }
        internal void Put(T item, int index) { if (index < 0 || index > Count) Add(item); else Insert(index, item); }
    }

    public class CustomizationSection
    {
        private string saved;

        public CustomizationSection() { MenuGroup = new MenuGroup(); saved = ToXml().ToString(); }
        public CustomizationSection(string fileName) : this(fileName, true) { }
        // Reads the file when it exists; otherwise the section starts empty under that name.
        public CustomizationSection(string fileName, bool loadPartials) : this()
        {
            // loadPartials is ignored here: the listed partial files are not read with the main
            // file, only when getPartialCUI asks for one, whereas AutoCAD loads the partials along
            // with the main file when it is true.
            CUIFileName = fileName;
            if (File.Exists(fileName)) Load(XElement.Load(fileName));
            saved = ToXml().ToString();
        }

        public string CUIFileName { get; set; }
        public MenuGroup MenuGroup { get; }
        public PartialCuiFileCollection PartialCuiFiles { get; } = new PartialCuiFileCollection();
        public WorkspaceCollection Workspaces { get; } = new WorkspaceCollection();
        public bool IsModified => ToXml().ToString() != saved;

        public bool Save()
        {
            try
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(CUIFileName));
                Directory.CreateDirectory(dir);
                var xml = ToXml();
                xml.Save(CUIFileName);
                saved = xml.ToString();
                return true;
            }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }

        public Workspace getWorkspace(string name) => Workspaces.FirstOrDefault(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase));
        public PopMenu getPopMenu(string alias) => MenuGroup.PopMenus.FindPopWithAlias(alias);

        // The partial section whose menu group has this name, read from the files listed.
        public CustomizationSection getPartialCUI(string menuGroupName) => PartialCuiFiles
            .Select(f => Path.IsPathRooted(f) || CUIFileName == null ? f : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(CUIFileName)), f))
            .Where(File.Exists).Select(f => new CustomizationSection(f, false))
            .FirstOrDefault(s => string.Equals(s.MenuGroup.Name, menuGroupName, StringComparison.OrdinalIgnoreCase));

        public bool RemovePartialMenu(string fileName, string menuGroupName)
        {
            var hit = PartialCuiFiles.FirstOrDefault(f => string.Equals(f, fileName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileName(f), Path.GetFileName(fileName), StringComparison.OrdinalIgnoreCase));
            return hit != null && PartialCuiFiles.Remove(hit);
        }

        public void RemoveWSToolbarFromAllWorkspaces(Toolbar toolbar, CustomizationSection section)
        {
            foreach (var ws in Workspaces)
                foreach (var t in ws.WorkspaceToolbars.Where(t => t.ToolbarID == toolbar.ElementID).ToList()) ws.WorkspaceToolbars.Remove(t);
        }

        // Adds a reference to the tab to the workspace unless it has one; returns the references added.
        public ICollection MergeOrAddTabToWorkspace(Workspace workspace, RibbonTabSource tab)
        {
            if (tab == null) throw new ArgumentNullException(nameof(tab));
            var added = new List<WSRibbonTabSourceReference>();
            if (workspace.WorkspaceRibbonRoot.FindTabReference(tab.MenuGroupName, tab.ElementID) == null)
            {
                var r = new WSRibbonTabSourceReference { MenuGroup = tab.MenuGroupName, TabId = tab.ElementID };
                workspace.WorkspaceRibbonRoot.TabReferences.Add(r);
                added.Add(r);
            }
            return added;
        }

        private static string A(XElement e, string name) => (string)e.Attribute(name);
        private static XElement Aliases(string tag, IEnumerable<string> aliases, params object[] content) =>
            new XElement(tag, content, aliases.Cast<string>().Select(a => new XElement("Alias", a)));

        internal XElement ToXml()
        {
            var g = MenuGroup;
            return new XElement("CustomizationSection", new XAttribute("MenuGroup", g.Name ?? ""),
                PartialCuiFiles.Select(f => new XElement("PartialCuiFile", f)),
                g.MacroGroups.Select(mg => new XElement("MacroGroup", new XAttribute("Name", mg.Name),
                    mg.MenuMacros.Select(m => new XElement("MenuMacro", new XAttribute("ElementID", m.ElementID), new XAttribute("Name", m.Name ?? ""),
                        new XAttribute("Label", m.Label ?? ""), new XAttribute("HelpString", m.HelpString ?? ""), new XAttribute("Type", m.Type),
                        new XAttribute("SmallImage", m.SmallImage ?? ""), new XAttribute("LargeImage", m.LargeImage ?? ""), new XAttribute("Command", m.Command ?? ""))))),
                g.PopMenus.Select(p => Aliases("PopMenu", p.Aliases.Cast<string>(), new XAttribute("ElementID", p.ElementID), new XAttribute("Name", p.Name ?? ""),
                    p.PopMenuItems.Select(i => i is PopMenuRef r
                        ? new XElement("PopMenuRef", new XAttribute("ElementID", r.ElementID), new XAttribute("MenuReference", r.MenuReference ?? ""))
                        : new XElement("PopMenuItem", new XAttribute("ElementID", i.ElementID), new XAttribute("Name", ((PopMenuItem)i).Name ?? ""),
                            new XAttribute("MacroID", ((PopMenuItem)i).MacroID ?? ""))))),
                g.Toolbars.Select(t => Aliases("Toolbar", t.Aliases.Cast<string>(), new XAttribute("ElementID", t.ElementID), new XAttribute("Name", t.Name ?? ""),
                    t.ToolbarItems.Select(b => new XElement("ToolbarButton", new XAttribute("ElementID", b.ElementID), new XAttribute("Name", b.Name ?? ""),
                        new XAttribute("MacroID", b.MacroID ?? ""), new XAttribute("DrawSeparator", b.DrawSeparator))))),
                g.RibbonRoot.Tabs.Select(t => Aliases("RibbonTab", t.Aliases.Cast<string>(), new XAttribute("ElementID", t.ElementID), new XAttribute("Name", t.Name ?? ""))),
                Workspaces.Select(w => new XElement("Workspace", new XAttribute("ElementID", w.ElementID), new XAttribute("Name", w.Name ?? ""),
                    w.WorkspaceToolbars.Select(t => new XElement("WorkspaceToolbar", new XAttribute("ToolbarID", t.ToolbarID), new XAttribute("MenuGroup", t.MenuGroupName ?? ""), new XAttribute("Display", t.Display))),
                    w.WorkspaceRibbonRoot.TabReferences.Select(r => new XElement("TabReference", new XAttribute("MenuGroup", r.MenuGroup ?? ""), new XAttribute("TabID", r.TabId))))));
        }

        private void Load(XElement x)
        {
            var g = MenuGroup;
            g.Name = A(x, "MenuGroup");
            foreach (var f in x.Elements("PartialCuiFile")) PartialCuiFiles.Add(f.Value);
            foreach (var e in x.Elements("MacroGroup"))
            {
                var mg = new MacroGroup(A(e, "Name"), g);
                foreach (var m in e.Elements("MenuMacro"))
                    mg.CreateMenuMacro(A(m, "Name"), A(m, "Label"), A(m, "ElementID"), A(m, "HelpString"), (MacroType)Enum.Parse(typeof(MacroType), A(m, "Type")), A(m, "SmallImage"), A(m, "LargeImage"), A(m, "Command"));
            }
            var macros = g.MacroGroups.SelectMany(mg => mg.MenuMacros).ToList();
            foreach (var e in x.Elements("PopMenu"))
            {
                var aliases = new StringCollection();
                aliases.AddRange(e.Elements("Alias").Select(a => a.Value).ToArray());
                var p = new PopMenu(A(e, "Name"), aliases, A(e, "ElementID"), g);
                foreach (var i in e.Elements())
                    if (i.Name == "PopMenuRef") p.PopMenuItems.Add(new PopMenuRef { ElementID = A(i, "ElementID"), MenuReference = A(i, "MenuReference") });
                    else if (i.Name == "PopMenuItem")
                        new PopMenuItem(macros.FirstOrDefault(m => m.ElementID == A(i, "MacroID")), A(i, "Name"), p, -1) { ElementID = A(i, "ElementID") }.MacroID = A(i, "MacroID");
            }
            foreach (var e in x.Elements("Toolbar"))
            {
                var t = new Toolbar(A(e, "Name"), g) { ElementID = A(e, "ElementID") };
                t.Aliases.Clear();
                t.Aliases.AddRange(e.Elements("Alias").Select(a => a.Value).ToArray());
                foreach (var b in e.Elements("ToolbarButton"))
                    new ToolbarButton(A(b, "MacroID"), A(b, "Name"), t, -1) { ElementID = A(b, "ElementID"), DrawSeparator = (bool)b.Attribute("DrawSeparator") };
            }
            foreach (var e in x.Elements("RibbonTab"))
            {
                var tab = new RibbonTabSource { ElementID = A(e, "ElementID"), Name = A(e, "Name"), MenuGroupName = g.Name };
                tab.Aliases.AddRange(e.Elements("Alias").Select(a => a.Value).ToArray());
                g.RibbonRoot.Tabs.Add(tab);
            }
            foreach (var e in x.Elements("Workspace"))
            {
                var w = new Workspace { ElementID = A(e, "ElementID"), Name = A(e, "Name") };
                foreach (var t in e.Elements("WorkspaceToolbar"))
                    w.WorkspaceToolbars.Add(new WorkspaceToolbar(w, A(t, "ToolbarID"), A(t, "MenuGroup")) { Display = (int)t.Attribute("Display") });
                foreach (var r in e.Elements("TabReference"))
                    w.WorkspaceRibbonRoot.TabReferences.Add(new WSRibbonTabSourceReference { MenuGroup = A(r, "MenuGroup"), TabId = A(r, "TabID") });
                Workspaces.Add(w);
            }
        }
    }

    public class PartialCuiFileCollection : ElementCollection<string> { }
    public class WorkspaceCollection : ElementCollection<Workspace> { }

    public class MenuGroup : CustomizationElement
    {
        internal MenuGroup() { }
        public string Name { get; set; }
        internal List<MacroGroup> MacroGroups { get; } = new List<MacroGroup>();
        public ToolbarCollection Toolbars { get; } = new ToolbarCollection();
        public PopMenuCollection PopMenus { get; } = new PopMenuCollection();
        public RibbonRoot RibbonRoot { get; } = new RibbonRoot();
        public MacroGroup FindMacroGroup(string name) => MacroGroups.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    public class MacroGroup : CustomizationElement
    {
        public MacroGroup(string name, MenuGroup menuGroup) { Name = name; menuGroup.MacroGroups.Add(this); }
        internal string Name { get; set; }
        public MenuMacroCollection MenuMacros { get; } = new MenuMacroCollection();

        // A second macro with the same element id is refused.
        public MenuMacro CreateMenuMacro(string name, string label, string elementId, string helpString, MacroType type, string smallImage, string largeImage, string command)
        {
            if (MenuMacros.Any(m => m.ElementID == elementId)) throw new DuplicateContainerException(elementId);
            var m = new MenuMacro { Name = name, Label = label, ElementID = elementId, HelpString = helpString, Type = type, SmallImage = smallImage, LargeImage = largeImage, Command = command };
            MenuMacros.Add(m);
            return m;
        }
    }

    public class MenuMacro : CustomizationElement
    {
        internal string Name, Label, HelpString, SmallImage, LargeImage, Command;
        internal MacroType Type;
    }

    public class MenuMacroCollection : ElementCollection<MenuMacro> { }

    public class Toolbar : CustomizationElement
    {
        // The toolbar is found by its name as alias, too.
        public Toolbar(string name, MenuGroup menuGroup) { Name = name; Aliases.Add(name); Group = menuGroup; menuGroup.Toolbars.Add(this); }
        internal MenuGroup Group { get; }
        internal string Name { get; set; }
        internal StringCollection Aliases { get; } = new StringCollection();
        internal ElementCollection<ToolbarButton> ToolbarItems { get; } = new ElementCollection<ToolbarButton>();
    }

    public class ToolbarCollection : ElementCollection<Toolbar>
    {
        public Toolbar FindToolbarWithAlias(string alias) => this.FirstOrDefault(t => t.Aliases.Contains(alias));
        public Toolbar FindToolbarWithName(string name) => this.FirstOrDefault(t => t.Name == name);
    }

    public class ToolbarButton : CustomizationElement
    {
        public ToolbarButton(string macroId, string name, Toolbar parent, int index) { MacroID = macroId; Name = name; parent.ToolbarItems.Put(this, index); }
        internal string MacroID { get; set; }
        internal string Name { get; set; }
        public bool DrawSeparator { get; set; }
    }

    public class PopMenu : CustomizationElement
    {
        public PopMenu(string name, StringCollection aliases, string elementId, MenuGroup menuGroup)
        {
            Name = name; ElementID = elementId;
            if (aliases != null) foreach (string a in aliases) Aliases.Add(a);
            menuGroup.PopMenus.Add(this);
        }
        internal string Name { get; set; }
        internal StringCollection Aliases { get; } = new StringCollection();
        public PopMenuItemCollection PopMenuItems { get; } = new PopMenuItemCollection();
    }

    public class PopMenuCollection : ElementCollection<PopMenu>
    {
        public PopMenu FindPopWithAlias(string alias) => this.FirstOrDefault(p => p.Aliases.Contains(alias));
        public PopMenu FindPopWithName(string name) => this.FirstOrDefault(p => p.Name == name);
    }

    public abstract class PopMenuItemBase : CustomizationElement { }
    public class PopMenuItemCollection : ElementCollection<PopMenuItemBase> { }

    public class PopMenuItem : PopMenuItemBase
    {
        // A separator.
        public PopMenuItem(PopMenu parent) { parent.PopMenuItems.Add(this); }
        public PopMenuItem(MenuMacro macro, string name, PopMenu parent, int index) { MacroID = macro?.ElementID; Name = name; parent.PopMenuItems.Put(this, index); }
        internal string Name { get; set; }
        internal string MacroID { get; set; }
    }

    public class PopMenuRef : PopMenuItemBase
    {
        internal PopMenuRef() { }
        public PopMenuRef(PopMenu menu, PopMenu parent, int index) { MenuReference = menu.ElementID; parent.PopMenuItems.Put(this, index); }
        public string MenuReference { get; set; }
    }

    public class Workspace : CustomizationElement
    {
        internal string Name { get; set; }
        public WSToolbarCollection WorkspaceToolbars { get; } = new WSToolbarCollection();
        public WSRibbonRoot WorkspaceRibbonRoot { get; } = new WSRibbonRoot();
    }

    public class WorkspaceToolbar : CustomizationElement
    {
        public WorkspaceToolbar(Workspace workspace, Toolbar toolbar) : this(workspace, toolbar.ElementID, toolbar.Group.Name) { }
        internal WorkspaceToolbar(Workspace workspace, string toolbarId, string menuGroup) { ToolbarID = toolbarId; MenuGroupName = menuGroup; }
        internal string ToolbarID { get; }
        internal string MenuGroupName { get; set; }
        public int Display { get; set; } = 1;
    }

    public class WSToolbarCollection : ElementCollection<WorkspaceToolbar>
    {
        public WorkspaceToolbar FindWorkspaceToolbar(string toolbarId, string menuGroup) =>
            this.FirstOrDefault(t => t.ToolbarID == toolbarId && string.Equals(t.MenuGroupName ?? "", menuGroup ?? "", StringComparison.OrdinalIgnoreCase));
    }

    public class WSRibbonRoot : CustomizationElement
    {
        internal List<WSRibbonTabSourceReference> TabReferences { get; } = new List<WSRibbonTabSourceReference>();
        public WSRibbonTabSourceReference FindTabReference(string menuGroup, string tabId) =>
            TabReferences.FirstOrDefault(r => string.Equals(r.MenuGroup, menuGroup, StringComparison.OrdinalIgnoreCase) && r.TabId == tabId);
    }

    public class WSRibbonTabSourceReference : CustomizationElement
    {
        internal string MenuGroup, TabId;
    }

    public class RibbonRoot : CustomizationElement
    {
        internal List<RibbonTabSource> Tabs { get; } = new List<RibbonTabSource>();
        public RibbonTabSource FindTabWithAlias(string alias) => Tabs.FirstOrDefault(t => t.Aliases.Contains(alias));
    }

    public class RibbonTabSource : CustomizationElement
    {
        internal string Name { get; set; }
        internal StringCollection Aliases { get; } = new StringCollection();
        internal string MenuGroupName { get; set; }
    }
}
