/*
 * Shows clash labels in AutoCAD as transient graphics and keeps typed lists of labels and of
 * entity/clash-result pairs. A ClashLabelGraphic is built with a box point, a text point, a
 * caption, a color index and the editor, and it reads these later when AutoCAD calls its draw
 * overrides. SubWorldDraw draws a colored line from the box point to the text point, then the
 * caption turned to face the current view. SubViewportDraw draws the caption again through the
 * ViewportDraw overload of DrawCaption, inside screen-oriented transforms. The two collections
 * wrap CollectionBase with Add methods. TaggedClash pairs one entity with one clash result.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using ClashEditor;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace ClashEditor
{
    class MarkupHelper
    {
    }
}

namespace ClashEditor
{
    /// <summary>
    /// The fields hold everything the draw overrides read; the editor is kept because SubWorldDraw
    /// asks it for the current view direction each time it draws.
    /// </summary>
    class ClashLabelGraphic : Transient, IDisposable
    {

        //------------ Variables of the class are defined here ------------//

        private string CaptionText;
        private Editor CurrentEditor;
        /// <summary>
        /// Cast to short whenever it is assigned to SubEntityTraits.Color, so it acts as a color
        /// index.
        /// </summary>
        private int FontColor;
        private Point3d ClashPointBox;
        private Point3d TagPoint;
        private TextStyle textstyle;
        private Point3dCollection m_Points;
        private IntegerCollection m_EdgeIndices;
        private EdgeData m_EdgeData;
        private FaceData m_FaceData;
        private VertexData m_VertexData;

        /// <summary>
        /// This constructor sets no fields, so textstyle and CurrentEditor stay null.
        /// </summary>
        internal ClashLabelGraphic() // Constructor of the warnings in AutoCAD Views
        { }

        internal ClashLabelGraphic(Point3d boxPoint, Point3d textPoint, string text, int color, Editor editor)
        {
            CurrentEditor = editor;
            ClashPointBox = boxPoint; // Box Point
            TagPoint = textPoint; // Text Point
            CaptionText = text; // Text
            FontColor = color; // Color for the tag
            textstyle = new TextStyle();
            // Per the FontDescriptor arguments (typeface, bold, italic, charset, pitch and
            // family), the caption is Arial, not bold, italic.
            textstyle.Font = new FontDescriptor("Arial", false, true, 0, 0);
            // This height applies to every caption drawn with this style.
            textstyle.TextSize = 100;
        }

        protected override int SubSetAttributes(DrawableTraits traits)
        {
            // Zero sets no drawable attribute flags.
            return 0;
        }

        protected override void SubViewportDraw(ViewportDraw vd)
        {
            // Only the caption is drawn per viewport; the leader line comes from SubWorldDraw
            // alone.
            DrawCaption(vd.Geometry, vd);
        }

        protected override bool SubWorldDraw(WorldDraw wd)
        {
            try
            {
                // Set the color by the FontColor of Function

                wd.SubEntityTraits.Color = (short)FontColor;

                // Draws a line (tag) between the two points specified
                wd.Geometry.WorldLine(ClashPointBox, TagPoint);

                // Draws the text about the conflict
                wd.Geometry.Text(TagPoint, CurrentEditor.GetCurrentView().ViewDirection, CurrentEditor.GetCurrentView().ViewDirection.GetPerpendicularVector(), CaptionText, true, textstyle);
                return true;
            }
            catch
            {
            }
            // Reached only when a call in the try block throws, for example when CurrentEditor is
            // null.
            return false;
        }

        /// <summary>
        /// Draws a circle with radius 200 at the box point. Its normal is built from the X, Y and Z
        /// of the Target returned by View.CurrentView(), and the circle sits between a screen
        /// orientation push and a screen position push.
        /// </summary>
        private void _LineJump(Geometry geometry, WorldDraw worldDraw)
        {
            if (geometry != null)
            {
                worldDraw.SubEntityTraits.Color = (short)FontColor;

                Autodesk.AutoCAD.Geometry.Matrix3d Orientationtransform = geometry.PushOrientationTransform(OrientationBehavior.Screen);
                // Screen position behavior with a (200, 200) offset; the returned matrix is kept
                // in a local only.
                Autodesk.AutoCAD.Geometry.Matrix3d PositionTransform = geometry.PushPositionTransform(PositionBehavior.Screen, new Autodesk.AutoCAD.Geometry.Point2d(200, 200));

                // Draw a cicle in the Box Point
                geometry.Circle(ClashPointBox, 200, new Autodesk.AutoCAD.Geometry.Vector3d(
                            Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface.View.CurrentView().Target.X,
                            Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface.View.CurrentView().Target.Y,
                            Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface.View.CurrentView().Target.Z));

                // Two pops match the two pushes above. Each push needs one pop so the transform
                // stack stays balanced for geometry drawn after this.
                geometry.PopModelTransform();
                geometry.PopModelTransform();
            }
        }

        /// <summary>
        /// Wraps the leader line in the same screen orientation and (200, 200) position transforms
        /// as _LineJump, then pops both.
        /// </summary>
        private void DrawTagLine(Geometry geometry)
        {
            if (geometry != null)
            {
                // When the camera is manipulated, the boxes always looks to the camera
                Autodesk.AutoCAD.Geometry.Matrix3d Orientationtransform = geometry.PushOrientationTransform(OrientationBehavior.Screen);
                geometry.PushPositionTransform(PositionBehavior.Screen, new Autodesk.AutoCAD.Geometry.Point2d(200, 200));

                // This function draws the tag with the starting point and the ending point 
                geometry.WorldLine(ClashPointBox, TagPoint);

                geometry.PopModelTransform();
                geometry.PopModelTransform();
            }
        }

        /// <summary>
        /// WorldDraw overload: the caption has a fixed +Z normal and +X direction at the text
        /// point, with a (200, 200) screen position offset.
        /// </summary>
        private void DrawCaption(Geometry geometry, WorldDraw worldDraw)
        {
            try
            {
                if (geometry != null)
                {
                    worldDraw.SubEntityTraits.Color = (short)FontColor;
                    geometry.PushOrientationTransform(OrientationBehavior.Screen);
                    Autodesk.AutoCAD.Geometry.Matrix3d PositionTransform = geometry.PushPositionTransform(PositionBehavior.Screen, new Autodesk.AutoCAD.Geometry.Point2d(200, 200));
                    geometry.Text(TagPoint, new Autodesk.AutoCAD.Geometry.Vector3d(0, 0, 1), new Autodesk.AutoCAD.Geometry.Vector3d(1, 0, 0), CaptionText, true, textstyle);

                    geometry.PopModelTransform();
                    geometry.PopModelTransform();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// ViewportDraw overload, the one SubViewportDraw calls. It differs from the WorldDraw
        /// overload only in its (0, 0) position offset and in taking its traits from the viewport
        /// draw.
        /// </summary>
        private void DrawCaption(Geometry geometry, ViewportDraw viewportDraw)
        {
            try
            {
                if (geometry != null)
                {
                    viewportDraw.SubEntityTraits.Color = (short)FontColor;
                    Autodesk.AutoCAD.Geometry.Matrix3d Orientationtransform = geometry.PushOrientationTransform(OrientationBehavior.Screen);

                    Autodesk.AutoCAD.Geometry.Matrix3d PositionTransform = geometry.PushPositionTransform(PositionBehavior.Screen, new Autodesk.AutoCAD.Geometry.Point2d(0, 0));
                    geometry.Text(TagPoint, new Autodesk.AutoCAD.Geometry.Vector3d(0, 0, 1), new Autodesk.AutoCAD.Geometry.Vector3d(1, 0, 0), CaptionText, true, textstyle);
                    
                    geometry.PopModelTransform();
                    geometry.PopModelTransform();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Both input overrides only forward to the base class.
        /// </summary>
        protected override void OnDeviceInput(DeviceInputEventArgs e)
        {
            base.OnDeviceInput(e);
        }

        protected override void OnPointInput(PointInputEventArgs e)
        {
            base.OnPointInput(e);
        }
    }

    /// <summary>
    /// Adds only ClashLabelGraphic items; removal, count and enumeration come from CollectionBase.
    /// </summary>
    class ClashLabelCollection : System.Collections.CollectionBase
    {

        internal ClashLabelCollection()
        {
        }

        internal void Add(ClashLabelGraphic label)
        {
            this.List.Add(label);
        }
    }

    class TaggedClashCollection : System.Collections.CollectionBase
    {
        internal TaggedClashCollection(){}

        /// <summary>
        /// Wraps the entity and clash in a new TaggedClash before storing, so the list holds
        /// TaggedClash items from either overload.
        /// </summary>
        internal void Add(Autodesk.AutoCAD.DatabaseServices.Entity entity, Brasatro.Talsavio.CMSGlobal.ClashReports.ClashResult clash)
        {
            this.List.Add(new TaggedClash(entity, clash));
        }

        internal void Add(TaggedClash taggedClash)
        {
            List.Add(taggedClash);
        }
    }
    /// <summary>
    /// The constructor stores both arguments through the properties without checks, so null values
    /// are kept as given.
    /// </summary>
    class TaggedClash
    { 
        private Autodesk.AutoCAD.DatabaseServices.Entity _ClashingEntity;
        private Brasatro.Talsavio.CMSGlobal.ClashReports.ClashResult _ClashObject;
        internal TaggedClash(
            Autodesk.AutoCAD.DatabaseServices.Entity entity,
            Brasatro.Talsavio.CMSGlobal.ClashReports.ClashResult clash)
        {
            this.TagEntity = entity;
            this.TagClash = clash;
        }
        
        
        internal Autodesk.AutoCAD.DatabaseServices.Entity TagEntity
        {
            get
            {
                return _ClashingEntity;
            }
            set
            {
                _ClashingEntity = value;
            }
        }

        internal Brasatro.Talsavio.CMSGlobal.ClashReports.ClashResult TagClash
        {
            get
            {
                return _ClashObject;
            }
            set
            {
                _ClashObject = value;
            }
        }
    }
}
