// Host example standing in for Navisworks starting a plug-in: it registers the plug-in assembly's [Plugin] classes, loads
// each command-handler plug-in (OnLoaded) and asks IsSelfEnabled once, raises Idle, opens the model named on the command
// line, runs the ribbon buttons named by id (CanExecute, then Execute, with the button as parameter) and asks the
// plug-ins for their F1 help. Each step reports a failure and the host goes on.
// Usage: NavisworksHost <plug-in.dll> <model> [button id ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Internal.InfoCenter;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Windows;

namespace NavisworksHost
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: NavisworksHost <plug-in.dll> <model> [button id ...]");
                return 1;
            }
            // Folders of its own for what Windows sets and Linux lacks.
            foreach (string name in new[] { "PROGRAMDATA", "USERPROFILE", "TEMP", "tmp" })
            {
                if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)))
                    Environment.SetEnvironmentVariable(name, Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "navisworks-host", name)).FullName);
            }

            Type[] types;
            try { types = Assembly.LoadFrom(args[0]).GetTypes(); }
            catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
            // All records first: a plug-in's constructor may look up the others.
            var records = new List<(Type Type, PluginRecord Record)>();
            foreach (Type type in types.Where(t => t.IsDefined(typeof(PluginAttribute), false)))
                Step("register " + type.FullName, () => { records.Add((type, Application.RegisterPlugin(type))); return records.Last().Record != null; });
            records.RemoveAll(r => r.Record == null);

            var handlers = records.Where(r => typeof(CommandHandlerPlugin).IsAssignableFrom(r.Type)).ToList();
            foreach (var r in handlers)
            {
                Step("load " + r.Type.Name, () => r.Record.LoadPlugin() != null);
                Step("IsSelfEnabled " + r.Type.Name, () => r.Record.IsEnabled);
            }
            Step("Idle", () => { Application.RaiseIdle(); return true; });
            Step("open " + args[1], () => Application.OpenDocument(args[1]) != null);

            foreach (string id in args.Skip(2))
            {
                Step("button " + id, () =>
                {
                    RibbonButton button = ComponentManager.Ribbon.Tabs.SelectMany(t => t.Panels).Select(p => p.Source.FindItem(id)).OfType<RibbonButton>().FirstOrDefault();
                    if (button == null)
                        throw new InvalidOperationException("no button with this id on the ribbon");
                    bool canExecute = button.CommandHandler.CanExecute(button);
                    if (canExecute)
                        button.CommandHandler.Execute(button);
                    return canExecute;
                });
                foreach (var r in handlers.Where(h => h.Record.LoadedPlugin != null))
                    Step("F1 " + id + " " + r.Type.Name, () => ((CommandHandlerPlugin)r.Record.LoadedPlugin).TryShowCommandHelp(id));
            }

            foreach (var r in records.Where(r => typeof(DockPanePlugin).IsAssignableFrom(r.Type)))
                Console.WriteLine("pane " + r.Type.Name + ": " + (Application.Gui.GetDockPanePluginVisibility(r.Type.GetCustomAttribute<PluginAttribute>().Name + "." + r.Type.GetCustomAttribute<PluginAttribute>().DeveloperId) ? "shown" : "hidden"));
            foreach (ResultItem balloon in InfoCenterPaletteManager.Balloons)
                Console.WriteLine("balloon: " + balloon.Category + ": " + balloon.Title);
            return 0;
        }

        private static void Step(string name, Func<bool> step)
        {
            try
            {
                Console.WriteLine(name + ": " + step());
            }
            catch (Exception ex)
            {
                for (; ex.InnerException != null && (ex is TargetInvocationException || ex is TypeInitializationException); ex = ex.InnerException) { }
                Console.WriteLine(name + ": failed: " + ex.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
