using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface;
using Brasatro.Talsavio.CMSGlobal.ClashReports;

namespace ClashEditor
{
    /// <summary>
    /// Transient graphics object used to show clash point
    /// </summary>
    internal class ClashMarkerTransient : Transient, IDisposable
    {
        //Mouse Message constansts for testing
        private const int WmLbuttondown = 513;
        private const int WmLbuttonup = 514;
        private ClashResult _clashResult;
        private TaggedClashCollection _taggedClashes;
        private bool _isHighlighted;
        private bool _isMouseDown = false;

        /// <summary>
        /// Initializes a new instance of the ClashMarkerTransient class.
        /// </summary>
        /// <param name="taggedClash">Instance of class TaggedClash that has lines and text to be displayed</param>
        public ClashMarkerTransient(TaggedClash taggedClash)
        {
            // The collection must exist before AddEntry, so every marker starts with exactly one
            // entry.
            _taggedClashes = new TaggedClashCollection();
            AddEntry(taggedClash);
        }

        /// <summary>
        /// Gets or sets the ClashProperty
        /// </summary>
        internal ClashResult ClashProperty
        {
            // Stays null until assigned. OnPointInput reads it, and if it is null the exception is
            // caught there, so the marker never highlights.
            get
            {
                return _clashResult;
            }

            set
            {
                _clashResult = value;
            }
        }

        /// <summary>
        /// Method to add transient tool
        /// </summary>
        /// <param name="taggedClash">Instance of TaggedClash</param>
        public void AddEntry(TaggedClash taggedClash)
        {
            // Each added entry is drawn with the same colour, since the highlight state belongs to
            // the whole marker.
            _taggedClashes.Add(taggedClash);
        }

        /// <summary>
        /// SubSetAttributes implementation
        /// Sets the color of the current trnasient geometry
        /// </summary>
        /// <param name="traits">Instance of DrawableTraits</param>
        /// <returns>True if no error</returns>
        protected override int SubSetAttributes(DrawableTraits traits)
        {
            // Three states: 0 when not highlighted, 1 while highlighted with the button held, and
            // 2 when highlighted without the button held.
            traits.Color = (short)(!_isHighlighted ? 0 : _isMouseDown ? 1 : 2);

            return 0;
        }

        /// <summary>
        /// ViewPort control override for draw
        /// </summary>
        /// <param name="vd">Instance of Viewport draw entity</param>
        protected override void SubViewportDraw(ViewportDraw vd)
        {
            foreach (TaggedClash clashTran in _taggedClashes)
            {
                clashTran.TagEntity.ViewportDraw(vd);
                // TagEntity must be a Line, because the label sits at its end point. Here a
                // non-Line throws out of the draw. In SubWorldDraw the same cast is caught and the
                // method returns false.
                Line line = (Line)clashTran.TagEntity;
                var clashNmeString = clashTran.TagClash.Name;
                vd.Geometry.Text(line.EndPoint, View.CurrentView().ViewDirection, Vector3d.XAxis, clashNmeString, true, new TextStyle("ARIAL", string.Empty, 200, 0, 0, 100, false, false, false, true, true, false, "ARIAL"));
            }
        }

        /// <summary>
        /// Overriden worlddraw
        /// </summary>
        /// <param name="wd">World draw canvas</param>
        /// <returns>True if no error</returns>
        protected override bool SubWorldDraw(WorldDraw wd)
        {
            bool isValid;
            try
            {
                foreach (TaggedClash clashTran in _taggedClashes)
                {
                    clashTran.TagEntity.WorldDraw(wd);
                    Line line = (Line)clashTran.TagEntity;
                    var clashNmeString = clashTran.TagClash.Name;
                    wd.Geometry.Text(line.EndPoint, View.CurrentView().ViewDirection, Vector3d.XAxis, clashNmeString, true, new TextStyle("ARIAL", string.Empty, 200, 0, 0, 100, false, false, false, true, true, false, "ARIAL"));
                }

                isValid = true;
            }
            catch (Exception)
            {
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// override to OnDeviceInput
        /// </summary>
        /// <param name="e">Event Args</param>
        protected override void OnDeviceInput(DeviceInputEventArgs e)
        {
            bool valid = false;

            if (e.Message == WmLbuttondown)
            {
                _isMouseDown = true;
                if (_isHighlighted)
                {
                    // The click is consumed only over a highlighted marker. Clicks elsewhere still
                    // reach the editor.
                    e.Handled = true;
                }

                valid = true;
            }
            else if (e.Message == WmLbuttonup)
            {
                _isMouseDown = false;
                valid = true;
            }

            if (valid)
            {
                // Redraws the marker so the pressed or released colour shows at once.
                TransientManager.CurrentTransientManager.UpdateTransient(this, new IntegerCollection());
                StopMouseReply();
            }

            base.OnDeviceInput(e);
        }

        /// <summary>
        /// Sets the cursor again to its current position
        /// </summary>
        private void StopMouseReply()
        {
            var position = System.Windows.Forms.Cursor.Position;
            System.Windows.Forms.Cursor.Position = new System.Drawing.Point(position.X, position.Y);
        }

        /// <summary>
        /// Override for pointer move
        /// </summary>
        /// <param name="e">Instance of PointInputEventArgs</param>
        protected override void OnPointInput(PointInputEventArgs e)
        {
            // The previous state is kept so a redraw happens only when the highlight actually
            // changes.
            var temp = _isHighlighted;
            _isHighlighted = false;
            foreach (TaggedClash cltran in _taggedClashes)
            {
                try
                {
                    // A TagEntity that is not a Line throws here. The empty catch then skips that
                    // entry.
                    if ((Line)cltran.TagEntity != null)
                    {
                        // Z is dropped from both points, so the distance is measured in the XY
                        // plane only.
                        var locationPoint = new Point3d(
                            ClashProperty.Location.ClashPointLocation.X,
                            ClashProperty.Location.ClashPointLocation.Y,
                            0);
                        var pointFormPicker = new Point3d(e.Context.ComputedPoint.X, e.Context.ComputedPoint.Y, 0);
                        // The test is inclusive. With the clash at (0,0) and the cursor at
                        // (9000,12000), the distance is exactly 15000, so the marker is
                        // highlighted.
                        if (locationPoint.DistanceTo(pointFormPicker) <= 15000)
                        {
                            _isHighlighted = true;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Skipping the update when nothing changed avoids a redraw on every cursor move.
            if (_isHighlighted != temp)
            {
                TransientManager.CurrentTransientManager.UpdateTransient(this, new IntegerCollection());
            }

            base.OnPointInput(e);
        }
    }
}
