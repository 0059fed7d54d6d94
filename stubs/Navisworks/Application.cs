// Stand-in for the Navisworks Application, Document, Progress and clash document API: in memory, driven by a host (RegisterPlugin, OpenDocument, RaiseIdle).
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Navisworks.Api.Plugins;

namespace Autodesk.Navisworks.Api
{
    public static class Application
    {
        public static Document ActiveDocument { get; private set; }
        public static ApplicationGui Gui { get; } = new ApplicationGui();
        public static PluginRecords Plugins { get; } = new PluginRecords();
        public static ApiVersion Version { get; } = new ApiVersion();

        public static event EventHandler<EventArgs> Idle;
        public static event EventHandler<EventArgs> ActiveDocumentChanged;
        public static event EventHandler<ProgressBeginningEventArgs> ProgressBeginning;
        public static event EventHandler<ProgressEndedEventArgs> ProgressEnded;
        public static event EventHandler<ProgressUpdatingEventArgs> ProgressUpdating;
        public static event EventHandler<ProgressSubOperationBeganEventArgs> ProgressSubOperationBegan;
        public static event EventHandler<ProgressSubOperationEndedEventArgs> ProgressSubOperationEnded;

        public static Progress BeginProgress(string title)
        {
            ProgressBeginning?.Invoke(null, new ProgressBeginningEventArgs(title));
            return new Progress();
        }

        public static void EndProgress() => ProgressEnded?.Invoke(null, new ProgressEndedEventArgs());

        internal static void OnProgressUpdating() => ProgressUpdating?.Invoke(null, new ProgressUpdatingEventArgs());
        internal static void OnSubOperationBegan() => ProgressSubOperationBegan?.Invoke(null, new ProgressSubOperationBeganEventArgs());
        internal static void OnSubOperationEnded() => ProgressSubOperationEnded?.Invoke(null, new ProgressSubOperationEndedEventArgs());

        // Host side: what Navisworks itself does when it finds a plug-in, idles or loads a model.
        public static PluginRecord RegisterPlugin(Type type) => Plugins.Add(type);

        public static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);

        public static Document OpenDocument(string fileName)
        {
            ActiveDocument = new Document(fileName);
            ActiveDocumentChanged?.Invoke(null, EventArgs.Empty);
            BeginProgress("Loading " + Path.GetFileName(fileName));
            EndProgress();
            return ActiveDocument;
        }
    }

    public class ApplicationGui
    {
        public bool GetDockPanePluginVisibility(string pluginId) => (Application.Plugins.FindPlugin(pluginId)?.LoadedPlugin as DockPanePlugin)?.Visible == true;
    }

    public class ApiVersion
    {
        public string Runtime { get; } = "Navisworks";
        /// <summary>
        /// Fixed here, whereas Navisworks reports the version of the API it runs.
        /// </summary>
        public int ApiMajor { get; } = 1;
        public int ApiMinor { get; } = 0;
    }

    public class Document
    {
        public Document(string fileName) { FileName = fileName; }
        public string FileName { get; }
        public DocumentComments CurrentComments { get; } = new DocumentComments();
        /// <summary>
        /// Never raised here, whereas Navisworks raises it when the document is saved.
        /// </summary>
        public event EventHandler<FileSaveEventArgs> FileSaved;
    }

    public class DocumentComments
    {
        public List<string> Value { get; } = new List<string>();
    }

    public class Progress
    {
        public string WorkingFileName { get; set; }
        /// <summary>
        /// The fraction is ignored and only the updating event is raised.
        /// </summary>
        public void Update(double fraction) => Application.OnProgressUpdating();
        public void BeginSubOperation(double fraction, string name) => Application.OnSubOperationBegan();
        public void EndSubOperation() => Application.OnSubOperationEnded();
    }

    public class PublishProperties { }
    public class DocumentEventArgs : EventArgs { }
    public class FileSaveEventArgs : EventArgs { }
    public class ProgressBeginningEventArgs : EventArgs
    {
        public ProgressBeginningEventArgs(string title) { Title = title; }
        public string Title { get; }
    }
    public class ProgressEndedEventArgs : EventArgs { }
    public class ProgressUpdatingEventArgs : EventArgs { }
    public class ProgressSubOperationBeganEventArgs : EventArgs { }
    public class ProgressSubOperationEndedEventArgs : EventArgs { }
}

namespace Autodesk.Navisworks.Api.Clash
{
    public class DocumentClash
    {
        /// <summary>
        /// Ignores the document and gives a new, empty object on each call, so nothing set through
        /// one is seen through the next, whereas Navisworks keeps one clash state for each
        /// document.
        /// </summary>
        public static DocumentClash ClashInstance(Document document) => new DocumentClash();
        public ClashTestFolder TestsData { get; } = new ClashTestFolder();
    }

    public class ClashTestFolder { }
}
