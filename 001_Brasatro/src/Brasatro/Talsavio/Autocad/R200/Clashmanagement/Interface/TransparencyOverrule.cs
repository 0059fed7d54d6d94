/*
 * Draws the clash member entities filled in one of two highlight colors and, when dimming is on,
 * draws other entities at a fixed transparency. It is registered as a drawable overrule for Entity
 * with a custom filter, so IsApplicable decides which objects reach WorldDraw and ViewportDraw.
 * Those methods read the member id list: the first id takes the first color and any later id the
 * second. Block references that hold a member are expanded by ColorizeNested, which draws
 * transformed clones of their contents. EnableOverrule, Highlight and IsActive add or remove the
 * overrule and flip the global Overruling switch, with a flag keeping registration to one at a
 * time. A 10000 ms timer started by IsApplicable switches the overrule off, shows a confirmation
 * dialog, then switches it back on.
 */
using System;
using System.Collections.Generic;
using System.Timers;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Palettes;

using Brasatro.Talsavio.CMSGlobal.Controls;
using Brasatro.Talsavio.CMSGlobal.Exceptions;

using Color = System.Windows.Media.Color;
using Matrix3d = Autodesk.AutoCAD.Geometry.Matrix3d;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface
{
    /// <summary>
    /// One instance holds all the clash state, so the member lists and colors should be set before
    /// the regen that is meant to show them.
    /// </summary>
    public class TransparencyOverrule : DrawableOverrule
    {
        /// <summary>
        /// Created by the first IsApplicable call and disposed when either EnableOverrule overload
        /// disables the overrule, so each enable cycle starts a fresh timer.
        /// </summary>
        private System.Timers.Timer performanceTimer;
        /// <summary>
        /// Shared by all member and parent ids rather than kept per entity; IsApplicable accepts
        /// three matching queries in a row and resets it on the fourth.
        /// </summary>
        private int applicableCount;
        /// <summary>
        /// Read right after AddOverrule and before Overruling is set to true; being static, it is
        /// shared by every instance.
        /// </summary>
        private static bool previousOverruling;
        private bool worldDrawSuccess;
        private bool vportDrawSuccess;
        /// <summary>
        /// Keeps AddOverrule from running twice for this instance; each disable path clears it so
        /// the next enable registers again.
        /// </summary>
        private bool isOverruleAdded;
        /// <summary>
        /// HighlightColor01 paints the member at index 0 of MemberIDs, and HighlightColor02 paints
        /// a member at any other index.
        /// </summary>
        private Color highlightColor01;
        private Color highlightColor02;
        private bool performanceThresholdHit;

        /// <summary>
        /// Ids that IsApplicable accepts alongside members, so these entities reach the draw
        /// methods even though the draw methods never look them up.
        /// </summary>
        public List<ObjectId> _Member01ParentIds = new List<ObjectId>();
        public List<ObjectId> _Member02ParentIds = new List<ObjectId>();
        /// <summary>
        /// Order matters: IndexOf 0 picks the first highlight color and every other index the
        /// second, while the block branches of the draw methods read index 0 and, if needed, index
        /// 1 directly.
        /// </summary>
        public List<ObjectId> _memberIds = new List<ObjectId>();
        public ObjectId _selectedId = ObjectId.Null;


        /// <summary>
        /// Alpha byte passed to Transparency for dimmed geometry; on a scale where 255 is opaque,
        /// 51 keeps one fifth of full opacity.
        /// </summary>
        internal byte transparencyLevel = 51;
        /// <summary>
        /// Rebuilt from HighlightColor01 or HighlightColor02 just before each member is drawn, so
        /// its earlier value does not carry into a draw.
        /// </summary>
        private Autodesk.AutoCAD.Colors.Color currentColor = new Autodesk.AutoCAD.Colors.Color();
        public TransparencyOverrule()
        {

        }

        public Color HighlightColor01
        {
            get
            {
                return highlightColor01;
            }
            set
            {
                highlightColor01 = value;
            }
        }
        public Color HighlightColor02
        {
            get
            {
                return highlightColor02;
            }
            set
            {
                highlightColor02 = value;
            }
        }
        internal bool PerformanceThresholdHit
        {
            get
            {
                return performanceThresholdHit;
            }
            set
            {
                performanceThresholdHit = value;
            }
        }
        internal Document CommandDocument
        {
            get
            {
                return MyCommands.ActiveDocument;
            }
        }

        public bool WorldDrawSuccess
        {
            get
            {
                return worldDrawSuccess;
            }
            set
            {
                worldDrawSuccess = value;
            }
        }

        public bool VportDrawSuccess
        {
            get
            {
                return vportDrawSuccess;
            }
            set
            {
                vportDrawSuccess = value;
            }
        }

        /// <summary>
        /// Reading reports the global Overrule.Overruling switch, which covers every registered
        /// overrule, not only this one. If either branch throws, the exception is swallowed and the
        /// Overruling assignment is skipped.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return Overrule.Overruling;
            }
            set
            {
                try
                {
                    if (value)
                    {
                        // The palette's cross-document setting doubles as the regen flag, so
                        // activation regenerates the view only when that setting is on.
                        Highlight(ClashManagementPaletteSet.isCrossDocumentEnabled);
                    }
                    else
                    {
                        Overrule.RemoveOverrule(RXObject.GetClass(typeof(Entity)), this);
                        isOverruleAdded = false;
                    }
                    Overrule.Overruling = value;
                }
                catch {}
            }
        }

        public List<ObjectId> Member01ParentIDs
        {
            get
            {
                return _Member01ParentIds;
            }
            set
            {
                _Member01ParentIds = value;
            }
        }

        public List<ObjectId> Member02ParentIDs
        {
            get
            {
                return _Member02ParentIds;
            }
            set
            {
                _Member02ParentIds = value;
            }
        }

        public List<ObjectId> MemberIDs
        {
            get
            {
                return _memberIds;
            }
            set
            {
                _memberIds = value;
            }
        }

        public ObjectId SelectedId
        {
            get
            {
                return _selectedId;
            }
            set
            {
                _selectedId = value;
            }
        }

        /// <summary>
        /// Enabling registers the overrule once, installs the filter and turns on global
        /// overruling; disabling unregisters it, turns the global switch off and disposes the
        /// timer. Unless bIsDisposing is true the view is then regenerated. A
        /// ClashProcessingException from the regen clears EnableClashIsolation when it asks for
        /// permanent disabling, and otherwise sets TemporarilyDisableIsolation to false.
        /// </summary>
        public void EnableOverrule(bool bIsEnabled = false, bool bIsDisposing = false)
        {
            if (bIsEnabled)
            {
               
                if (!isOverruleAdded)
                {
                    Overrule.AddOverrule(RXObject.GetClass(typeof(Entity)), this, false);
                    // SetCustomFilter makes AutoCAD consult IsApplicable for each object; without
                    // it every Entity would reach the draw methods.
                    SetCustomFilter();
                    previousOverruling = Overrule.Overruling;
                    isOverruleAdded = true;
                }
                // The switch is set on every enable, not only on first registration, so overruling
                // comes back on if it was turned off elsewhere.
                Overrule.Overruling = bIsEnabled;
            }
            else
            {
                try
                {
                    Overrule.RemoveOverrule(RXObject.GetClass(typeof(Entity)), this);
                    // Overruling is a global switch, so turning it off here stops every registered
                    // overrule from drawing, not only this one.
                    Overrule.Overruling = bIsEnabled;
                }
                catch {}
                isOverruleAdded = bIsEnabled;
                // The performance timer goes with it; IsApplicable starts a new one when the
                // overrule draws again.
                performanceTimer?.Dispose();
                performanceTimer = null;
            }
            if (!bIsDisposing)
            {
                try
                {
                    View.Regen();
                }
                catch (ClashProcessingException ex)
                {
                    if (ex.PermanentlyDisable)
                    {
                         solteFen_plugin.ClashPalette.EnableClashIsolation = false;
                    }
                    else
                    {
                        solteFen_plugin.ClashPalette.TemporarilyDisableIsolation = false;
                    }
                }
            }
        }

        /// <summary>
        /// Stores both highlight colors before adding or removing the overrule, so the next draw
        /// uses them; unlike the other overload it does not regenerate the view itself.
        /// </summary>
        public void EnableOverrule(bool bIsEnabled, Color _FirstHighlightColor, Color _SecondtHighlightColor)
        {
            currentColor = Autodesk.AutoCAD.Colors.Color.FromRgb(_FirstHighlightColor.R, _FirstHighlightColor.G, _FirstHighlightColor.B);
            HighlightColor01 = _FirstHighlightColor;
            HighlightColor02 = _SecondtHighlightColor;

            if (bIsEnabled)
            {

                if (!isOverruleAdded)
                {
                    Overrule.AddOverrule(RXObject.GetClass(typeof(Entity)), this, false);
                    SetCustomFilter();
                    previousOverruling = Overrule.Overruling;
                    isOverruleAdded = true;
                }
                Overrule.Overruling = bIsEnabled;
            }
            else
            {
                try
                {
                    Overrule.RemoveOverrule(RXObject.GetClass(typeof(Entity)), this);
                    Overrule.Overruling = bIsEnabled;
                }
                catch {}
                isOverruleAdded = bIsEnabled;
                performanceTimer?.Dispose();
                performanceTimer = null;
            }
        }

        /// <summary>
        /// Registration and the Overruling switch share one try, so a failure in either is
        /// swallowed and the regen below still runs when bRegen is true, with
        /// ClashProcessingException handled the same way as in EnableOverrule.
        /// </summary>
        public void Highlight(bool bRegen)
        {
            try
            {
                if (!isOverruleAdded)
                {
                    Overrule.AddOverrule(RXObject.GetClass(typeof(Entity)), this, false);
                    SetCustomFilter();
                    previousOverruling = Overrule.Overruling;
                    isOverruleAdded = true;
                }
                Overrule.Overruling = true;
            }
            catch {}
            if (bRegen)
            {
                try
                {
                    View.Regen();
                }
                catch (ClashProcessingException ex)
                {
                    if (ex.PermanentlyDisable)
                    {
                         solteFen_plugin.ClashPalette.EnableClashIsolation = false;
                    }
                    else
                    {
                        solteFen_plugin.ClashPalette.TemporarilyDisableIsolation = false;
                    }
                }
            }
        }

        /// <summary>
        /// Per-viewport pass, with the same member checks as WorldDraw.
        /// </summary>
        public override void ViewportDraw(Drawable drawable, ViewportDraw vd)
        {
            // The overrule is registered against Entity, so the non-block branches read the cast
            // result's Id directly.
            Entity _entity = null;

            _entity = drawable as Entity;

            // A block reference is judged by its contents: if Xrefs.XrefHasObject reports that the
            // referenced record holds the first or second member, ColorizeNested draws the
            // contents; otherwise the whole reference is dimmed. When the first id is not found,
            // the second check reads _memberIds[1], so this path expects at least two member ids.
            if (_entity is BlockReference)
            {
                // With no members there is nothing to highlight, so the reference is dimmed
                // without looking into its block.
                if (_memberIds.Count == 0)
                {
                    vd.SubEntityTraits.Transparency = new Transparency(transparencyLevel);
                }
                else if (Xrefs.XrefHasObject(((BlockReference)_entity).BlockTableRecord, _memberIds[0]))
                {
                    ColorizeNested(_entity, Matrix3d.Identity, vd);
                }
                else if (Xrefs.XrefHasObject(((BlockReference)_entity).BlockTableRecord, _memberIds[1]))
                {
                    ColorizeNested(_entity, Matrix3d.Identity, vd);
                }
                else
                {
                    vd.SubEntityTraits.Transparency = new Transparency(transparencyLevel);
                }
            }
            else if (_memberIds.Contains(_entity.Id))
            {

                // Example: with MemberIDs [A, B], A draws in HighlightColor01 and B in
                // HighlightColor02; a third id C would also take HighlightColor02.
                if (_memberIds.IndexOf(_entity.Id) == 0)
                {
                    currentColor = Autodesk.AutoCAD.Colors.Color.FromRgb(HighlightColor01.R, HighlightColor01.G, HighlightColor01.B);
                }
                else
                {
                    currentColor = Autodesk.AutoCAD.Colors.Color.FromRgb(HighlightColor02.R, HighlightColor02.G, HighlightColor02.B);
                }

                // Fill is forced on and transparency set to ByLayer, so the member takes its
                // layer's transparency instead of the dim level.
                vd.SubEntityTraits.FillType = FillType.FillAlways;
                vd.SubEntityTraits.TrueColor = currentColor.EntityColor;
                vd.SubEntityTraits.Color = currentColor.ColorIndex;
                vd.SubEntityTraits.Transparency = new Transparency(TransparencyMethod.ByLayer);
            }
            else
            {
                // Non-members get fill turned off and the dim transparency, the opposite of the
                // forced fill used for members.
                vd.SubEntityTraits.FillType = FillType.FillNever;
                vd.SubEntityTraits.Transparency = new Transparency(transparencyLevel);
            }
            // This class only ever sets these flags to true, so they show that a pass has run at
            // least once.
            VportDrawSuccess = true;
            // The base call draws the entity itself with the traits chosen above; a block whose
            // contents ColorizeNested already drew is still passed on.
            base.ViewportDraw(drawable, vd);
        }

        /// <summary>
        /// Makes the same choice as ViewportDraw for the viewport-independent pass. The value from
        /// base.WorldDraw is returned, and that value tells AutoCAD whether ViewportDraw is also
        /// needed for this drawable.
        /// </summary>
        public override bool WorldDraw(Drawable drawable, WorldDraw wd)
        {
            Entity _entity = null;

            _entity = drawable as Entity;

            if (_entity is BlockReference)
            {
                if (_memberIds.Count == 0)
                {
                    wd.SubEntityTraits.Transparency = new Transparency(transparencyLevel);
                }
                else if (Xrefs.XrefHasObject(((BlockReference)_entity).BlockTableRecord, _memberIds[0]))
                {
                    ColorizeNested(_entity, Matrix3d.Identity, wd);
                }
                else if (Xrefs.XrefHasObject(((BlockReference)_entity).BlockTableRecord, _memberIds[1]))
                {
                    ColorizeNested(_entity, Matrix3d.Identity, wd);
                }
                else
                {
                    wd.SubEntityTraits.Transparency = new Transparency(transparencyLevel);
                }
            }
             else if (_memberIds.Count == 0)
            {
                    wd.SubEntityTraits.FillType = FillType.FillNever;
                    wd.SubEntityTraits.Transparency = new Transparency(transparencyLevel);
            }
            else if (_memberIds.Contains(_entity.Id))
            {
                if (_memberIds.IndexOf(_entity.Id) == 0)
                {
                    currentColor = Autodesk.AutoCAD.Colors.Color.FromRgb(HighlightColor01.R, HighlightColor01.G, HighlightColor01.B);
                }
                else
                {
                    currentColor = Autodesk.AutoCAD.Colors.Color.FromRgb(HighlightColor02.R, HighlightColor02.G, HighlightColor02.B);
                }

                wd.SubEntityTraits.FillType = FillType.FillAlways;
                wd.SubEntityTraits.Color = currentColor.ColorIndex;
                wd.SubEntityTraits.TrueColor = currentColor.EntityColor;
                wd.SubEntityTraits.Transparency = new Transparency(TransparencyMethod.ByLayer);
            }
            else
            {
                wd.SubEntityTraits.FillType = FillType.FillNever;
                wd.SubEntityTraits.Transparency = new Transparency(transparencyLevel);
            }
            WorldDrawSuccess = true;

            return base.WorldDraw(drawable, wd);
        }

        /// <summary>
        /// Draws a block's contents as separate clones: each entity in the referenced record is
        /// opened read-only, cloned, moved by the accumulated transform and drawn through
        /// wd.Geometry. Nested references recurse with the transform built so far. The result is
        /// that of the last Draw call, since each one overwrites the last, and it is false when the
        /// reference has no database or its record is empty.
        /// </summary>
        public bool ColorizeNested(Entity ent, Matrix3d transform, WorldDraw wd)
        {
            bool drawn = false;
            BlockReference _blockReference = null;
            Transaction _transaction = null;
            BlockTableRecordEnumerator _blockTableRecordEnumerator = null;
            ObjectId _objectId = ObjectId.Null;
            Entity _entity = null; Entity dimmedClone = null; Entity memberClone = null;

            drawn = false;

            _blockReference = (ent as BlockReference);
            // PostMultiplyBy puts this block's transform to the right of the incoming one; with
            // outer transform O and block transform B, a nested point p is drawn at O·B·p.
            transform = transform.PostMultiplyBy(_blockReference.BlockTransform);

            if (_blockReference.Database != null)
            {
                // The record and its entities are opened read-only in an open-close transaction;
                // nothing is changed, so the Commit below only closes them.
                _transaction = _blockReference.Database.TransactionManager.StartOpenCloseTransaction();

                using (_transaction)
                {
                    _blockTableRecordEnumerator = (_transaction.GetObject(_blockReference.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord).GetEnumerator();

                    using (_blockTableRecordEnumerator)
                    {
                        while (_blockTableRecordEnumerator.MoveNext())
                        {
                            _objectId = _blockTableRecordEnumerator.Current;

                            _entity = (_transaction.GetObject(_objectId, OpenMode.ForRead) as Entity);

                            // Nested references are not drawn themselves; recursing with the
                            // composed transform means only leaf entities are cloned.
                            if (_entity is BlockReference)
                            {
                                drawn = ColorizeNested(_entity, transform, wd);
                            }
                            else
                            {
                                // Membership is tested with the nested entity's own id, so a
                                // nested member is highlighted only if the list holds its id from
                                // the block's database.
                                if (_memberIds.Contains(_entity.Id))
                                {
                                    // The clone can be moved and recolored without opening the
                                    // stored entity for write; the using block disposes it after
                                    // Draw.
                                    memberClone = _entity.Clone() as Entity;

                                    using (memberClone)
                                    {
                                        memberClone.TransformBy(transform);

                                        if (_memberIds.IndexOf(_entity.Id) == 0)
                                        {
                                            currentColor = Autodesk.AutoCAD.Colors.Color.FromRgb(HighlightColor01.R, HighlightColor01.G, HighlightColor01.B);
                                        }
                                        else
                                        {
                                            currentColor = Autodesk.AutoCAD.Colors.Color.FromRgb(HighlightColor02.R, HighlightColor02.G, HighlightColor02.B);
                                        }

                                        wd.SubEntityTraits.FillType = FillType.FillAlways;
                                        // Only ColorIndex is set on this clone; unlike the
                                        // viewport overload, its transparency stays as the source
                                        // entity's.
                                        memberClone.ColorIndex = currentColor.ColorIndex;

                                        drawn = wd.Geometry.Draw(memberClone);
                                    }
                                }
                                else
                                {
                                    dimmedClone = _entity.Clone() as Entity;

                                    using (dimmedClone)
                                    {
                                        dimmedClone.TransformBy(transform);
                                        wd.SubEntityTraits.FillType = FillType.FillNever;
                                        // Dimming goes on the clone's own Transparency property
                                        // before it is drawn.
                                        dimmedClone.Transparency = new Transparency(transparencyLevel);

                                        drawn = wd.Geometry.Draw(dimmedClone);
                                    }
                                }
                            }
                        }
                    }
                    _transaction.Commit();
                }
            }

            return drawn;
        }

        /// <summary>
        /// Works like the WorldDraw overload for the viewport pass; the one difference is that
        /// member clones also get ByLayer transparency before drawing.
        /// </summary>
        public bool ColorizeNested(Entity ent, Matrix3d transform, ViewportDraw vd)
        {
            bool drawn = false;
            BlockReference _blockReference = null;
            Transaction _transaction = null;
            BlockTableRecordEnumerator _blockTableRecordEnumerator = null;
            ObjectId _objectId = ObjectId.Null;
            Entity _entity = null; Entity dimmedClone = null; Entity memberClone = null;

            drawn = false;

            _blockReference = (ent as BlockReference);
            transform = transform.PostMultiplyBy(_blockReference.BlockTransform);

            if (_blockReference.Database != null)
            {
                _transaction = _blockReference.Database.TransactionManager.StartOpenCloseTransaction();

                using (_transaction)
                {
                    _blockTableRecordEnumerator = (_transaction.GetObject(_blockReference.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord).GetEnumerator();

                    using (_blockTableRecordEnumerator)
                    {
                        while (_blockTableRecordEnumerator.MoveNext())
                        {
                            _objectId = _blockTableRecordEnumerator.Current;

                            _entity = (_transaction.GetObject(_objectId, OpenMode.ForRead) as Entity);

                            if (_entity is BlockReference)
                            {
                                drawn = ColorizeNested(_entity, transform, vd);
                            }
                            else
                            {
                                if (_memberIds.Contains(_entity.Id))
                                {
                                    memberClone = (_entity.Clone() as Entity);

                                    using (memberClone)
                                    {
                                        memberClone.TransformBy(transform);

                                        if (_memberIds.IndexOf(_entity.Id) == 0)
                                        {
                                            currentColor = Autodesk.AutoCAD.Colors.Color.FromRgb(HighlightColor01.R, HighlightColor01.G, HighlightColor01.B);
                                        }
                                        else
                                        {
                                            currentColor = Autodesk.AutoCAD.Colors.Color.FromRgb(HighlightColor02.R, HighlightColor02.G, HighlightColor02.B);
                                        }

                                        vd.SubEntityTraits.FillType = FillType.FillAlways;
                                        memberClone.ColorIndex = currentColor.ColorIndex;
                                        memberClone.Transparency = new Transparency(TransparencyMethod.ByLayer);

                                        drawn = vd.Geometry.Draw(memberClone);
                                    }
                                }
                                else
                                {
                                    dimmedClone = (_entity.Clone() as Entity);

                                    using (dimmedClone)
                                    {
                                        vd.SubEntityTraits.FillType = FillType.FillNever;

                                        dimmedClone.TransformBy(transform);
                                        dimmedClone.Transparency = new Transparency(transparencyLevel);

                                        drawn = vd.Geometry.Draw(dimmedClone);
                                    }
                                }
                            }
                        }
                    }
                    _transaction.Commit();
                }
            }

            return drawn;
        }

        /// <summary>
        /// AutoCAD calls this for each candidate object because SetCustomFilter was installed, and
        /// a true result sends the entity to WorldDraw and ViewportDraw.
        /// </summary>
        public override bool IsApplicable(RXObject overruledSubject)
        {
            bool _IsApplicable = false;
            Entity _entity = null;

            _IsApplicable = false;

            try
            {
                // Only one timer exists at a time; disabling disposes it and the next call here
                // creates another.
                if (performanceTimer == null)
                {
                    performanceTimer = new System.Timers.Timer(10000);
                    performanceTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnPerformanceTimerElapsed);
                    performanceTimer.Start();
                }
            }
            catch (ClashProcessingException ex)
            {
                // If timer setup raises ClashProcessingException, the timer is detached and
                // cleared so a later call can create it again, and the exception is rethrown.
                performanceTimer.Stop();
                performanceTimer.Elapsed -= new System.Timers.ElapsedEventHandler(OnPerformanceTimerElapsed);
                performanceTimer = null;
                throw ex;
            }

            try
            {
                _entity = overruledSubject as Entity;

                if (_entity != null)
                {
                    // Members and both parent lists share one counter. Starting from zero, the
                    // first three matching queries return true and leave it at 3; the fourth sees
                    // 3 > 2, returns false and resets it to 0, so the cycle repeats every four
                    // matching queries.
                    if ((_memberIds.Contains(_entity.Id) || _Member01ParentIds.Contains(_entity.Id) || _Member02ParentIds.Contains(_entity.Id))
                        && applicableCount <= 2)
                    {
                        _IsApplicable = true;
                        ++applicableCount;
                    }
                    else if ((_memberIds.Contains(_entity.Id) || _Member01ParentIds.Contains(_entity.Id) || _Member02ParentIds.Contains(_entity.Id))
                        && applicableCount > 2)
                    {
                        _IsApplicable = false;
                        applicableCount = 0;
                    }
                    else
                    {
                        // Any other entity is overruled only while TagClashes.IsDimmingOn is true;
                        // otherwise it is drawn without this overrule.
                        _IsApplicable = TagClashes.IsDimmingOn;
                    }
                }
            }
            catch {}

            return _IsApplicable;
        }

        /// <summary>
        /// With no SynchronizingObject set, this runs on a thread-pool thread every 10000 ms while
        /// the timer runs. The timer is stopped while the modal dialog is open so another elapse
        /// cannot open a second one, and it restarts only if no exception escapes.
        /// </summary>
        private void OnPerformanceTimerElapsed(object sender, ElapsedEventArgs e)
        {
            performanceTimer.Stop();
            try
            {
                // Setting IsActive false unregisters the overrule and turns the global switch off
                // while the dialog waits; setting it true registers it again through Highlight.
                // The dialog's result is not read, so overruling is switched back on whatever the
                // user chose.
                IsActive = false;
                PerformanceConfirmation _performanceConfirmation = new PerformanceConfirmation();
                _performanceConfirmation.ShowDialog();
                IsActive = true;
                performanceTimer.Start();
            }
            catch (ClashProcessingException ex)
            {
                throw ex;
            }
        }
    }
}
