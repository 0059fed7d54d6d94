// Stand-in for AutoCAD's Autodesk.AutoCAD.GraphicsInterface: drawables, draw contexts that record what is drawn, drawable overrules, transients.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public enum FillType { FillAlways = 1, FillNever = 2 }
    public enum TransientDrawingMode { DirectTopmost = 2 }
    public enum OrientationBehavior { Screen = 1 }
    public enum PositionBehavior { Screen = 1 }

    public abstract class Drawable : RXObject
    {
        // Draws through the drawable overrules that apply, then by itself; the viewport pass runs when the world pass is not complete.
        public bool WorldDraw(WorldDraw wd)
        {
            var o = Overrule.Applicable<DrawableOverrule>(this).FirstOrDefault();
            return o != null ? o.WorldDraw(this, wd) : SubWorldDraw(wd);
        }

        public void ViewportDraw(ViewportDraw vd)
        {
            var o = Overrule.Applicable<DrawableOverrule>(this).FirstOrDefault();
            if (o != null) o.ViewportDraw(this, vd); else SubViewportDraw(vd);
        }

        internal void Draw(WorldDraw wd) { SubSetAttributes(wd.SubEntityTraits); if (!WorldDraw(wd)) ViewportDraw(new ViewportDraw(wd)); }
        protected virtual int SubSetAttributes(DrawableTraits traits) => 0;
        protected internal virtual bool SubWorldDraw(WorldDraw wd) { wd.Geometry.Record("DRAW " + GetType().Name); return true; }
        protected internal virtual void SubViewportDraw(ViewportDraw vd) { }
    }

    public class DrawableOverrule : Overrule
    {
        public virtual bool WorldDraw(Drawable drawable, WorldDraw wd) => drawable.SubWorldDraw(wd);
        public virtual void ViewportDraw(Drawable drawable, ViewportDraw vd) => drawable.SubViewportDraw(vd);
    }

    public abstract class Transient : Drawable
    {
        public static Transient CapturedDrawable { get; set; }
        protected abstract override int SubSetAttributes(DrawableTraits traits);
        protected internal abstract override bool SubWorldDraw(WorldDraw wd);
        protected internal abstract override void SubViewportDraw(ViewportDraw vd);
        protected virtual void OnDeviceInput(DeviceInputEventArgs e) { }
        protected virtual void OnPointInput(PointInputEventArgs e) { }
        // Disposing a transient does not erase it: the manager keeps drawing it and can no longer erase it.
        internal bool IsDisposed { get; private set; }
        public override void Dispose() { IsDisposed = true; }
    }

    // Keeps the transients added; a regen draws them after the entities.
    public class TransientManager : IDisposable
    {
        private readonly List<Drawable> transients = new List<Drawable>();
        public static TransientManager CurrentTransientManager { get; } = new TransientManager();
        /// <summary>
        /// This stub ignores the drawing mode, sub-mode and viewport numbers, whereas AutoCAD draws
        /// the transient in that mode and only in the listed viewports.
        /// </summary>
        public bool AddTransient(Drawable drawable, TransientDrawingMode mode, int subDrawingMode, IntegerCollection viewportNumbers)
        {
            if (drawable == null || transients.Contains(drawable)) return false;
            transients.Add(drawable);
            return true;
        }
        public bool EraseTransient(Drawable drawable, IntegerCollection viewportNumbers)
        {
            if (drawable is Transient t && t.IsDisposed) throw new ObjectDisposedException(drawable.GetType().Name);
            return Erase(drawable);
        }
        /// <summary>
        /// UpdateTransient does nothing in this stub, whereas AutoCAD redraws the transient.
        /// </summary>
        public void UpdateTransient(Drawable drawable, IntegerCollection viewportNumbers) { }
        internal bool Erase(Drawable drawable) => transients.Remove(drawable);
        internal IEnumerable<Drawable> Drawables => transients.ToList();
        public void Dispose() { }
    }

    public class DrawableTraits
    {
        public short Color { get; set; }
        public EntityColor TrueColor { get; set; }
        public FillType FillType { get; set; } = FillType.FillNever;
        public Transparency Transparency { get; set; } = new Transparency(TransparencyMethod.ByLayer);
    }

    public class SubEntityTraits : DrawableTraits { }

    // Records each primitive drawn, with the colour set at the time.
    public class Geometry
    {
        private readonly Stack<Matrix3d> transforms = new Stack<Matrix3d>();
        private readonly SubEntityTraits traits;
        internal Geometry(SubEntityTraits traits) { this.traits = traits; }
        internal List<string> Drawn { get; } = new List<string>();
        internal void Record(string what) => Drawn.Add(what + " color " + traits.Color);
        // Draws the value by itself, with the traits set now; overrules are not applied again.
        public bool Draw(Drawable value)
        {
            if (value == null) return false;
            var wd = new WorldDraw(this, traits);
            if (!value.SubWorldDraw(wd)) value.SubViewportDraw(new ViewportDraw(wd));
            return true;
        }
        public bool WorldLine(Point3d start, Point3d end) { Record("LINE " + start + " " + end); return true; }
        public bool Circle(Point3d center, double radius, Vector3d normal) { Record("CIRCLE " + center + " " + radius); return true; }
        public bool Text(Point3d position, Vector3d normal, Vector3d direction, string message, bool raw, TextStyle style) { Record("TEXT " + position + " " + message); return true; }
        /// <summary>
        /// The stub pushes an identity matrix whatever the behaviour, whereas AutoCAD pushes a
        /// transform that keeps the geometry's orientation fixed to the screen.
        /// </summary>
        public Matrix3d PushOrientationTransform(OrientationBehavior behavior) => Push(Matrix3d.Identity);
        public Matrix3d PushPositionTransform(PositionBehavior behavior, Point2d offset) => Push(Matrix3d.Displacement(new Vector3d(offset.X, offset.Y, 0)));
        public bool PopModelTransform() { if (transforms.Count == 0) return false; transforms.Pop(); return true; }
        private Matrix3d Push(Matrix3d m) { transforms.Push(transforms.Count == 0 ? m : transforms.Peek() * m); return transforms.Peek(); }
    }

    public class WorldDraw
    {
        internal WorldDraw() { SubEntityTraits = new SubEntityTraits(); Geometry = new Geometry(SubEntityTraits); }
        internal WorldDraw(Geometry geometry, SubEntityTraits traits) { Geometry = geometry; SubEntityTraits = traits; }
        public Geometry Geometry { get; }
        public SubEntityTraits SubEntityTraits { get; }
    }

    public class ViewportDraw
    {
        internal ViewportDraw(WorldDraw wd) { SubEntityTraits = wd.SubEntityTraits; Geometry = wd.Geometry; }
        public Geometry Geometry { get; }
        public SubEntityTraits SubEntityTraits { get; }
    }

    public class FontDescriptor
    {
        public FontDescriptor(string typeface, bool bold, bool italic, int characterSet, int pitchAndFamily) { TypeFace = typeface; }
        internal string TypeFace { get; }
    }

    public class TextStyle
    {
        public TextStyle() { }
        /// <summary>
        /// Only the font name and the text size are kept in this stub; AutoCAD's TextStyle also
        /// keeps the scale, oblique angle, tracking and flags.
        /// </summary>
        public TextStyle(string fontName, string bigFontName, double textSize, double xScale, double obliqueAngle, double trackingPercent,
            bool isBackward, bool isUpsideDown, bool isVertical, bool isOverlined, bool isUnderlined, bool isStrikethrough, string styleName)
        {
            Font = new FontDescriptor(fontName, false, false, 0, 0); TextSize = textSize;
        }
        public FontDescriptor Font { get; set; }
        public double TextSize { get; set; }
    }

    public class EdgeData { }
    public class FaceData { }
    public class VertexData { }

    public class Viewport
    {
        internal Viewport(Matrix3d worldToEye, double pixelsPerUnit) { WorldToEyeTransform = worldToEye; this.pixelsPerUnit = pixelsPerUnit; }
        private readonly double pixelsPerUnit;
        public Matrix3d WorldToEyeTransform { get; }
        /// <summary>
        /// The stub ignores the point and returns one fixed density, whereas in AutoCAD the value
        /// can vary with the point in a perspective view.
        /// </summary>
        public Point2d GetNumPixelsInUnitSquare(Point3d point) => new Point2d(pixelsPerUnit, pixelsPerUnit);
    }

    public class ViewportDrawContext
    {
        internal ViewportDrawContext(Viewport viewport) { Viewport = viewport; }
        public Viewport Viewport { get; }
    }
}
