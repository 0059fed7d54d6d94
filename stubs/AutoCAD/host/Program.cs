// Host example for the AutoCAD plug-in, standing in for AutoCAD's start of a plug-in: it loads the plug-in assembly,
// creates the class its [assembly: ExtensionApplication] names and calls Initialize, then runs the [CommandMethod]
// commands named on its command line (by global name) against a stand-in document, and prints what the command
// line shows. A failing step (such as WPF missing) is reported and the next one runs. The shared library's update
// feeds are the feed file beside the host (UpdateFeed.xml).
// Usage: AutoCADHost <plug-in dll> <drawing name> [command | SYSVAR=value]...
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Internal.InfoCenter;

internal static class Program
{
    private static int shown;

    private static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("usage: AutoCADHost <plug-in dll> <drawing name> [command | SYSVAR=value]...");
            return 2;
        }
        // The folders Windows names and Linux lacks, under one folder of the host's own.
        string root = Path.Combine(Path.GetTempPath(), "autocad-host");
        foreach (string name in new[] { "PROGRAMDATA", "USERPROFILE", "TEMP", "tmp" })
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)))
                Environment.SetEnvironmentVariable(name, Directory.CreateDirectory(Path.Combine(root, name)).FullName);

        Assembly plugin = Assembly.LoadFrom(args[0]);
        // The update feeds of the plug-in's shared library point at the feed file beside the host, as the tests set them.
        string library = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[0])), "cmsgClashLibrary.dll");
        if (File.Exists(library))
        {
            object settings = Assembly.LoadFrom(library).GetType("Brasatro.Talsavio.CMSGlobal.Properties.Settings").GetProperty("Default").GetValue(null);
            string feed = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateFeed.xml")).AbsoluteUri;
            foreach (string name in new[] { "UpdateFeedUrl", "FreeUpdateFeedUrl" }) settings.GetType().GetProperty(name).SetValue(settings, feed);
        }
        var document = Application.DocumentManager.Add(args[1]);
        Console.WriteLine("drawing " + document.Name);
        foreach (ExtensionApplicationAttribute start in plugin.GetCustomAttributes(typeof(ExtensionApplicationAttribute), false))
            Step("Initialize " + start.Type.FullName, () => ((IExtensionApplication)Activator.CreateInstance(start.Type)).Initialize());
        Step("Idle", Application.RaiseIdle);

        // The commands of the types and methods that load (those built on WPF do not where it is missing).
        Type[] types;
        try { types = plugin.GetTypes(); }
        catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
        var commands = new List<KeyValuePair<string, MethodInfo>>();
        foreach (var method in types.SelectMany(t => t.GetMethods()))
            try
            {
                foreach (CommandMethodAttribute a in method.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                    commands.Add(new KeyValuePair<string, MethodInfo>(a.GlobalName, method));
            }
            catch (FileNotFoundException) { }
        foreach (string arg in args.Skip(2))
        {
            int equals = arg.IndexOf('=');
            if (equals > 0)
            {
                Step("set " + arg, () => Application.SetSystemVariable(arg.Substring(0, equals), arg.Substring(equals + 1)));
                continue;
            }
            // A name matches exactly, else without case and surrounding blanks ("CMSA_TLCL_ISOLATION " ends in one).
            var command = commands.FirstOrDefault(c => c.Key == arg);
            if (command.Value == null) command = commands.FirstOrDefault(c => string.Equals(c.Key.Trim(), arg.Trim(), StringComparison.OrdinalIgnoreCase));
            if (command.Value == null)
            {
                Console.WriteLine("Unknown command \"" + arg + "\".");
                continue;
            }
            var doc = Application.DocumentManager.MdiActiveDocument;
            var m = command.Value;
            Step("command " + command.Key, () => doc.RunCommand(command.Key, () => m.Invoke(m.IsStatic ? null : Activator.CreateInstance(m.DeclaringType), null)));
        }
        return 0;
    }

    // Runs one step, then prints the command line's new lines and the balloons shown.
    private static void Step(string name, Action action)
    {
        Console.WriteLine(name);
        try
        {
            action();
        }
        catch (System.Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            Console.WriteLine("  failed: " + ex.GetType().Name + ": " + ex.Message.Split('\n')[0]);
        }
        var history = Application.DocumentManager.MdiActiveDocument?.Editor.History;
        for (; history != null && shown < history.Count; shown++)
            foreach (string line in history[shown].Split('\n').Where(l => l.Trim().Length > 0)) Console.WriteLine("  | " + line.TrimEnd());
        foreach (var balloon in InfoCenterPaletteManager.Balloons) Console.WriteLine("  balloon: " + balloon.Title);
        InfoCenterPaletteManager.Balloons.Clear();
    }
}
