// Stand-in for AutoCAD's Autodesk.AutoCAD.ApplicationServices (+ .Core): the application, its system variables and partial menus, documents and the document manager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        // System variables by name (any case). A name never set reads as null.
        private static readonly Dictionary<string, object> sysvars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["FILEDIA"] = (short)1, ["CMDDIA"] = (short)1, ["TILEMODE"] = (short)1, ["UCSFOLLOW"] = (short)0, ["XDWGFADECTL"] = (short)70,
            ["VIEWTWIST"] = 0.0, ["MENUNAME"] = "acad", ["WSCURRENT"] = "Drafting & Annotation", ["USERR1"] = 0.0,
        };
        private static readonly List<string> partialMenus = new List<string>();

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        /// <summary>
        /// Always 20.0 here; AutoCAD reports the version of the release that is running.
        /// </summary>
        public static Version Version { get; } = new Version(20, 0);

        public static event EventHandler Idle;
        public static event EventHandler QuitWillStart;
        public static event EventHandler BeginQuit;
        public static event SystemVariableChangedEventHandler SystemVariableChanged;

        // VIEWCTR, VIEWSIZE and TARGET follow the active document's current view.
        public static object GetSystemVariable(string name)
        {
            var view = DocumentManager.MdiActiveDocument?.Editor.View;
            if (view != null)
                switch (name.ToUpperInvariant())
                {
                    case "VIEWCTR": return new Point3d(view.CenterPoint.X, view.CenterPoint.Y, 0);
                    case "VIEWSIZE": return view.Height;
                    case "TARGET": return view.Target;
                }
            // AutoCAD throws for a variable name it does not know, rather than giving null.
            return sysvars.TryGetValue(name, out object value) ? value : null;
        }

        public static void SetSystemVariable(string name, object value)
        {
            object old = GetSystemVariable(name);
            // Any name and any value type is stored without a check, while AutoCAD rejects unknown
            // names, read-only variables and values of the wrong type.
            sysvars[name] = value;
            if (string.Equals(name, "TILEMODE", StringComparison.OrdinalIgnoreCase) && DocumentManager.MdiActiveDocument != null)
                DocumentManager.MdiActiveDocument.Database.TileMode = Convert.ToInt32(value) == 1;
            if (!Equals(old, value)) SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name));
        }

        /// <summary>
        /// No owner is set here, while AutoCAD's ShowModalWindow parents the window to its main
        /// window.
        /// </summary>
        public static bool? ShowModalWindow(System.Windows.Window window) => window.ShowDialog();

        // Partial menus are kept by path; unloading takes the path or the file name alone.
        public static bool LoadPartialMenu(string fileName)
        {
            if (!File.Exists(fileName) || partialMenus.Any(m => SameMenu(m, fileName))) return false;
            // Only the path is recorded and no customization file is read, unlike AutoCAD, which
            // loads the file's menus.
            partialMenus.Add(fileName);
            return true;
        }

        public static bool UnloadPartialMenu(string fileName) => partialMenus.RemoveAll(m => SameMenu(m, fileName)) > 0;
        public static void ReloadAllMenus() => partialMenus.RemoveAll(m => !File.Exists(m));
        public static IList<string> PartialMenus => partialMenus.AsReadOnly();

        private static bool SameMenu(string loaded, string name) =>
            string.Equals(Path.GetFullPath(loaded), Path.IsPathRooted(name) ? Path.GetFullPath(name) : name, StringComparison.OrdinalIgnoreCase)
            || string.Equals(Path.GetFileName(loaded), name, StringComparison.OrdinalIgnoreCase);

        // What the host does when it has nothing to do, and when it closes.
        public static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);
        /// <summary>
        /// Only the two events are raised and nothing closes, whereas AutoCAD's Quit ends the
        /// application.
        /// </summary>
        public static void Quit() { QuitWillStart?.Invoke(null, EventArgs.Empty); BeginQuit?.Invoke(null, EventArgs.Empty); }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    using CoreApp = Core.Application;

    public static class Application
    {
        public static DocumentCollection DocumentManager => CoreApp.DocumentManager;
        public static Version Version => CoreApp.Version;
        public static event EventHandler Idle { add => CoreApp.Idle += value; remove => CoreApp.Idle -= value; }
        public static event EventHandler QuitWillStart { add => CoreApp.QuitWillStart += value; remove => CoreApp.QuitWillStart -= value; }
        public static event EventHandler BeginQuit { add => CoreApp.BeginQuit += value; remove => CoreApp.BeginQuit -= value; }
        public static event SystemVariableChangedEventHandler SystemVariableChanged { add => CoreApp.SystemVariableChanged += value; remove => CoreApp.SystemVariableChanged -= value; }
        public static object GetSystemVariable(string name) => CoreApp.GetSystemVariable(name);
        public static void SetSystemVariable(string name, object value) => CoreApp.SetSystemVariable(name, value);
        public static bool LoadPartialMenu(string fileName) => CoreApp.LoadPartialMenu(fileName);
        public static bool UnloadPartialMenu(string fileName) => CoreApp.UnloadPartialMenu(fileName);
        public static void ReloadAllMenus() => CoreApp.ReloadAllMenus();
    }

    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);
    public class SystemVariableChangedEventArgs : EventArgs
    {
        internal SystemVariableChangedEventArgs(string name) { Name = name; }
        public string Name { get; }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);
    public class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public delegate void DocumentDestroyedEventHandler(object sender, DocumentDestroyedEventArgs e);
    public class DocumentDestroyedEventArgs : EventArgs
    {
        internal DocumentDestroyedEventArgs(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);
    public class CommandEventArgs : EventArgs
    {
        internal CommandEventArgs(string name) { GlobalCommandName = name; }
        public string GlobalCommandName { get; }
    }

    public delegate void DocumentBeginCloseEventHandler(object sender, DocumentBeginCloseEventArgs e);
    public class DocumentBeginCloseEventArgs : EventArgs { }

    public delegate void DrawingOpenEventHandler(object sender, DrawingOpenEventArgs e);
    public class DrawingOpenEventArgs : EventArgs
    {
        internal DrawingOpenEventArgs(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }

    // The open documents; one of them is active. Activation and closing raise the events in the host's order.
    public class DocumentCollection : IEnumerable
    {
        private readonly List<Document> documents = new List<Document>();
        private Document active;
        internal DocumentCollection() { }

        public IEnumerator GetEnumerator() => documents.ToList().GetEnumerator();

        public Document MdiActiveDocument
        {
            get => active;
            set
            {
                if (value == active) return;
                if (active != null) DocumentToBeDeactivated?.Invoke(this, new DocumentCollectionEventArgs(active));
                if (value != null) DocumentToBeActivated?.Invoke(this, new DocumentCollectionEventArgs(value));
                active = value;
                if (value == null) return;
                DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(value));
                DocumentBecameCurrent?.Invoke(this, new DocumentCollectionEventArgs(value));
            }
        }

        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentCollectionEventHandler DocumentBecameCurrent;
        public event DocumentCollectionEventHandler DocumentToBeActivated;
        public event DocumentCollectionEventHandler DocumentToBeDeactivated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;
        public event DocumentDestroyedEventHandler DocumentDestroyed;

        // Opens a drawing under this name (one with a folder is a named drawing) and makes it active.
        public Document Add(string fileName)
        {
            var doc = new Document(fileName);
            documents.Add(doc);
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            MdiActiveDocument = doc;
            doc.RaiseOpened();
            return doc;
        }

        internal void Close(Document doc)
        {
            if (!documents.Contains(doc)) return;
            DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(doc));
            documents.Remove(doc);
            if (active == doc) { active = null; MdiActiveDocument = documents.LastOrDefault(); }
            doc.Database.Destroy();
            DocumentDestroyed?.Invoke(this, new DocumentDestroyedEventArgs(doc.Name));
        }
    }

    public class DocumentLock : IDisposable
    {
        internal DocumentLock() { }
        public void Dispose() { }
    }

    public class Document
    {
        internal Document(string fileName)
        {
            Name = fileName;
            Database = new Database(fileName);
            Editor = new Editor(this);
        }

        public string Name { get; }
        public Database Database { get; }
        public Editor Editor { get; }
        public TransactionManager TransactionManager => Database.TransactionManager;
        public bool IsNamedDrawing => Name.IndexOfAny(new[] { '/', '\\' }) >= 0;
        public string CommandInProgress { get; private set; } = "";

        public event CommandEventHandler CommandWillStart;
        public event CommandEventHandler CommandEnded;
        public event DocumentBeginCloseEventHandler BeginDocumentClose;
        public event EventHandler CloseWillStart;
        public event DrawingOpenEventHandler EndDwgOpen;

        /// <summary>
        /// The lock guards nothing and its Dispose is empty, unlike AutoCAD, where a document lock
        /// keeps other code out of the drawing until it is disposed.
        /// </summary>
        public DocumentLock LockDocument() => new DocumentLock();

        // Command strings are recorded on the command line, not run.
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) => Editor.Record("> " + command);

        // Runs a command the host knows by name: the start and end events wrap the action.
        public void RunCommand(string globalName, Action action)
        {
            CommandInProgress = globalName;
            CommandWillStart?.Invoke(this, new CommandEventArgs(globalName));
            try { action(); }
            finally { CommandInProgress = ""; CommandEnded?.Invoke(this, new CommandEventArgs(globalName)); }
        }

        // Closes without saving.
        public void CloseAndDiscard()
        {
            BeginDocumentClose?.Invoke(this, new DocumentBeginCloseEventArgs());
            CloseWillStart?.Invoke(this, EventArgs.Empty);
            Core.Application.DocumentManager.Close(this);
        }

        internal void RaiseOpened() => EndDwgOpen?.Invoke(this, new DrawingOpenEventArgs(Name));
    }
}
