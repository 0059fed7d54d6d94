// Stand-in for Autodesk.Navisworks.Api.Plugins: plug-in attributes, base classes and the records a host registers as "name.developerId".
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Autodesk.Navisworks.Api.Plugins
{
    public enum PluginOptions { None, AddToAllDocumentActionsUI }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
        public PluginAttribute(string name, string developerId) { Name = name; DeveloperId = developerId; }
        public string Name { get; }
        public string DeveloperId { get; }
        public bool SupportsIsSelfEnabled { get; set; }
        public PluginOptions Options { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DockPanePluginAttribute : Attribute
    {
        /// <summary>
        /// The preferred size is dropped in this stub, while the Navisworks attribute keeps it as
        /// PreferredWidth and PreferredHeight.
        /// </summary>
        public DockPanePluginAttribute(int preferredWidth, int preferredHeight) { }
    }

    public abstract class Plugin
    {
        protected internal virtual void OnLoaded() { }
        protected internal virtual void OnUnloading() { }
        protected internal virtual bool IsSelfEnabled() => true;
    }

    public abstract class CommandHandlerPlugin : Plugin
    {
        public abstract int ExecuteCommand(string name, params string[] parameters);
        public virtual bool TryShowCommandHelp(string name) => false;
    }

    public abstract class DockPanePlugin : Plugin
    {
        private Control pane;
        private bool visible;

        // The control is created the first time the pane is shown and kept while it is hidden.
        public bool Visible
        {
            get => visible;
            set { if (value && pane == null) pane = CreateControlPane(); visible = value; }
        }

        public void ActivatePane() => Visible = true;
        public abstract Control CreateControlPane();
        public virtual void DestroyControlPane(Control pane) => pane.Dispose();
    }

    public class PluginRecord
    {
        private readonly Type type;
        private readonly PluginAttribute attribute;

        internal PluginRecord(Type type, PluginAttribute attribute) { this.type = type; this.attribute = attribute; }

        public Plugin LoadedPlugin { get; private set; }

        // Asks a loaded plug-in that supports it; a record is enabled otherwise.
        public bool IsEnabled => LoadedPlugin == null || !attribute.SupportsIsSelfEnabled || LoadedPlugin.IsSelfEnabled();

        public Plugin LoadPlugin()
        {
            if (LoadedPlugin == null)
            {
                LoadedPlugin = (Plugin)Activator.CreateInstance(type);
                LoadedPlugin.OnLoaded();
            }
            return LoadedPlugin;
        }
    }

    public class DockPanePluginRecord : PluginRecord
    {
        internal DockPanePluginRecord(Type type, PluginAttribute attribute) : base(type, attribute) { }
    }

    public class PluginRecords
    {
        private readonly Dictionary<string, PluginRecord> records = new Dictionary<string, PluginRecord>();

        public PluginRecord FindPlugin(string id) => records.TryGetValue(id, out var record) ? record : null;

        // A public, non-abstract Plugin with [Plugin] is recorded as name.developerId; other types give null.
        internal PluginRecord Add(Type type)
        {
            var attribute = (PluginAttribute)Attribute.GetCustomAttribute(type, typeof(PluginAttribute));
            if (attribute == null || type.IsAbstract || !type.IsPublic || !typeof(Plugin).IsAssignableFrom(type)) return null;
            var record = typeof(DockPanePlugin).IsAssignableFrom(type) ? new DockPanePluginRecord(type, attribute) : new PluginRecord(type, attribute);
            return records[attribute.Name + "." + attribute.DeveloperId] = record;
        }
    }
}
