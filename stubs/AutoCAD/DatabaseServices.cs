// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices: an in-memory drawing database with ids, handles, owners, transactions, tables, dictionaries, entities and xrefs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1 }
    public enum DxfCode { Start = 0 }
    public enum XrefStatus { NotAnXref, Resolved, Unloaded, FileNotFound }
    public enum MeasurementValue { English = 0, Metric = 1 }
    public enum SubentityType { Null = 0 }
    public enum HighlightStyle { None = 0, Standard = 1 }
    public enum OrthographicView { NonOrthoView = 0 }

    public struct Handle
    {
        public Handle(long value) { Value = value; }
        internal long Value { get; }
        public static bool operator ==(Handle a, Handle b) => a.Value == b.Value;
        public static bool operator !=(Handle a, Handle b) => a.Value != b.Value;
        public override bool Equals(object obj) => obj is Handle h && h.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString("X");
    }

    // An id points at the object it names; ids of the same object are equal.
    public struct ObjectId
    {
        internal ObjectId(DBObject obj) { Object = obj; }
        internal DBObject Object { get; }
        public static ObjectId Null => default(ObjectId);
        public bool IsNull => Object == null;
        internal bool IsErased => Object != null && Object.IsErased;
        public Handle Handle => Object?.Handle ?? default(Handle);
        /// <summary>
        /// This opens the object directly, with no transaction needed, unlike AutoCAD, where
        /// ObjectId.GetObject opens it through the top transaction of the database's transaction
        /// manager.
        /// </summary>
        public DBObject GetObject(OpenMode mode) => Transaction.Open(this, mode);
        public static bool operator ==(ObjectId a, ObjectId b) => a.Object == b.Object;
        public static bool operator !=(ObjectId a, ObjectId b) => a.Object != b.Object;
        public override bool Equals(object obj) => obj is ObjectId o && o.Object == Object;
        public override int GetHashCode() => Object?.GetHashCode() ?? 0;
        public override string ToString() => "(" + Handle.Value + ")";
    }

    public class ObjectIdCollection : Collection<ObjectId>
    {
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) { foreach (var id in ids) Add(id); }
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        internal short TypeCode { get; }
        public object Value { get; }
    }

    public class ResultBuffer : IEnumerable
    {
        private readonly List<TypedValue> values;
        public ResultBuffer(params TypedValue[] values) { this.values = new List<TypedValue>(values); }
        public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(values);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ResultBufferEnumerator : IEnumerator
    {
        private readonly List<TypedValue> values;
        private int index = -1;
        internal ResultBufferEnumerator(List<TypedValue> values) { this.values = values; }
        public TypedValue Current => values[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < values.Count;
        public void Reset() { index = -1; }
    }

    public struct SubentityId
    {
        public SubentityId(SubentityType type, IntPtr index) { }
    }

    public class FullSubentityPath
    {
        /// <summary>
        /// Both arguments are dropped here, and the path holds nothing, unlike AutoCAD, whose path
        /// keeps the ids and the subentity id and returns them through GetObjectIds and SubentId.
        /// </summary>
        public FullSubentityPath(ObjectId[] ids, SubentityId subentId) { }
        public static FullSubentityPath Null => new FullSubentityPath(new ObjectId[0], new SubentityId());
    }

    public static class HostApplicationServices
    {
        private static Database working;
        // The database set last, else the active document's.
        public static Database WorkingDatabase
        {
            get => working ?? ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database;
            set => working = value;
        }
    }

    public delegate void DatabaseIOEventHandler(object sender, DatabaseIOEventArgs e);
    public class DatabaseIOEventArgs : EventArgs
    {
        internal DatabaseIOEventArgs(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }

    public class Database
    {
        private readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        private long nextHandle = 1;

        // A new drawing: block, view and viewport tables, the named-objects and visual-style dictionaries.
        internal Database(string fileName)
        {
            Filename = fileName ?? "";
            TransactionManager = new TransactionManager(this);
            var nod = new DBDictionary(); Register(nod, null);
            NamedObjectsDictionaryId = nod.ObjectId;
            var blocks = new BlockTable(); Register(blocks, null); BlockTableId = blocks.ObjectId;
            var model = new BlockTableRecord { Name = "*Model_Space" }; blocks.Add(model);
            blocks.Add(new BlockTableRecord { Name = "*Paper_Space" });
            CurrentSpaceId = model.ObjectId;
            var views = new ViewTable(); Register(views, null); ViewTableId = views.ObjectId;
            var vports = new ViewportTable(); Register(vports, null); ViewportTableId = vports.ObjectId;
            vports.Add(new ViewportTableRecord { Name = "*Active", UpperRightCorner = new Point2d(1, 1) });
            var styles = new DBDictionary();
            nod.SetAt("ACAD_VISUALSTYLE", styles);
            VisualStyleDictionaryId = styles.ObjectId;
            foreach (var name in new[] { "2dWireframe", "Wireframe", "Hidden", "Realistic", "Conceptual", "Shaded" })
                styles.SetAt(name, new DBObject());
        }

        public string Filename { get; internal set; }
        public TransactionManager TransactionManager { get; }
        public ObjectId NamedObjectsDictionaryId { get; }
        public ObjectId BlockTableId { get; }
        public ObjectId ViewTableId { get; }
        public ObjectId ViewportTableId { get; }
        public ObjectId VisualStyleDictionaryId { get; }
        /// <summary>
        /// This is fixed to model space at construction and does not follow TileMode, unlike
        /// AutoCAD, where it gives the paper space block while a layout is current.
        /// </summary>
        public ObjectId CurrentSpaceId { get; }
        public bool TileMode { get; internal set; } = true;
        public MeasurementValue Measurement { get; internal set; }
        public Point3d Extmin => SpaceExtents("*Model_Space").MinPoint;
        public Point3d Extmax => SpaceExtents("*Model_Space").MaxPoint;
        public Point3d Pextmin => SpaceExtents("*Paper_Space").MinPoint;
        public Point3d Pextmax => SpaceExtents("*Paper_Space").MaxPoint;

        public event DatabaseIOEventHandler BeginSave;
        public event DatabaseIOEventHandler SaveComplete;
        public event EventHandler DatabaseToBeDestroyed;

        // Extents are worked out from the entities when read.
        public void UpdateExt(bool bestFit) { }

        public bool TryGetObjectId(Handle handle, out ObjectId id)
        {
            id = objects.TryGetValue(handle.Value, out DBObject o) && !o.IsErased ? o.ObjectId : ObjectId.Null;
            return !id.IsNull;
        }

        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            if (TryGetObjectId(objHandle, out ObjectId id)) return id;
            throw new Runtime.Exception("eUnknownHandle");
        }

        // Writes nothing: raises the save events under the new name.
        public void SaveAs(string fileName)
        {
            BeginSave?.Invoke(this, new DatabaseIOEventArgs(fileName));
            Filename = fileName;
            SaveComplete?.Invoke(this, new DatabaseIOEventArgs(fileName));
        }

        internal void Destroy() { DatabaseToBeDestroyed?.Invoke(this, EventArgs.Empty); }

        // Xrefs: a block table record with a path; its drawing is the open document of that name, else an empty database while the file exists.
        public ObjectId OverlayXref(string fileName, string blockName)
        {
            var blocks = (BlockTable)BlockTableId.Object;
            if (blocks.Has(blockName)) throw new Runtime.Exception("eDuplicateRecordName");
            var btr = new BlockTableRecord { Name = blockName, PathName = fileName, IsFromExternalReference = true };
            blocks.Add(btr);
            btr.ResolveXref();
            return btr.ObjectId;
        }

        public void DetachXref(ObjectId xrefId)
        {
            var btr = xrefId.Object as BlockTableRecord;
            if (btr == null || !btr.IsFromExternalReference) throw new Runtime.Exception("eNotAnXref");
            foreach (var r in objects.Values.OfType<BlockReference>().Where(r => r.BlockTableRecord == xrefId).ToList()) r.Erase();
            btr.Erase();
        }

        public void ReloadXrefs(ObjectIdCollection xrefIds) { foreach (var id in xrefIds) { var b = Xref(id); b.Unloaded = false; b.ResolveXref(); } }
        public void UnloadXrefs(ObjectIdCollection xrefIds) { foreach (var id in xrefIds) { var b = Xref(id); b.Unloaded = true; b.XrefDatabase = null; } }
        public void ResolveXrefs(bool useThreadEngine, bool doNewOnly) { foreach (var b in Xrefs()) if (!b.Unloaded && (!doNewOnly || b.XrefDatabase == null)) b.ResolveXref(); }

        public XrefGraph GetHostDwgXrefGraph(bool includeGhosts) => new XrefGraph(this, Xrefs());

        private BlockTableRecord Xref(ObjectId id) =>
            id.Object is BlockTableRecord b && b.IsFromExternalReference && !b.IsErased ? b : throw new Runtime.Exception("eNotAnXref");

        private List<BlockTableRecord> Xrefs() =>
            ((BlockTable)BlockTableId.Object).Records().OfType<BlockTableRecord>().Where(b => b.IsFromExternalReference).ToList();

        private Extents3d SpaceExtents(string space)
        {
            var btr = (BlockTableRecord)((BlockTable)BlockTableId.Object)[space].Object;
            Extents3d? ext = null;
            foreach (var e in btr.Entities())
            {
                var b = e.Bounds;
                if (b == null) continue;
                if (ext == null) ext = b;
                else { var x = ext.Value; x.AddPoint(b.Value.MinPoint); x.AddPoint(b.Value.MaxPoint); ext = x; }
            }
            // A space with no bounded entities gives a zero box at the origin here, unlike
            // AutoCAD, where an empty drawing reports EXTMIN as 1E+20 and EXTMAX as -1E+20 on each
            // axis.
            return ext ?? new Extents3d(Point3d.Origin, Point3d.Origin);
        }

        // Gives the object a handle and an owner in this database.
        internal ObjectId Register(DBObject obj, DBObject owner)
        {
            if (obj.Database != null) throw new Runtime.Exception("eAlreadyInDb");
            obj.Database = this;
            obj.Handle = new Handle(nextHandle++);
            obj.OwnerId = owner?.ObjectId ?? ObjectId.Null;
            objects[obj.Handle.Value] = obj;
            Transaction.Top(this)?.Created.Add(obj);
            return obj.ObjectId;
        }
    }

    public class TransactionManager
    {
        private readonly Database database;
        internal TransactionManager(Database database) { this.database = database; }
        public Transaction StartTransaction() => new Transaction(database);
        public OpenCloseTransaction StartOpenCloseTransaction() => new OpenCloseTransaction(database);
    }

    // Objects are live: a transaction hands them out; one that ends without Commit erases the objects added under it.
    public class Transaction : IDisposable
    {
        private static readonly List<Transaction> open = new List<Transaction>();
        private readonly Database database;
        private bool ended;
        internal readonly List<DBObject> Created = new List<DBObject>();

        internal Transaction(Database database) { this.database = database; open.Add(this); }

        internal static Transaction Top(Database db) => open.LastOrDefault(t => t.database == db);

        internal static DBObject Open(ObjectId id, OpenMode mode)
        {
            if (id.IsNull) throw new Runtime.Exception("eNullObjectId");
            if (id.Object.IsErased) throw new Runtime.Exception("eWasErased");
            id.Object.IsWriteEnabled = mode == OpenMode.ForWrite;
            return id.Object;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode) => Open(id, mode);
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (obj.Database == null) throw new Runtime.Exception("eNoDatabase");
            if (add) { if (!Created.Contains(obj)) Created.Add(obj); } else obj.Erase();
        }
        public void Commit() { End(); Created.Clear(); }
        /// <summary>
        /// Only objects added under this transaction are undone, by erasing them. Changes made to
        /// existing objects opened through it stay, unlike AutoCAD, where Abort rolls those changes
        /// back too.
        /// </summary>
        public void Abort() { if (!ended) foreach (var o in Created) o.Erase(); End(); }
        public void Dispose() => Abort();
        private void End() { ended = true; open.Remove(this); }
    }

    public class OpenCloseTransaction : Transaction
    {
        internal OpenCloseTransaction(Database database) : base(database) { }
    }

    public class DBObject : Drawable
    {
        public Database Database { get; internal set; }
        public Handle Handle { get; internal set; }
        public ObjectId ObjectId => Database == null ? ObjectId.Null : new ObjectId(this);
        public ObjectId Id => ObjectId;
        public ObjectId OwnerId { get; internal set; }
        internal bool IsErased { get; private set; }
        public bool IsWriteEnabled { get; internal set; }
        public void UpgradeOpen() { if (IsWriteEnabled) throw new Runtime.Exception("eWasOpenForWrite"); IsWriteEnabled = true; }
        public void DowngradeOpen() { IsWriteEnabled = false; }
        /// <summary>
        /// Erase does not check IsWriteEnabled here, unlike AutoCAD, which throws eNotOpenForWrite
        /// when the object is open only for read.
        /// </summary>
        public void Erase() { IsErased = true; }
        // A copy that belongs to no database.
        public virtual object Clone()
        {
            var copy = (DBObject)MemberwiseClone();
            copy.Database = null; copy.Handle = default(Handle); copy.OwnerId = ObjectId.Null; copy.IsErased = false;
            return copy;
        }
    }

    public abstract class Entity : DBObject
    {
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        public int ColorIndex { get => Color.ColorIndex; set => Color = Color.FromColorIndex(ColorMethod.ByAci, (short)value); }
        public Transparency Transparency { get; set; } = new Transparency(TransparencyMethod.ByLayer);
        internal abstract string DxfName { get; }
        internal bool Highlighted { get; private set; }
        public virtual Extents3d GeometricExtents => Bounds ?? throw new Runtime.Exception("eInvalidExtents");
        public virtual Extents3d? Bounds => null;
        /// <summary>
        /// This base does nothing, so Circle, DBText and MLeader keep their geometry when
        /// transformed, unlike AutoCAD, where each entity moves by the matrix.
        /// </summary>
        public virtual void TransformBy(Matrix3d transform) { }

        public void Highlight() => Highlight(FullSubentityPath.Null, false);
        public void Unhighlight() => Unhighlight(FullSubentityPath.Null, false);
        // Goes through the highlight overrules that apply, the first of which ends in the plain highlight.
        public void Highlight(FullSubentityPath subId, bool highlightAll)
        {
            var o = Overrule.Applicable<HighlightOverrule>(this).FirstOrDefault();
            if (o != null) o.Highlight(this, subId, highlightAll); else Highlighted = true;
        }
        public void Unhighlight(FullSubentityPath subId, bool highlightAll)
        {
            var o = Overrule.Applicable<HighlightOverrule>(this).FirstOrDefault();
            if (o != null) o.Unhighlight(this, subId, highlightAll); else Highlighted = false;
        }
        internal void SetHighlight(bool on) { Highlighted = on; }
        public HighlightStyle HighlightState(FullSubentityPath subId) => Highlighted ? HighlightStyle.Standard : HighlightStyle.None;
    }

    public class HighlightOverrule : Overrule
    {
        public virtual void Highlight(Entity entity, FullSubentityPath subId, bool highlightAll) => entity.SetHighlight(true);
        public virtual void Unhighlight(Entity entity, FullSubentityPath subId, bool highlightAll) => entity.SetHighlight(false);
    }

    public class Line : Entity
    {
        public Line(Point3d start, Point3d end) { StartPoint = start; EndPoint = end; }
        public Point3d StartPoint { get; set; }
        public Point3d EndPoint { get; set; }
        internal override string DxfName => "LINE";
        public override Extents3d? Bounds => new Extents3d(StartPoint, EndPoint);
        public override void TransformBy(Matrix3d m) { StartPoint = StartPoint.TransformBy(m); EndPoint = EndPoint.TransformBy(m); }
    }

    /// <summary>
    /// These three have no Bounds here, so GeometricExtents throws eInvalidExtents for them and the
    /// extents code skips them, unlike AutoCAD, which returns their real extents.
    /// </summary>
    public class Circle : Entity { internal override string DxfName => "CIRCLE"; }
    public class DBText : Entity { internal override string DxfName => "TEXT"; }
    public class MLeader : Entity { internal override string DxfName => "MULTILEADER"; }

    public class BlockReference : Entity
    {
        public BlockReference(Point3d position, ObjectId blockTableRecord) { BlockTransform = Matrix3d.Displacement(position - Point3d.Origin); BlockTableRecord = blockTableRecord; }
        public ObjectId BlockTableRecord { get; }
        public Matrix3d BlockTransform { get; set; }
        internal override string DxfName => "INSERT";
        public override void TransformBy(Matrix3d m) { BlockTransform = m * BlockTransform; }
        // The extents of the block's entities (an xref's model space) placed by the block transform.
        public override Extents3d? Bounds
        {
            get
            {
                var btr = BlockTableRecord.Object as BlockTableRecord;
                IEnumerable<Entity> ents = btr == null ? Enumerable.Empty<Entity>() : btr.IsFromExternalReference
                    ? (btr.XrefDatabase == null ? Enumerable.Empty<Entity>() : ((BlockTableRecord)btr.XrefDatabase.CurrentSpaceId.Object).Entities())
                    : btr.Entities();
                Extents3d? ext = null;
                foreach (var b in ents.Select(e => e.Bounds).Where(b => b != null))
                {
                    var t = b.Value; t.TransformBy(BlockTransform);
                    if (ext == null) ext = t; else { var x = ext.Value; x.AddPoint(t.MinPoint); x.AddPoint(t.MaxPoint); ext = x; }
                }
                return ext;
            }
        }
    }

    public class DBDictionary : DBObject
    {
        private readonly SortedDictionary<string, ObjectId> entries = new SortedDictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);
        public ObjectId this[string key] => GetAt(key);
        internal bool Contains(string key) => entries.TryGetValue(key, out ObjectId id) && !id.IsErased;
        public ObjectId GetAt(string key) => Contains(key) ? entries[key] : throw new Runtime.Exception("eKeyNotFound");
        public ObjectId SetAt(string key, DBObject value)
        {
            if (Database == null) throw new Runtime.Exception("eNoDatabase");
            if (value.Database == null) Database.Register(value, this);
            entries[key] = value.ObjectId;
            return value.ObjectId;
        }
        public ObjectId Remove(string key) { ObjectId id = GetAt(key); entries.Remove(key); return id; }
    }

    public class Xrecord : DBObject
    {
        public ResultBuffer Data { get; set; }
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public abstract class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        private readonly List<SymbolTableRecord> records = new List<SymbolTableRecord>();
        internal IEnumerable<SymbolTableRecord> Records() => records.Where(r => !r.IsErased);
        public bool Has(string name) => Records().Any(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        public ObjectId this[string name] => (Records().FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase)) ?? throw new Runtime.Exception("eKeyNotFound")).ObjectId;
        /// <summary>
        /// No name check is made here, so a second record with an existing name is added and the
        /// indexer finds the first one. AutoCAD instead throws eDuplicateRecordName.
        /// </summary>
        public ObjectId Add(SymbolTableRecord record)
        {
            if (Database == null) throw new Runtime.Exception("eNoDatabase");
            Database.Register(record, this);
            records.Add(record);
            return record.ObjectId;
        }
        public SymbolTableEnumerator GetEnumerator() => new SymbolTableEnumerator(Records().Select(r => r.ObjectId).ToList());
        IEnumerator<ObjectId> IEnumerable<ObjectId>.GetEnumerator() => GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SymbolTableEnumerator : IEnumerator<ObjectId>
    {
        private readonly List<ObjectId> ids;
        private int index = -1;
        internal SymbolTableEnumerator(List<ObjectId> ids) { this.ids = ids; }
        public ObjectId Current => ids[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < ids.Count;
        public void Reset() { index = -1; }
        public void Dispose() { }
    }

    public class BlockTable : SymbolTable { }
    public class ViewTable : SymbolTable { }
    public class ViewportTable : SymbolTable { }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        private readonly List<Entity> entities = new List<Entity>();
        public string PathName { get; set; } = "";
        public bool IsFromExternalReference { get; internal set; }
        internal bool Unloaded { get; set; }
        internal Database XrefDatabase { get; set; }
        internal XrefStatus XrefStatus =>
            !IsFromExternalReference ? XrefStatus.NotAnXref : Unloaded ? XrefStatus.Unloaded : XrefDatabase == null ? XrefStatus.FileNotFound : XrefStatus.Resolved;

        public ObjectId AppendEntity(Entity entity)
        {
            if (Database == null) throw new Runtime.Exception("eNoDatabase");
            Database.Register(entity, this);
            entities.Add(entity);
            return entity.ObjectId;
        }

        internal IEnumerable<Entity> Entities() => entities.Where(e => !e.IsErased);

        // The drawing an xref path names: an open document of that file, else an empty database when the file exists.
        internal void ResolveXref()
        {
            string path = PathName.Replace('\\', '/');
            var doc = ApplicationServices.Core.Application.DocumentManager.Cast<Document>().FirstOrDefault(d => string.Equals(d.Database.Filename.Replace('\\', '/'), path, StringComparison.OrdinalIgnoreCase));
            XrefDatabase = doc?.Database ?? (XrefDatabase?.Filename == PathName ? XrefDatabase : File.Exists(path) ? new Database(PathName) : null);
        }

        public BlockTableRecordEnumerator GetEnumerator() => new BlockTableRecordEnumerator(Entities().Select(e => e.ObjectId).ToList());
        IEnumerator<ObjectId> IEnumerable<ObjectId>.GetEnumerator() => GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BlockTableRecordEnumerator : SymbolTableEnumerator
    {
        internal BlockTableRecordEnumerator(List<ObjectId> ids) : base(ids) { }
    }

    public class ViewTableRecord : SymbolTableRecord
    {
        public Point2d CenterPoint { get; set; }
        public double Height { get; set; } = 1;
        public double Width { get; set; } = 1;
        public Point3d Target { get; set; }
        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;
        public double ViewTwist { get; set; }
        // A view that is not orthographic keeps the direction it has.
        public void SetViewDirection(OrthographicView view) { }
        public bool BackClipEnabled { get; set; }
        public bool FrontClipEnabled { get; set; }
        internal ViewTableRecord Copy() => (ViewTableRecord)Clone();
    }

    public class ViewportTableRecord : SymbolTableRecord
    {
        public ObjectId VisualStyleId { get; set; }
        public Point2d LowerLeftCorner { get; set; }
        public Point2d UpperRightCorner { get; set; }
    }

    public class GraphNode { }

    public class XrefGraphNode : GraphNode
    {
        internal XrefGraphNode(string name, ObjectId btrId, XrefStatus status, Database db) { Name = name; BlockTableRecordId = btrId; XrefStatus = status; Database = db; }
        public string Name { get; }
        public ObjectId BlockTableRecordId { get; }
        public XrefStatus XrefStatus { get; }
        public Database Database { get; }
    }

    // Node 0 is the host drawing, then one node per xref of it.
    public class XrefGraph
    {
        private readonly List<XrefGraphNode> nodes = new List<XrefGraphNode>();
        internal XrefGraph(Database host, List<BlockTableRecord> xrefs)
        {
            nodes.Add(new XrefGraphNode(Path.GetFileNameWithoutExtension(host.Filename), ObjectId.Null, XrefStatus.NotAnXref, host));
            foreach (var b in xrefs) nodes.Add(new XrefGraphNode(b.Name, b.ObjectId, b.XrefStatus, b.Unloaded ? null : b.XrefDatabase));
        }
        public int NumNodes => nodes.Count;
        public GraphNode RootNode => nodes[0];
        public XrefGraphNode GetXrefNode(int index) => nodes[index];
        public XrefGraphNode GetXrefNode(string name) => nodes.FirstOrDefault(n => string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase));
        public XrefGraphNode GetXrefNode(ObjectId btrId) => nodes.FirstOrDefault(n => !btrId.IsNull && n.BlockTableRecordId == btrId);
    }
}
