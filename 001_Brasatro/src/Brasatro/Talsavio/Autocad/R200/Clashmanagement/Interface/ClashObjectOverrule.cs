/*
 * Highlights the two members of a clash in the AutoCAD drawing by overruling how entities draw.
 * Highlight registers this object as a drawable overrule for every Entity and switches global
 * overruling on, while EnableOverrule and IsActive either route to Highlight or remove the
 * overrule again. Once registered, AutoCAD asks IsApplicable about each entity, and it admits only
 * ids held in _memberIds or the two parent-id lists, and only while the clash palette shows
 * results for the active drawing. WorldDraw and ViewportDraw then colour a member by its position
 * in _memberIds, and for block references they redraw the block's contents through ColorizeNested
 * so that nested members are coloured too.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Colors = Autodesk.AutoCAD.Colors;
using System.Collections.Generic;
using AcWin = Autodesk.AutoCAD.Windows;
using System.Windows.Media.Animation;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Palettes;
using System.Windows;
using System.Windows.Documents;
using System.IO;


namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface
{
    public class ClashObjectOverrule:DrawableOverrule
    {
        /// <summary>
        /// IsApplicable checks these ids alongside _memberIds, so entities listed here also reach
        /// the draw overrides; the properties below hand out and replace these same list objects.
        /// </summary>
        public List<ObjectId> _Member01ParentIds = new List<ObjectId>();
        public List<ObjectId> _Member02ParentIds = new List<ObjectId>();
        /// <summary>
        /// Every WorldDraw pass sets this to true and nothing here resets it, so it only shows that
        /// at least one draw has run since a caller last cleared it.
        /// </summary>
        bool bWorldDrawSuccess = false;

        public bool WorldDrawSuccess
        {
            get { return bWorldDrawSuccess; }
            set { bWorldDrawSuccess = value; }
        }

        bool bViewportDrawSuccess = false;

        public bool VportDrawSuccess
        {
            get { return bViewportDrawSuccess; }
            set { bViewportDrawSuccess = value; }
        }

        public ClashObjectOverrule()
            : base()
        {

        }
        /// <summary>
        /// Colour for the entity at index 0 of _memberIds; HighlightColor02 colours every other
        /// member.
        /// </summary>
        System.Windows.Media.Color _FirstHighlightColor;

        public System.Windows.Media.Color HighlightColor01
        {
            get { return _FirstHighlightColor; }
            set { _FirstHighlightColor = value; }
        }
        System.Windows.Media.Color _SecondHighlightColor;

        public System.Windows.Media.Color HighlightColor02
        {
            get { return _SecondHighlightColor; }
            set { _SecondHighlightColor = value; }
        }
        
        /// <summary>
        /// Static, so it holds the global Overrule.Overruling value seen when any instance last
        /// registered itself in Highlight.
        /// </summary>
        private static Boolean _bOriginalOverruleEnabledState = false;
        /// <summary>
        /// True once this instance has been added as an overrule; Highlight checks it so repeated
        /// calls do not register twice, and the disable paths clear it so the next Highlight adds
        /// the overrule again.
        /// </summary>
        private Boolean _bIsEnabled = false;
        /// <summary>
        /// Working colour rebuilt from HighlightColor01 or HighlightColor02 before each member is
        /// drawn; it is shared across draw calls, so its value only means something right after it
        /// is set.
        /// </summary>
        private Colors.Color _DedColor = new Colors.Color();
        internal Document CurrentDocument { get { return MyCommands.ActiveDocument; } }
        /// <summary>
        /// Order matters: index 0 is drawn in HighlightColor01 and any later index in
        /// HighlightColor02, so {A, B} shows A in the first colour and B in the second.
        /// </summary>
        public List<ObjectId> _memberIds = new List<ObjectId>();
        public ObjectId _selectedId = ObjectId.Null;

        /// <summary>
        /// The getter reports the process-wide Overrule.Overruling switch rather than whether this
        /// instance is registered, so other overrules can make it read true.
        /// </summary>
        public Boolean IsActive
        {
            get { return Overrule.Overruling; }
            set
            {
                // Failures while adding or removing are swallowed, and the overrule keeps its
                // previous state.
                try
                {
                    if (value == true)
                    {
                        Highlight(UI.Palettes.ClashManagementPaletteSet.isCrossDocumentEnabled);
                    }
                    else
                    {
                        Overrule.RemoveOverrule(RXObject.GetClass(typeof(Entity)), this);
                        _bIsEnabled = false;
                    }

                    // Assigned after the add or remove; turning it off disables all overrules, not
                    // only this one.
                    Overrule.Overruling = value;
                }
                catch
                {

                }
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
        /// Enabling goes through Highlight, which regenerates only when the palette's
        /// cross-document flag is set. It returns before the final assignment because Highlight has
        /// already set _bIsEnabled.
        /// </summary>
        public void EnableOverrule(bool bIsEnabled = false, Boolean bIsDisposing = false)
        {
            if (bIsEnabled == true)
            {
                Highlight(UI.Palettes.ClashManagementPaletteSet.isCrossDocumentEnabled);
                return;
            }
            else
            {
                try
                {
                    Overrule.RemoveOverrule(RXObject.GetClass(typeof(Entity)), this);
                    // Overruling is a global switch, so disabling here also stops every other
                    // registered overrule from drawing.
                    Overrule.Overruling = bIsEnabled;
                }
                catch
                {

                }
            }

            // Reached only on the disable path; clearing the flag makes the next Highlight call
            // register the overrule again.
            _bIsEnabled = bIsEnabled;
        }


        /// <summary>
        /// Works like the other overload but first stores both highlight colours so the next draw
        /// uses them; _DedColor is primed from the first colour.
        /// </summary>
        public void EnableOverrule(Boolean bIsEnabled , System.Windows.Media.Color _FirstHighlightColor, System.Windows.Media.Color _SecondtHighlightColor )
        {
            _DedColor = Colors.Color.FromRgb(_FirstHighlightColor.R, _FirstHighlightColor.G, _FirstHighlightColor.B);
            HighlightColor01 =_FirstHighlightColor;
            HighlightColor02 =_SecondtHighlightColor;

            if (bIsEnabled == true)
            {
                Highlight(UI.Palettes.ClashManagementPaletteSet.isCrossDocumentEnabled);
                return;
            }
            else
            {
                try
                {
                    Overrule.RemoveOverrule(RXObject.GetClass(typeof(Entity)), this);
                    Overrule.Overruling = bIsEnabled;
                }
                catch
                {

                }
            }
            
            _bIsEnabled = bIsEnabled;
        }

        
        /// <summary>
        /// Registers the overrule on the first call after creation or after a disable, then forces
        /// global overruling on. When bRegen is true, the view is regenerated so entities are
        /// redrawn through WorldDraw and ViewportDraw.
        /// </summary>
        public void Highlight(Boolean bRegen)
        {
            try
            {
                
                if (_bIsEnabled == false)
                {
                    Overrule.AddOverrule(RXObject.GetClass(typeof(Entity)), this, false);
                    SetCustomFilter();//since version 2014, we must call SetCustomFilter to filter entities
                    _bOriginalOverruleEnabledState = Overrule.Overruling;
                    _bIsEnabled = true;
                }

                // Set on every call, even when the overrule is already registered, so an earlier
                // global disable is undone.
                Overrule.Overruling = true;
            }
            catch
            {

            }

            if (bRegen == true)
            {
                try
                {
                    View.Regen();
                }
                catch (CMSGlobal.Exceptions.ClashProcessingException e)
                {
                    if (e.PermanentlyDisable)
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

        #region Overriden functions
      
        /// <summary>
        /// A block reference whose definition Xrefs.XrefHasObject reports as holding the first or
        /// second member has its contents redrawn by ColorizeNested. For any other entity in
        /// _memberIds, the sub-entity traits are set before base.ViewportDraw runs, so the entity's
        /// own geometry takes the highlight colour.
        /// </summary>
        public override void ViewportDraw(Drawable drawable, ViewportDraw vd)
        {
            Entity ent = drawable as Entity;
            if (ent is BlockReference)
            {
                Database db = ent.Database;
                if (_memberIds.Count == 0)
                {
                    // No members yet: nothing nested to colour, as in WorldDraw.
                }
                else if (Xrefs.XrefHasObject(((BlockReference)ent).BlockTableRecord, _memberIds[0]))
                {
                    // Starts from the identity matrix; ColorizeNested folds in the block's own
                    // transform.
                    ColorizeNested(ent, Matrix3d.Identity, vd);
                }
                else if (Xrefs.XrefHasObject(((BlockReference)ent).BlockTableRecord, _memberIds[1]))
                {
                    ColorizeNested(ent, Matrix3d.Identity, vd);
                }
            }
            else
            {
                if (_memberIds.Contains(ent.Id))
                {
                    if (_memberIds.IndexOf(ent.Id) == 0)
                    {
                        _DedColor = Colors.Color.FromRgb(HighlightColor01.R, HighlightColor01.G, HighlightColor01.B);
                    }
                    else
                    {
                        _DedColor = Colors.Color.FromRgb(HighlightColor02.R, HighlightColor02.G, HighlightColor02.B);
                    }
                    // These traits apply to the geometry that base.ViewportDraw emits next; they
                    // are set only for members, so other entities keep their normal colours.
                    vd.SubEntityTraits.FillType = FillType.FillAlways;
                    vd.SubEntityTraits.TrueColor = _DedColor.EntityColor;
                    vd.SubEntityTraits.Color = _DedColor.ColorIndex;
                    
                }
            }
          
            bViewportDrawSuccess = true;
            
            base.ViewportDraw(drawable, vd);
        }


        /// <summary>
        /// Mirrors ViewportDraw for the world pass and returns whatever base.WorldDraw returns
        /// after the same traits have been applied.
        /// </summary>
        public override Boolean WorldDraw(Drawable drawable, WorldDraw wd)
        {
            Entity ent = drawable as Entity;
            if (ent is BlockReference)
            {
                Database db = ent.Database;
                if (_memberIds.Count > 0)
                {
                    if (Xrefs.XrefHasObject(((BlockReference)ent).BlockTableRecord, _memberIds[0]))
                    {
                        ColorizeNested(ent, Matrix3d.Identity, wd);
                    }
                    else if (Xrefs.XrefHasObject(((BlockReference)ent).BlockTableRecord, _memberIds[1]))
                    {
                        ColorizeNested(ent, Matrix3d.Identity, wd);
                    }
                }
            }
            else
            {
                // With no members listed, each entity reaching this point is drawn filled in its
                // own colour; IsApplicable then admits an entity only through the parent-id lists.
                if (_memberIds.Count <= 0)
                {
                    wd.SubEntityTraits.FillType = FillType.FillAlways;
                }
                else if(_memberIds.Contains(ent.Id))
                {
                    if (_memberIds.IndexOf(ent.Id) == 0)
                    {
                        _DedColor = Colors.Color.FromRgb(HighlightColor01.R, HighlightColor01.G, HighlightColor01.B);
                    }
                    else
                    {
                        _DedColor = Colors.Color.FromRgb(HighlightColor02.R, HighlightColor02.G, HighlightColor02.B);
                    }                     
                    wd.SubEntityTraits.FillType = FillType.FillAlways;
                    wd.SubEntityTraits.Color = _DedColor.ColorIndex;
                    wd.SubEntityTraits.TrueColor = _DedColor.EntityColor;
                }
            }

            bWorldDrawSuccess = true;
            
            return base.WorldDraw(drawable, wd);
        }
        #endregion

        #region "Utility Functions"

        /// <summary>
        /// Draws the contents of a block reference in world space and recurses into nested block
        /// references. The transform accumulates down the nesting: a block inserted at (10,0,0)
        /// holding a block inserted at (0,5,0) gives Identity × T(10,0,0) × T(0,5,0), so an inner
        /// point at (1,1,0) is drawn at (11,6,0). The result is the value of the last Draw or
        /// recursive call, not a combined success.
        /// </summary>
        public bool ColorizeNested(Entity ent, Matrix3d transform, WorldDraw wd)
        {
            bool bWorldDraw = false;
            BlockReference br = ent as BlockReference;
            // PostMultiplyBy puts the child's transform on the right, so it is applied before the
            // parent's.
            transform = transform.PostMultiplyBy(br.BlockTransform);
            if (br.Database != null)
            {
                // Objects are opened read-only here and nothing in the database is modified; only
                // the clones below are transformed.
                Transaction t = br.Database.TransactionManager.StartOpenCloseTransaction();
                using (t)
                {
                    foreach (ObjectId id in (t.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord))
                    {
                        Entity innerEnt = t.GetObject(id, OpenMode.ForRead) as Entity;
                        if (innerEnt is BlockReference)
                        {
                            bWorldDraw = ColorizeNested(innerEnt, transform, wd);
                        }
                        else
                        {
                            if (_memberIds.Contains(innerEnt.Id))
                            {
                                // Drawing a transformed clone leaves the database entity, which is
                                // open for read, unchanged.
                                Entity TmpEntity01 = innerEnt.Clone() as Entity;

                                using (TmpEntity01)
                                {
                                    TmpEntity01.TransformBy(transform);
                                    // Only the colour index is assigned to the clone, whereas the
                                    // top-level path also sets TrueColor.
                                    if (_memberIds.IndexOf(innerEnt.Id) == 0)
                                    {
                                         _DedColor = Colors.Color.FromRgb(HighlightColor01.R, HighlightColor01.G, HighlightColor01.B);
                                    }
                                    else
                                    {
                                        _DedColor = Colors.Color.FromRgb(HighlightColor02.R, HighlightColor02.G, HighlightColor02.B);
                                    }
                                    
                                    wd.SubEntityTraits.FillType = FillType.FillAlways;
                                    TmpEntity01.ColorIndex = _DedColor.ColorIndex;
                                    bWorldDraw = wd.Geometry.Draw(TmpEntity01);
                                    // Skips the plain draw below, so a member is drawn once, in
                                    // its highlight colour.
                                    continue;
                                }
                                
                            }

                            // Non-members are still drawn, so the block keeps its full appearance
                            // around the highlighted member.
                            Entity TmpEntity = innerEnt.Clone() as Entity;

                            using (TmpEntity)
                            {
                                TmpEntity.TransformBy(transform);
                                wd.SubEntityTraits.FillType = FillType.FillAlways;
                                bWorldDraw = wd.Geometry.Draw(TmpEntity);
                            }//end using tmpentity
                        }
                    }//end foreach

                    t.Commit();
                    t.Dispose();
                }//end using t
            }
            return bWorldDraw;
        }


        /// <summary>
        /// Viewport counterpart of the WorldDraw overload, with the same recursion and transform
        /// accumulation; member clones also get ByLayer transparency before they are drawn.
        /// </summary>
        public bool ColorizeNested(Entity ent, Matrix3d transform, ViewportDraw vd)
        {
            bool bWorldDraw = false;
            BlockReference br = ent as BlockReference;
            transform = transform.PostMultiplyBy(br.BlockTransform);
            if (br.Database != null)
            {
                Transaction t = br.Database.TransactionManager.StartOpenCloseTransaction();
                using (t)
                {
                    foreach (ObjectId id in (t.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord))
                    {
                        Entity innerEnt = t.GetObject(id, OpenMode.ForRead) as Entity;
                        if (innerEnt is BlockReference)
                        {
                            bWorldDraw = ColorizeNested(innerEnt, transform, vd);
                        }
                        else
                        {
                            if (_memberIds.Contains(innerEnt.Id))
                            {
                                Entity TmpEntity01 = innerEnt.Clone() as Entity;

                                using (TmpEntity01)
                                {
                                    TmpEntity01.TransformBy(transform);
                                    if (_memberIds.IndexOf(innerEnt.Id) == 0)
                                    {
                                        _DedColor = Colors.Color.FromRgb(HighlightColor01.R, HighlightColor01.G, HighlightColor01.B);
                                    }
                                    else
                                    {
                                        _DedColor = Colors.Color.FromRgb(HighlightColor02.R, HighlightColor02.G, HighlightColor02.B);
                                    }

                                    vd.SubEntityTraits.FillType = FillType.FillAlways;
                                    TmpEntity01.ColorIndex = _DedColor.ColorIndex;
                                    TmpEntity01.Transparency = new Colors.Transparency(Colors.TransparencyMethod.ByLayer);
                                    bWorldDraw = vd.Geometry.Draw(TmpEntity01);
                                    continue;
                                }
                                
                            }

                            Entity TmpEntity = innerEnt.Clone() as Entity;

                            using (TmpEntity)
                            {
                                vd.SubEntityTraits.FillType = FillType.FillAlways;
                                TmpEntity.TransformBy(transform);
                                bWorldDraw = vd.Geometry.Draw(TmpEntity);
                            }//end using tmpentity
                        }
                    }//end foreach

                    t.Commit();
                    t.Dispose();
                }//end using t
            }
            return bWorldDraw;
        }

        #endregion

        /// <summary>
        /// Empties the member list and both parent lists in place, so references handed out by the
        /// properties see the change; SelectedId is left unchanged.
        /// </summary>
        public void ClearEntities()
        {
            try
            {
                _memberIds.Clear();


                _Member01ParentIds.Clear();
                _Member02ParentIds.Clear();
            }
            catch
            {

            }
        }


        /// <summary>
        /// After SetCustomFilter, AutoCAD calls this for each object to decide whether the draw
        /// overrides run.
        /// </summary>
        public override bool IsApplicable(RXObject overruledSubject)
        {
            bool bRes = false ;
            Entity ent ;
            try
            {
                // Every guard must pass: the palette is on, a document is active, the palette's
                // ActiveModel equals that document's file name without its folder, a view model
                // exists and there is at least one clash.
                if (!solteFen_plugin.ClashPalette.PaletteEnabled
                    || MyCommands.ActiveDocument == null
                    || solteFen_plugin.ClashPalette.ActiveModel != Path.GetFileName(MyCommands.ActiveDocument.Name)
                    || solteFen_plugin.ClashPalette.ClashViewer.DataContextViewModel == null
                    || solteFen_plugin.ClashPalette.ClashViewer.DataContextViewModel.ClashResults.ClashCount == 0)
                {
                    return bRes;
                }
                
                ent = overruledSubject as Entity;
                if (ent != null)
                {
                    // Membership in any of the three lists is enough, so a parent id listed here
                    // lets its block reference reach the nested colouring in the draw overrides.
                    if (
                            _memberIds.Contains(ent.Id)
                            || _Member01ParentIds.Contains(ent.Id)
                            || _Member02ParentIds.Contains(ent.Id)
                       )
                    {
                        bRes = true;
                    }

                }

            }
            catch(System.Exception exc)
            {              
               
            }

            // Any exception above leaves bRes false, so that entity draws without the overrule.
            return bRes;


        }


    }
}
