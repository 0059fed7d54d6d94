// Stand-in for AutoCAD's Autodesk.AutoCAD.EditorInput: an editor that records its command line, answers prompts from a queue, keeps the current view and selects by window.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { None = 5000, OK = 5100, Keyword = -5005, Cancel = -5002, Error = -5001 }

    public class Editor
    {
        private readonly Document document;
        internal Editor(Document document) { this.document = document; }

        // The command line: messages written, prompts shown and command strings sent, in order.
        public List<string> History { get; } = new List<string>();
        // Answers the user would type at the next prompts; an empty answer is Enter.
        public Queue<string> Input { get; } = new Queue<string>();
        internal ViewTableRecord View { get; private set; } = new ViewTableRecord { Width = 1000, Height = 1000 };
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;

        public event PointMonitorEventHandler PointMonitor;

        internal void Record(string line) => History.Add(line);
        public void WriteMessage(string message) => Record(message);

        public ViewTableRecord GetCurrentView() => View.Copy();
        public void SetCurrentView(ViewTableRecord value) { View = value.Copy(); }
        /// <summary>
        /// The body is empty in this stub, whereas AutoCAD refreshes the tiled viewports from the
        /// view records in the database.
        /// </summary>
        public void UpdateTiledViewportsFromDatabase() { }

        // Draws every entity of the current space, and the transients, through the overrules that apply.
        public void Regen()
        {
            var wd = new WorldDraw();
            foreach (ObjectId id in (BlockTableRecord)document.Database.CurrentSpaceId.Object) id.Object.Draw(wd);
            foreach (var t in TransientManager.CurrentTransientManager.Drawables) t.Draw(wd);
            Record("REGEN " + wd.Geometry.Drawn.Count);
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            Record(options.Message + (options.AppendKeywordsToMessage ? " [" + string.Join("/", options.Keywords.Select(k => k.GlobalName)) + "]" : ""));
            string answer = Input.Count > 0 ? Input.Dequeue() : "";
            // Keywords.Default is never consulted here, so an empty answer gives None or Cancel,
            // where AutoCAD returns the default keyword with status OK.
            if (answer.Length == 0)
                return options.AllowNone ? new PromptResult(PromptStatus.None, "") : new PromptResult(PromptStatus.Cancel, "");
            var match = options.Keywords.FirstOrDefault(k => k.GlobalName.StartsWith(answer, StringComparison.OrdinalIgnoreCase));
            return match == null ? new PromptResult(PromptStatus.Cancel, "") : new PromptResult(PromptStatus.Keyword, match.GlobalName);
        }

        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2) => SelectCrossingWindow(pt1, pt2, null);

        // Entities of the current space whose extents meet the window in plan, kept by the filter's entity types.
        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2, SelectionFilter filter)
        {
            var w = new Extents3d(pt1, pt2);
            var hits = new List<ObjectId>();
            foreach (ObjectId id in (BlockTableRecord)document.Database.CurrentSpaceId.Object)
            {
                var e = (Entity)id.Object;
                var b = e.Bounds;
                if (b == null || b.Value.MaxPoint.X < w.MinPoint.X || b.Value.MinPoint.X > w.MaxPoint.X || b.Value.MaxPoint.Y < w.MinPoint.Y || b.Value.MinPoint.Y > w.MaxPoint.Y) continue;
                if (filter != null && !filter.Matches(e)) continue;
                hits.Add(id);
            }
            return new PromptSelectionResult(hits.Count > 0 ? PromptStatus.OK : PromptStatus.Error, hits.Count > 0 ? new SelectionSet(hits) : null);
        }

        // What the host does when the cursor rests on a point: the monitors may add tooltip text, which is returned.
        public string MoveCursor(Point3d point)
        {
            var args = new PointMonitorEventArgs(new InputPointContext(point, new ViewportDrawContext(new Viewport(Matrix3d.Identity, View.Height > 0 ? 1000 / View.Height : 1))));
            PointMonitor?.Invoke(this, args);
            return args.ToolTipText;
        }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string result) { Status = status; StringResult = result; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public class Keyword
    {
        internal Keyword(string name) { GlobalName = name; }
        public string GlobalName { get; }
    }

    public class KeywordCollection : Collection<Keyword>
    {
        public void Add(string globalName) => Add(new Keyword(globalName));
        public string Default { get; set; }
    }

    public class PromptKeywordOptions
    {
        public PromptKeywordOptions(string message) { Message = message; }
        internal string Message { get; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public bool AppendKeywordsToMessage { get; set; }
        public bool AllowNone { get; set; }
    }

    public class SelectionFilter
    {
        private readonly TypedValue[] values;
        public SelectionFilter(TypedValue[] value) { values = value ?? new TypedValue[0]; }
        /// <summary>
        /// Only entity-type entries (group code 0) are tested, and every other group code in the
        /// filter has no effect, whereas AutoCAD applies all of them, such as layer (8) and the
        /// conditional operator codes.
        /// </summary>
        internal bool Matches(Entity e) => values.Where(v => v.TypeCode == (short)DxfCode.Start)
            .All(v => Convert.ToString(v.Value).Split(',').Any(s => string.Equals(s.Trim(), e.DxfName, StringComparison.OrdinalIgnoreCase)));
    }

    public class SelectionSet
    {
        private readonly List<ObjectId> ids;
        internal SelectionSet(List<ObjectId> ids) { this.ids = ids; }
        public int Count => ids.Count;
        public ObjectId[] GetObjectIds() => ids.ToArray();
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public class PromptNestedEntityResult
    {
        private readonly ObjectId[] containers;
        internal PromptNestedEntityResult(ObjectId id, ObjectId[] containers) { ObjectId = id; this.containers = containers; }
        public ObjectId ObjectId { get; }
        public ObjectId[] GetContainers() => (ObjectId[])containers.Clone();
    }

    public class InputPointContext
    {
        internal InputPointContext(Point3d point, ViewportDrawContext drawContext) { RawPoint = ComputedPoint = point; DrawContext = drawContext; }
        public Point3d RawPoint { get; }
        public Point3d ComputedPoint { get; }
        public ViewportDrawContext DrawContext { get; }
    }

    public delegate void PointMonitorEventHandler(object sender, PointMonitorEventArgs e);
    public class PointMonitorEventArgs : EventArgs
    {
        internal PointMonitorEventArgs(InputPointContext context) { Context = context; }
        public InputPointContext Context { get; }
        internal string ToolTipText { get; private set; } = "";
        public void AppendToolTipText(string value) { ToolTipText += value; }
    }

    public class DeviceInputEventArgs : EventArgs
    {
        internal DeviceInputEventArgs(uint message) { Message = message; }
        public uint Message { get; }
        public bool Handled { get; set; }
    }

    public class PointInputEventArgs : EventArgs
    {
        internal PointInputEventArgs(InputPointContext context) { Context = context; }
        public InputPointContext Context { get; }
    }
}
