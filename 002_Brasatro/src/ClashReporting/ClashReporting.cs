/*
 * Builds clash markers for AutoCAD transient graphics: each drawable draws a coloured line from a
 * start point to an end point and writes a text label at the end point. World drawing lays the
 * text in a plane facing the current view. If that fails, it returns false and the viewport pass
 * draws the same label turned to face the screen. Two simple collections gather the drawables and
 * the tags that pair an entity with its ClashResult.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ClashReporting
{
    /// <summary>
    /// Only the five-argument constructor sets the editor and text style. With the parameterless
    /// one both stay null, and drawing then falls into the catch blocks.
    /// </summary>
    internal class ClashLabelDrawable : Transient, IDisposable
    {
        internal ClashLabelDrawable()
        {
        }

        internal ClashLabelDrawable(Point3d p0, Point3d p1, string message, int colVar, Editor ed1)
        {
            this.editor = ed1;
            this.startPoint = p0;
            this.endPoint = p1;
            this.labelText = message;
            this.colorIndex = colVar;
            // Each drawable builds its own text style from a font name read from settings. The
            // text size of 100 is in drawing units.
            this.textStyle = new TextStyle();
            this.textStyle.Font = new FontDescriptor(SettingKeys.GetString(17025), false, true, 0, 0);
            this.textStyle.TextSize = 100.0;
        }

        protected override int SubSetAttributes(DrawableTraits traits)
        {
            // Returning 0 sets no extra attribute flags, so the colour set during each draw call
            // decides the appearance.
            return 0;
        }

        protected override void SubViewportDraw(ViewportDraw vd)
        {
            this.DrawLabel(vd.Geometry, vd);
        }

        /// <summary>
        /// Returning false here makes the graphics system ask for SubViewportDraw, which is what
        /// happens when any step in the try block throws.
        /// </summary>
        protected override bool SubWorldDraw(WorldDraw wd)
        {
            bool result;
            try
            {
                string name = SettingKeys.GetString(17004);
                Point2d point2d = (Point2d)Application.GetSystemVariable(name);
                wd.SubEntityTraits.Color = (short)this.colorIndex;
                wd.Geometry.WorldLine(this.startPoint, this.endPoint);
                // The view direction is the text normal and its perpendicular is the text
                // direction, so the label lies flat to the viewer's line of sight.
                wd.Geometry.Text(this.endPoint, this.editor.GetCurrentView().ViewDirection, this.editor.GetCurrentView().ViewDirection.GetPerpendicularVector(), this.labelText, true, this.textStyle);
            }
            catch
            {
                return false;
            }
            result = true;
            return result;
        }

        private void DrawLabel(Geometry geometry, ViewportDraw draw)
        {
            try
            {
                if (geometry != null)
                {
                    draw.SubEntityTraits.Color = (short)this.colorIndex;
                    // The two pushes are undone by the two pops below. Missing a pop would leave
                    // screen transforms in force for later geometry.
                    geometry.PushOrientationTransform(OrientationBehavior.Screen);
                    geometry.PushPositionTransform(PositionBehavior.Screen, new Point2d(0.0, 0.0));
                    // Under the screen transforms, normal +Z and direction +X give horizontal text
                    // that reads on screen.
                    geometry.Text(this.endPoint, new Vector3d(0.0, 0.0, 1.0), new Vector3d(1.0, 0.0, 0.0), this.labelText, true, this.textStyle);
                    geometry.PopModelTransform();
                    geometry.PopModelTransform();
                }
            }
            catch
            {
            }
        }

        protected override void OnDeviceInput(DeviceInputEventArgs e)
        {
            base.OnDeviceInput(e);
        }

        protected override void OnPointInput(PointInputEventArgs e)
        {
            base.OnPointInput(e);
        }

        private string labelText;

        private Editor editor;

        private int colorIndex;

        private Point3d startPoint;

        private Point3d endPoint;

        private TextStyle textStyle;
    }

    /// <summary>
    /// Items are added typed but come back as object through CollectionBase, so readers must cast.
    /// </summary>
    internal class ClashLabelCollection : CollectionBase
    {
        internal ClashLabelCollection()
        {
        }

        internal void AddDrawable(ClashLabelDrawable drawable)
        {
            List.Add(drawable);
        }
    }

    internal class TagEntryCollection : CollectionBase
    {
        internal TagEntryCollection()
        {
        }

        internal void AddTag(Entity entity, ClashResult clash)
        {
            List.Add(new ClashTag(entity, clash));
        }

        internal void AddTag(ClashTag tag)
        {
            List.Add(tag);
        }
    }

    /// <summary>
    /// Pairs an entity with the clash it belongs to. Both properties stay settable after
    /// construction.
    /// </summary>
    internal class ClashTag
    {
        internal ClashTag(Entity entity, ClashResult clash)
        {
            this.TagEntity = entity;
            this.TagClash = clash;
        }

        internal Entity TagEntity
        {
            get
            {
                return this.tagEntity;
            }
            set
            {
                this.tagEntity = value;
            }
        }

        internal ClashResult TagClash
        {
            get
            {
                return this.tagClash;
            }
            set
            {
                this.tagClash = value;
            }
        }

        private Entity tagEntity;

        private ClashResult tagClash;
    }
}
