/*
 * Marks clashes in the active AutoCAD drawing. It draws one transient label for each displayed
 * clash, and it watches the cursor through the editor's PointMonitor event. When a clash lies
 * under the pointer, it highlights both member entities, whether they are in the host drawing or
 * inside an xref block, and adds a tooltip. ResolveClashEntities fills the shared fields
 * StartHandle, EndHandle, EndXrefPath, LastFullPath and ClashName, which HighlightClash and
 * UnhighlightClash then read, so a clash must be resolved before it is highlighted without an
 * argument. MarkerList holds the labels, and ShowClashes clears and rebuilds it. Dispose switches
 * off the dimming overrule, detaches the pointer handler and clears the labels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

//3D Stuff
using Autodesk.AutoCAD.Geometry;

//Database/Application
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

//Talsavio Clash Lib
using Brasatro.Talsavio.CMSGlobal;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using ClashEditor;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface
{
    /// <summary>
    /// Highlights clash bounding box and displays info pertaining to a particular clash.
    /// </summary>
    public class TagClashes : IDisposable
    {
        /// <summary>
        /// Handle of Member01, parsed from its hex string in ResolveClashEntities; HighlightClash
        /// and UnhighlightClash turn it back into a hex string and parse it again.
        /// </summary>
        internal Handle StartHandle;
        internal Handle EndHandle;
        /// <summary>
        /// Set only when Member01 resolves as an xref member; ResolveClashEntities does not reset
        /// it, so it keeps the last xref path it was given.
        /// </summary>
        internal string StartXrefPath;
        /// <summary>
        /// Null means Member02 is looked up in the host database; a path means Member02 was
        /// resolved through an xref and is highlighted inside the xref block instead.
        /// </summary>
        internal string EndXrefPath;
        /// <summary>
        /// Captured from the viewport on every pointer event in OnPointMonitor.
        /// </summary>
        internal Matrix3d WorldToEyeMatrix;
        internal Autodesk.AutoCAD.DatabaseServices.Circle HighlightCircle;
        internal Autodesk.AutoCAD.DatabaseServices.Line LeaderLine;
        internal Autodesk.AutoCAD.DatabaseServices.MLeader Leader;
        internal Autodesk.AutoCAD.DatabaseServices.DBText LabelText;
        internal Autodesk.AutoCAD.DatabaseServices.BlockReference SelectedBlock;
        /// <summary>
        /// Clash set searched on hover; ShowClashes replaces it with the list it draws, and
        /// OnPointMonitor falls back to the palette's displayed clashes while it is null.
        /// </summary>
        internal ClashResults CurrentClashes;
        /// <summary>
        /// Backing value for PointMonitorEnabled; the handler itself is attached or detached by
        /// that property's setter.
        /// </summary>
        internal bool IsPointMonitorOn;
        /// <summary>
        /// Backing value for ClashViewerEnabled; ShowClashes draws nothing while this is false.
        /// </summary>
        internal bool IsClashViewerOn;
        /// <summary>
        /// Latest label created by AddClashTag, which is also the drawable held in
        /// Transient.CapturedDrawable.
        /// </summary>
        internal ClashLabelGraphic CurrentMarker;
        internal ObjectId StartObjectId;
        internal ObjectId EndObjectId;
        internal ObjectId TempObjectId;
        /// <summary>
        /// Name of the clash found under the cursor; passed with LastFullPath to
        /// Xrefs.CheckXrefExists when a member is not found in the host database.
        /// </summary>
        internal string ClashName;
        /// <summary>
        /// Full path of the member that resolved through an xref most recently; when both members
        /// are xref members, Member02's path overwrites Member01's.
        /// </summary>
        internal string LastFullPath;
        /// <summary>
        /// Set to true at the end of HighlightClash and to false at the end of UnhighlightClash;
        /// OnPointMonitor reads it to clear the previous highlight before searching again.
        /// </summary>
        internal bool IsHighlighted;
        /// <summary>
        /// Static, so one highlighter is shared by every instance; while it is set, HighlightClash
        /// turns overruling on, and while it is null, highlighting falls back to the entity's own
        /// Highlight.
        /// </summary>
        internal static EntityHighlightOverrule SharedHighlighter;
        /// <summary>
        /// Created in the constructor and enabled with the two member colors when clash isolation
        /// is on; Dispose removes it and sets it to null, and HighlightClashOverruleEnable
        /// recreates it if needed.
        /// </summary>
        internal TransparencyOverrule DimmingOverrule;
        /// <summary>
        /// Hex handle string that HighlightNestedEntity compares against the entities of an xref
        /// block; a null value is parsed as "0".
        /// </summary>
        private string _EntityHandle;
        /// <summary>
        /// Stays null until ClearMarkers or ShowClashes creates it; AddClashTag needs it to be
        /// non-null.
        /// </summary>
        internal ClashLabelCollection MarkerList;
        /// <summary>
        /// Read once when the field is initialized, so it stays bound to the document that was
        /// active then, while the ActiveDocument property rereads the current document on each
        /// access.
        /// </summary>
        internal Database CurrentDatabase = MyCommands.ActiveDocument.Database;
        /// <summary>
        /// Last VIEWSIZE value seen; starts at 1 so that the first pointer event almost always
        /// counts as a view change and draws the markers.
        /// </summary>
        internal double LastViewScale = 1d;
        /// <summary>
        /// Holds the last VIEWCTR value, compared on each pointer event.
        /// </summary>
        internal Point3d LastViewTarget = Point3d.Origin;
        /// <summary>
        /// Holds the last TARGET system variable value, compared on each pointer event.
        /// </summary>
        internal Point3d LastViewDirection = Point3d.Origin;

        #region Properties
        /// <summary>
        /// Starts with a blank label and sets up the dimming overrule from the stored clash
        /// isolation flag; MarkerList is left null here.
        /// </summary>
        public TagClashes()
        {
            CurrentMarker = null;
            CurrentMarker = new ClashLabelGraphic();
            DimmingOverrule = new TransparencyOverrule();
            // Reads the "DIMASSOC" record through the property, so a missing record means
            // isolation is off.
            if (EnableClashIsolation)
            {
                DimmingOverrule.EnableOverrule(true, FirstClashColor, SecondClashColor);
            }
            else
            {
                DimmingOverrule.EnableOverrule(false, false);
            }
            // Regenerates the view after the overrule has been enabled or disabled.
            View.Regen();
        }

        /// <summary>
        /// This is the highlight color for Member 01.
        /// </summary>
        internal System.Windows.Media.Color FirstClashColor
        {
            get
            {
                try
                {
                    // The cast throws InvalidCastException when the palette configuration is not a
                    // ConfigurationSettingsBase; the catch rethrows it unchanged to the caller.
                    return ((Brasatro.Talsavio.CMSGlobal.Configuration.ConfigurationSettingsBase)solteFen_plugin.ClashPalette.Configuration).ColorObject01;
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// This is the highlight color for Member 02.
        /// </summary>
        internal System.Windows.Media.Color SecondClashColor
        {
            get
            {
                try
                {
                    // Same lookup as FirstClashColor but for the second member's color.
                    return ((Brasatro.Talsavio.CMSGlobal.Configuration.ConfigurationSettingsBase)solteFen_plugin.ClashPalette.Configuration).ColorObject02;
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// You can set the Entity Handle (only if you need it) used to find the source item.
        /// </summary>
        internal string EntityHandle
        {
            get
            {
                try
                {
                    // Plain backing field access; the try block only rethrows.
                    return _EntityHandle;
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
            set
            {
                try
                {
                    _EntityHandle = value;
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
        }

        public static bool IsDimmingOn
        {
            get
            {
                try
                {
                    // A missing record reads as false; otherwise Convert.ToBoolean turns a stored
                    // number into true for any nonzero value. The record is read twice, once for
                    // the null test and once for the conversion.
                    return (NamedObjectStorage.GetRecord("INTERSECTIONDISPLAY") == null ? false : Convert.ToBoolean(NamedObjectStorage.GetRecord("INTERSECTIONDISPLAY")));
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
        }

        public bool EnableClashIsolation
        {
            get
            {
                try
                {
                    // A missing "DIMASSOC" record reads as false, the same as a stored zero.
                    return (NamedObjectStorage.GetRecord("DIMASSOC") == null ? false : Convert.ToBoolean(NamedObjectStorage.GetRecord("DIMASSOC")));
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
            set
            {
                try
                {
                    // Only a real change is written, so assigning the current value neither
                    // rewrites the record nor re-enables the overrule.
                    if (value != (NamedObjectStorage.GetRecord("DIMASSOC") == null ? false : Convert.ToBoolean(NamedObjectStorage.GetRecord("DIMASSOC"))))
                    {
                        // Stores the flag as 1 or 0, which the getter converts back to true or
                        // false.
                        NamedObjectStorage.SetRecord("DIMASSOC", Convert.ToInt32(value), 90);
                        // Applies the new setting right away, enabling the overrule with the
                        // member colors or switching it off.
                        HighlightClashOverruleEnable(value);
                    }
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
        }

        public void HighlightClashOverruleEnable(bool bEnable = true)
        {
            try
            {
                // Dispose sets the overrule to null, so a call made after it starts over with a
                // fresh instance.
                if (DimmingOverrule == null)
                {
                    DimmingOverrule = new TransparencyOverrule();
                }
                if (bEnable)
                {
                    DimmingOverrule.EnableOverrule(bEnable, FirstClashColor, SecondClashColor);
                }
                else
                {
                    DimmingOverrule.EnableOverrule(false, false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public void ClashObjectOverruleEnable(bool bEnable = true)
        {
        }

        /// <summary>
        /// Active document
        /// </summary>
        internal Document ActiveDocument
        {
            get
            {
                try
                {
                    // Each access reads MyCommands.ActiveDocument again, so this follows document
                    // switches, unlike CurrentDatabase.
                    return MyCommands.ActiveDocument;
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Whether we should highlight...
        /// </summary>
        internal bool PointMonitorEnabled
        {
            get
            {
                try
                {
                    return IsPointMonitorOn;
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
            set
            {
                try
                {
                    IsPointMonitorOn = value;
                    // don't forget to attempt to remove this when we are done...
                    try
                    {
                        if (ActiveDocument.Editor != null)
                        {
                            // A new delegate for the same instance method compares equal to the
                            // attached one, so this removes it; removing a handler that is not
                            // attached does nothing. Detaching first means this setter never
                            // leaves the handler attached twice.
                            ActiveDocument.Editor.PointMonitor -= new Autodesk.AutoCAD.EditorInput.PointMonitorEventHandler(OnPointMonitor);
                        }
                    }
                    catch
                    {
                        // don't worry about checking...
                    }

                    // send an event for point monitoring (mouse hover over for highlights!)
                    if (value)
                    {
                        try
                        {
                            // Attached only for true; any failure to attach is ignored, while
                            // IsPointMonitorOn stays true.
                            ActiveDocument.Editor.PointMonitor += new Autodesk.AutoCAD.EditorInput.PointMonitorEventHandler(OnPointMonitor);
                        }
                        catch
                        {
                            // don't worry about checking...
                        }
                    }
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Whether the clash markers are shown.
        /// </summary>
        internal bool ClashViewerEnabled
        {
            get
            {
                try
                {
                    return IsClashViewerOn;
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
            set
            {
                try
                {
                    try
                    {
                        // The flag is set first because ShowClashes returns without drawing while
                        // IsClashViewerOn is false.
                        IsClashViewerOn = value;
                        if (!value)
                        {
                            ClearMarkers();
                        }
                        else
                        {
                            // Draws the palette's displayed clashes; an exception here, for
                            // example from a missing palette, is swallowed and the flag stays set.
                            ShowClashes(solteFen_plugin.ClashPalette.ClashViewer.DisplayedClashes);
                        }
                    }
                    catch
                    {
                        // don't worry about checking...
                    }
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
        }
        #endregion

        #region Methods
        private Point2d PolarPoint(Point2d p2DPointToRotate, double dAngleInRadians, double dDistance)
        {
            try
            {
                // Moves the point by dDistance along the angle. For example, (0,0) with an angle
                // of π/2 and a distance of 5 gives about (0,5).
                return new Point2d(p2DPointToRotate.X + dDistance * Math.Cos(dAngleInRadians), p2DPointToRotate.Y + dDistance * Math.Sin(dAngleInRadians));
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        private Point3d PolarPoint(Point3d p3DPointToRotate, double dAngleInRadians, double dDistance)
        {
            try
            {
                // Same offset as the 2D overload, applied in the XY plane; Z is carried over
                // unchanged.
                return new Point3d(p3DPointToRotate.X + dDistance * Math.Cos(dAngleInRadians), p3DPointToRotate.Y + dDistance * Math.Sin(dAngleInRadians), p3DPointToRotate.Z);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds a Clash Tag to the screen at the selected clash's location.
        /// </summary>
        /// <param name="cEditor"></param>
        /// <param name="cClashResult"></param>
        /// <param name="bDynamic"></param>
        private void AddClashTag(Editor cEditor, ClashResult cClashResult, bool bDynamic)
        {
            try
            {
                int dblRedness = 255;
                // Chooses the number passed to ClashLabelGraphic for each status; any status not
                // listed here keeps 255.
                switch (cClashResult.ResultStatus)
                {
                    case Brasatro.Talsavio.CMSGlobal.ClashReports.Status.Soft:
                        dblRedness = 40;
                        break;
                    case Brasatro.Talsavio.CMSGlobal.ClashReports.Status.Hard:
                        dblRedness = 3;
                        break;
                    case Brasatro.Talsavio.CMSGlobal.ClashReports.Status.Resolved:
                        dblRedness = 1;
                        break;
                    case Brasatro.Talsavio.CMSGlobal.ClashReports.Status.EditFail:
                        dblRedness = 4;
                        break;
                    case Brasatro.Talsavio.CMSGlobal.ClashReports.Status.New:
                        dblRedness = 2;
                        break;
                }
                try
                {
                    // Anchors the label at the clash point.
                    Point3d Location = new Point3d(cClashResult.Location.ClashPointLocation.X, cClashResult.Location.ClashPointLocation.Y, cClashResult.Location.ClashPointLocation.Z);
                    // The second point is offset by 200 on every axis; for example, a clash at
                    // (10,20,30) gives (210,220,230).
                    Point3d LocationNudge = new Point3d(cClashResult.Location.ClashPointLocation.X + 200, cClashResult.Location.ClashPointLocation.Y + 200, cClashResult.Location.ClashPointLocation.Z + 200);

                    // Draws on the current editor; the cEditor argument is not used for this.
                    CurrentMarker = new ClashLabelGraphic(Location, LocationNudge, cClashResult.Name, dblRedness, ActiveDocument.Editor);
                    // With MarkerList still null this throws; the catch below then returns before
                    // the label is captured or registered, so nothing is drawn.
                    MarkerList.Add(CurrentMarker);

                    // Only the latest marker is captured. ClearMarkers releases the capture and
                    // returns early when none is captured.
                    Autodesk.AutoCAD.GraphicsInterface.Transient.CapturedDrawable = CurrentMarker;
                    // Registers the label with the transient manager so that it draws on top of
                    // the drawing; ClearMarkers must pass the same object to EraseTransient to
                    // remove it.
                    Autodesk.AutoCAD.GraphicsInterface.TransientManager.CurrentTransientManager.AddTransient(CurrentMarker, Autodesk.AutoCAD.GraphicsInterface.TransientDrawingMode.DirectTopmost, 128, new Autodesk.AutoCAD.Geometry.IntegerCollection());
                }
                catch
                {
                    return;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes the clash markers from the screen.
        /// </summary>
        internal void ClearMarkers()
        {
            // Locals are declared up front so that the finally block can reach the enumerator.
            TransientManager tTransManager = default(TransientManager);
            IntegerCollection intCol = default(IntegerCollection);
            System.Collections.IEnumerator lengthEnum = default(System.Collections.IEnumerator);
            ClashLabelGraphic dGraphic = default(ClashLabelGraphic);
            IDisposable dCT = default(IDisposable);
            try
            {
                //delete the current mouse hover tag...
                try
                {
                    // With no active document there is nothing to erase, and the method returns
                    // with MarkerList unchanged.
                    if (MyCommands.ActiveDocument == null)
                    {
                        return;
                    }
                    if (Autodesk.AutoCAD.GraphicsInterface.Transient.CapturedDrawable != null)
                    {
                        // The capture is released. The drawable is the latest marker, which the
                        // loop below erases and disposes with the others.
                        Autodesk.AutoCAD.GraphicsInterface.Transient.CapturedDrawable = null;
                    }
                    else
                    {
                        return;
                    }
                }
                catch
                {
                }

                // delete the clash tags..
                tTransManager = Autodesk.AutoCAD.GraphicsInterface.TransientManager.CurrentTransientManager;
                // Empty viewport collection passed to every EraseTransient call below.
                intCol = new Autodesk.AutoCAD.Geometry.IntegerCollection();
                // A list that exists is emptied and then set to null, so the caller must create a
                // new one; a list that is null is replaced by an empty one.
                if (MarkerList != null)
                {
                    // Walks the list by hand; this loop and the finally block below do the same
                    // work as a foreach.
                    lengthEnum = MarkerList.GetEnumerator();
                    try
                    {
                        //moveNext method is called to advances the enumerator to the next element of the class
                        while (lengthEnum.MoveNext())
                        {
                            //Element By Element 
                            dGraphic = (ClashLabelGraphic)lengthEnum.Current;
                            // Each marker has its own try block, so one failed erase or dispose
                            // does not stop the others.
                            try
                            {
                                // Remove the transient entity
                                Boolean bGfx = tTransManager.EraseTransient(dGraphic, intCol);
                                // Dispose of the unmanaged/managed object
                                dGraphic.Dispose();
                            }
                            catch
                            {
                            }
                        }
                    }
                    finally
                    {
                        // The enumerator is disposed only if it implements IDisposable, as foreach
                        // would do.
                        dCT = lengthEnum as IDisposable;
                        if (dCT != null)
                        {
                            dCT.Dispose();
                        }
                    }
                    MarkerList.Clear();
                    MarkerList = null;
                }
                else
                    MarkerList = new ClashLabelCollection();
                // The transient manager obtained above is released once all markers are erased.
                tTransManager.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replaces the clash markers on the screen with one marker for each of the given clashes.
        /// </summary>
        /// <param name="cLocalClashes"></param>
        internal void ShowClashes(ClashResults cLocalClashes)
        {
            try
            {
                // Without an editor no markers are touched, not even the old ones.
                if (ActiveDocument.Editor == null)
                {
                    return;
                }
                // A null list, or a hidden clash viewer, leaves both the existing markers and
                // CurrentClashes as they are.
                if (cLocalClashes != null && IsClashViewerOn)
                {
                    // Hover lookups in OnPointMonitor search this same list, so what is drawn and
                    // what can be found under the cursor stay in step.
                    CurrentClashes = cLocalClashes;
                    try
                    {
                        // Old markers are erased first; ClearMarkers may leave MarkerList null, so
                        // a fresh list is created on the next line before any tag is added.
                        ClearMarkers();
                        MarkerList = new ClashLabelCollection();
                        // One tag per clash, each captured in turn, so with three clashes the
                        // third one ends up as CurrentMarker.
                        foreach (ClashResult cClash in cLocalClashes)
                        {
                            try
                            {
                                AddClashTag(ActiveDocument.Editor, cClash, true);
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Finds the entities of both clash members, either in the drawing or in an attached xref.
        /// </summary>
        /// <param name="cClashResult"></param>
        internal void ResolveClashEntities(ClashResult cClashResult)
        {
            long Handle01 = 0;
            long Handle02 = 0;

            ObjectId Eid01 = ObjectId.Null;
            ObjectId Eid02 = ObjectId.Null;

            Boolean bXref1Exists;
            Boolean bXref2Exists;

            ObjectId xrefObjId01 = ObjectId.Null;
            ObjectId nestedObjId01 = ObjectId.Null;
            ObjectId xrefObjId02 = ObjectId.Null;
            ObjectId nestedObjId02 = ObjectId.Null;

            try
            {
                // Handles are stored as hex strings; for example, "1A2F" becomes 6703. A string
                // that is not hex throws FormatException, which is rethrown.
                Handle01 = Convert.ToInt64(cClashResult.Member01.EntityHandle, 16);
                Handle02 = Convert.ToInt64(cClashResult.Member02.EntityHandle, 16);

                StartHandle = new Handle(Handle01);
                EndHandle = new Handle(Handle02);
                // EndXrefPath is set below only for an xref member, so a host member is looked up
                // in the host by HighlightClash and UnhighlightClash.
                EndXrefPath = null;
                // The lock and transaction wrap all the lookups, and the transaction is committed
                // at the end with nothing changed.
                using (DocumentLock cDocLock = ActiveDocument.LockDocument())
                {
                    using (Transaction acTrans = ActiveDocument.TransactionManager.StartTransaction())
                    {
                        // Takes the xref branch only when the member is flagged as an xref and an
                        // xref with that name is attached; otherwise the handle is looked up in
                        // the host database.
                        if (cClashResult.Member01.IsXref && Xrefs.CheckXrefExists(cClashResult.Member01.Name))
                        {
                            try
                            {
                                ObjectId entityId01 = Entities.GetObjectID(cClashResult.Member01.EntityHandle);
                                // Set before the xref lookup, so it keeps this path even if the
                                // lookup below throws and is only logged.
                                StartXrefPath = cClashResult.Member01.FullPath;
                                Xrefs.CheckXrefExists(cClashResult.Member01.Name, cClashResult.Member01.FullPath, StartHandle, out xrefObjId01, out nestedObjId01, out bXref1Exists, out bXref2Exists);
                                // Recorded for HighlightClash and UnhighlightClash, which use it
                                // with ClashName to find the xref block again.
                                LastFullPath = cClashResult.Member01.FullPath;
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                            }
                            catch (System.Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                            }
                        }
                        else
                        {
                            // TryGetObjectId does not throw for an unknown handle; it just returns
                            // false.
                            CurrentDatabase.TryGetObjectId(StartHandle, out Eid01);
                        }

                        // Member02 is handled after Member01, so when both are xref members
                        // LastFullPath ends up as Member02's path.
                        if (cClashResult.Member02.IsXref && Xrefs.CheckXrefExists(cClashResult.Member02.Name))
                        {
                            try
                            {
                                ObjectId entityId02 = Entities.GetObjectID(cClashResult.Member02.EntityHandle);
                                // A non-null value here sends HighlightClash and UnhighlightClash
                                // to the xref branch for Member02.
                                EndXrefPath = cClashResult.Member02.FullPath;
                                Xrefs.CheckXrefExists(cClashResult.Member02.Name, cClashResult.Member02.FullPath, EndHandle, out xrefObjId02, out nestedObjId02, out bXref1Exists, out bXref2Exists);
                                LastFullPath = cClashResult.Member02.FullPath;
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception ex)
                            {
                                // Errors from the xref lookup are written to the console and do
                                // not stop the method.
                                Console.WriteLine(ex.Message);
                            }
                            catch (System.Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                            }
                        }
                        else
                        {
                            // Same host lookup as for Member01, done when Member02 is not resolved
                            // as an xref member.
                            CurrentDatabase.TryGetObjectId(EndHandle, out Eid02);
                        }

                        acTrans.Commit();
                        acTrans.Dispose();
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Shows a tooltip for the clash under the cursor and highlights its members.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="dHapi"></param>
        private void OnPointMonitor(object sender, PointMonitorEventArgs dHapi)
        {
            ClashResult foundClash = null;
            double dDis = 0.0;
            Point2d dPt2d = new Point2d();
            Point3D _S = new Point3D();
            Point3D _C = new Point3D();
            double dScale = 0.0;
            Vector3d dVector = new Vector3d();
            TypedValue[] filAll;
            PromptSelectionResult psrAll;
            PromptSelectionResult psr;
            ObjectId[] All;
            ObjectId[] Xrefs;
            System.Collections.Specialized.StringCollection xrefedFiles = null;
            string sTagString = "";

            try
            {
                try
                {
                    // The handler runs on every cursor move, so without the palette or its clash
                    // list it returns right away; an exception while checking also ends it.
                    if (solteFen_plugin.ClashPalette == null ||
                        solteFen_plugin.ClashPalette.ClashViewer.DisplayedClashes == null)
                    {
                        return;
                    }
                }
                catch
                {
                    return;
                }

                try
                {
                    // The previous clash is unhighlighted before each search, so at most one clash
                    // stays highlighted and moving off a clash clears it.
                    if (IsHighlighted)
                    {
                        UnhighlightClash(null);
                    }
                }
                catch
                {
                }

                // Get the current document height (we need to adjust for zoom later)...
                dDis = Convert.ToDouble(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("viewsize"));
                // VIEWCTR and TARGET are compared with the last values seen to detect panning or a
                // view change.
                Point3d basePoint = (Point3d)Application.GetSystemVariable("viewctr");
                Point3d targetPoint = (Point3d)Application.GetSystemVariable("TARGET");

                // Taken from the viewport of this pointer event.
                WorldToEyeMatrix = dHapi.Context.DrawContext.Viewport.WorldToEyeTransform;
                // Any change in view size, center or target redraws the markers; for example,
                // zooming from a view size of 100 to 50 rebuilds every label.
                if (dDis != LastViewScale || !basePoint.Equals(LastViewTarget) || !targetPoint.Equals(LastViewDirection))
                {
                    LastViewScale = dDis;
                    // VIEWCTR is read again here rather than reusing basePoint; both reads happen
                    // within the same event.
                    LastViewTarget = (Point3d)Application.GetSystemVariable("viewctr");
                    LastViewDirection = targetPoint;
                    if (IsClashViewerOn)
                    {
                        ShowClashes(solteFen_plugin.ClashPalette.ClashViewer.DisplayedClashes);
                    }
                }

                try
                {
                    // The second read of VIEWSIZE is used to size the pick window below.
                    double iSize = Convert.ToDouble(Application.GetSystemVariable("viewsize"));

                    // what we need is the scale from the viewport (view);
                    dPt2d = dHapi.Context.DrawContext.Viewport.GetNumPixelsInUnitSquare(dHapi.Context.ComputedPoint);

                    _S = new Point3D { X = dHapi.Context.RawPoint.X, Y = dHapi.Context.RawPoint.Y, Z = dHapi.Context.RawPoint.Z };
                    _C = new Point3D { X = dHapi.Context.ComputedPoint.X, Y = dHapi.Context.ComputedPoint.Y, Z = dHapi.Context.ComputedPoint.Z };

                    // The pick window is sized from the view. For example, a view size of 100 at
                    // 20 pixels per unit gives dScale 5, a half-size vector of (2.5,2.5,0), and so
                    // a 5 by 5 window centered on the computed point.
                    dScale = iSize / dPt2d.X;
                    dVector = new Autodesk.AutoCAD.Geometry.Vector3d(dScale / 2, dScale / 2, 0);

                    // Figure out where there are clashes nearby (or exactly located on the cam object)...
                    if (CurrentClashes == null)
                    {
                        // Only while no list has been drawn yet; once ShowClashes has run, its
                        // list is used.
                        CurrentClashes = solteFen_plugin.ClashPalette.ClashViewer.DisplayedClashes;
                    }

                    // Filter on the DxfCode.Start entity-type code, matched against
                    // CameraHandler.AerialLayerName.
                    filAll = new TypedValue[] { new TypedValue((int)DxfCode.Start, CameraHandler.AerialLayerName) };
                    // Unfiltered crossing window around the cursor; these are the candidate clash
                    // members.
                    psrAll = ActiveDocument.Editor.SelectCrossingWindow(dHapi.Context.ComputedPoint - dVector, dHapi.Context.ComputedPoint + dVector);

                    All = null;
                    Xrefs = new ObjectId[0];
                    xrefedFiles = new System.Collections.Specialized.StringCollection();
                    // Filtered crossing window over the same area; every match is cast to
                    // BlockReference below.
                    psr = ActiveDocument.Editor.SelectCrossingWindow(dHapi.Context.ComputedPoint - dVector, dHapi.Context.ComputedPoint + dVector, new SelectionFilter(filAll));
                    if (psr.Status == PromptStatus.OK)
                    {
                        if (psr.Value.Count > 0)
                        {
                            ObjectIdCollection idCollLayer = new ObjectIdCollection(psr.Value.GetObjectIds());
                            using (OpenCloseTransaction tr = CurrentDatabase.TransactionManager.StartOpenCloseTransaction())
                            {
                                for (int idIndex = 0; idIndex < idCollLayer.Count; idIndex++)
                                {
                                    ObjectId objID = idCollLayer[idIndex];
                                    // A match that is not a BlockReference makes this cast throw;
                                    // the catch around this block then ends the event with no
                                    // tooltip.
                                    BlockReference xrefFile = (BlockReference)tr.GetObject(objID, OpenMode.ForRead);
                                    BlockTableRecord blkTableRec = (BlockTableRecord)tr.GetObject(xrefFile.BlockTableRecord, OpenMode.ForRead);

                                    // Xref references contribute their file name, which is later
                                    // matched against clash members; plain blocks are dropped from
                                    // the collection.
                                    if (blkTableRec.IsFromExternalReference == true)
                                    {
                                        //Get the path of the xref file
                                        xrefedFiles.Add(Path.GetFileName(blkTableRec.PathName));
                                    }
                                    else
                                    {
                                        //Random block
                                        idCollLayer.Remove(objID);
                                    }

                                }//end loop
                                // The xref references that are left are copied out, so the
                                // candidate list can exclude them next.
                                Xrefs = new ObjectId[idCollLayer.Count];
                                idCollLayer.CopyTo(Xrefs, 0);
                            }
                        }
                    }

                    if (psrAll.Status == PromptStatus.OK)
                    {
                        if (psrAll.Value.Count > 0)
                        {
                            ObjectIdCollection idCollAll = new ObjectIdCollection(psrAll.Value.GetObjectIds());
                            ObjectIdCollection idCollLayer = new ObjectIdCollection(Xrefs);
                            for (int idIndex = 0; idIndex < idCollAll.Count; idIndex++)
                            {
                                ObjectId objID = idCollAll[idIndex];
                                // Removes the xref references from the candidates, leaving the
                                // entities that can match a clash by handle.
                                if (idCollLayer.IndexOf(objID) > -1)
                                {
                                    idCollAll.Remove(objID);
                                }
                            }

                            // Use a for loop to get each ObjectId from the collection
                            foreach (ObjectId objID in idCollAll)
                            {
                                // Looks for clashes in which this entity takes part; null means it
                                // is in none.
                                ClashResults NearbyClashes = CurrentClashes.ClashesByEntityHandle(objID.Handle.ToString());
                                if (NearbyClashes != null)
                                {
                                    foreach (ClashResult nClash in NearbyClashes)
                                    {
                                        // For a clash that involves xrefs, the entity handle is
                                        // tried with each xref file name under the cursor, and the
                                        // first match is taken.
                                        if (nClash.HasXrefs)
                                        {
                                            foreach (string sXrefFile in xrefedFiles)
                                            {
                                                ClashResults selType = CurrentClashes.ClashesByEntityHandle(objID.Handle.ToString(), sXrefFile, true);
                                                if (selType != null)
                                                {
                                                    foundClash = selType[0];
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // For a clash within the host drawing, the entity is
                                            // paired with every other candidate in the window and
                                            // the pair is looked up, skipping itself.
                                            foreach (ObjectId otherID in idCollAll)
                                            {
                                                if (objID.Handle.ToString() != otherID.Handle.ToString())
                                                {
                                                    ClashResults selTypeEx = CurrentClashes.ClashesByEntityHandle(objID.Handle.ToString(), otherID.Handle.ToString(), false);
                                                    if (selTypeEx != null)
                                                    {
                                                        foundClash = selTypeEx[0];
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        // These break statements leave only the inner loops, so a
                                        // later candidate in the window can replace a clash
                                        // already found for an earlier one.
                                        if (foundClash != null)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }

                            // Narrows the candidates to the entities that belong to some clash and
                            // copies them into All.
                            using (OpenCloseTransaction tr = CurrentDatabase.TransactionManager.StartOpenCloseTransaction())
                            {
                                for (int idIndex = 0; idIndex < idCollAll.Count; idIndex++)
                                {
                                    ObjectId objID = idCollAll[idIndex];

                                    DBObject dbObj = tr.GetObject(objID, OpenMode.ForRead);

                                    if (CurrentClashes.ClashesByEntityHandle(dbObj.Handle.ToString()) == null)
                                    {
                                        idCollAll.Remove(objID);
                                    }
                                }
                                All = new ObjectId[idCollAll.Count];
                                idCollAll.CopyTo(All, 0);
                            }
                        }
                    }
                    sTagString = "";
                    // Nothing clash-related under the cursor: the event ends with no tooltip and
                    // nothing highlighted, since the earlier highlight was already cleared.
                    if (foundClash == null)
                    {
                        return;
                    }

                    // Fills the shared handle and path fields, so that HighlightClash(null) below
                    // acts on this clash.
                    ResolveClashEntities(foundClash);
                    try
                    {
                        // Set before highlighting because the xref branches of HighlightClash look
                        // up the block by ClashName.
                        ClashName = foundClash.Name;
                        HighlightClash(null);
                    }
                    catch
                    {
                    }

                    // With comments, the tooltip shows the name, status and the newest comment's
                    // body, author and date; the last entry of Comments is taken as the newest.
                    if (foundClash.Comments.Count > 0)
                    {
                        sTagString = sTagString + foundClash.Name + System.Environment.NewLine +
                                "Status:" + foundClash.ResultStatus.ToString() + System.Environment.NewLine +
                                "Last Update >> " + System.Environment.NewLine + foundClash.Comments[foundClash.Comments.Count - 1].Body + System.Environment.NewLine +
                                    foundClash.Comments[foundClash.Comments.Count - 1].User + System.Environment.NewLine +
                                    foundClash.Comments[foundClash.Comments.Count - 1].CreatedDate;
                    }
                    else
                    {
                        // Without comments, the tooltip has two lines; for example, a Hard clash
                        // named C-12 gives "C-12", a new line, then "Status:Hard".
                        sTagString = foundClash.Name + System.Environment.NewLine +
                            "Status:" + foundClash.ResultStatus.ToString();
                    }
                    if (sTagString != "")
                    {
                        // Adds the text to this pointer event's tooltip.
                        dHapi.AppendToolTipText(sTagString);
                    }
                }
                catch
                {
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes the highlight from both members of the current clash.
        /// </summary>
        /// <param name="cClashResult"></param>
        internal void UnhighlightClash(ClashResult cClashResult = null)
        {
            try
            {
                // Overruling is turned off before unhighlighting whenever a shared highlighter
                // exists; HighlightClash turns it back on.
                if (SharedHighlighter != null)
                {
                    Overrule.Overruling = false;
                }
                Document cDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database cDb = cDoc.Database;

                // Handle.ToString gives hex, so parsing it as base 16 rebuilds the same handle
                // values.
                long Handle01 = Convert.ToInt64(StartHandle.ToString(), 16);
                Handle hHandle01 = new Handle(Handle01);
                long Handle02 = Convert.ToInt64(EndHandle.ToString(), 16);
                Handle hHandle02 = new Handle(Handle02);

                using (DocumentLock cDocLock = cDoc.LockDocument())
                {
                    using (Transaction acTrans = cDb.TransactionManager.StartTransaction())
                    {
                        ObjectId Eid01;
                        ObjectId Eid02;
                        // A Member01 found in the host database is unhighlighted directly;
                        // otherwise the xref block is searched.
                        if (cDb.TryGetObjectId(hHandle01, out Eid01))
                        {
                            try
                            {
                                Entity cEntity = (Entity)acTrans.GetObject(Eid01, OpenMode.ForRead);
                                SubentityId cSubentId = new SubentityId(SubentityType.Null, IntPtr.Zero);
                                FullSubentityPath path = new FullSubentityPath(new ObjectId[] { cEntity.ObjectId }, cSubentId);
                                try
                                {
                                    // With SharedHighlighter null, this throws
                                    // NullReferenceException, and the catch falls back to the
                                    // entity's own Unhighlight.
                                    SharedHighlighter.Unhighlight(cEntity, path, true);
                                }
                                catch
                                {
                                    cEntity.Unhighlight();
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            bool bXref1Exists = false;
                            bool bXref2Exists = false;
                            ObjectId xrefObjId01;
                            // Finds the xref block record from ClashName and LastFullPath; both
                            // xref branches use the same pair, so they reach the same block.
                            Xrefs.CheckXrefExists(ClashName, LastFullPath, out xrefObjId01, out bXref1Exists, out bXref2Exists);
                            try
                            {
                                BlockTableRecord blkTableRec = (BlockTableRecord)acTrans.GetObject(xrefObjId01, OpenMode.ForRead);
                                // Sets the handle that the nested walk works with before walking
                                // the block.
                                EntityHandle = StartHandle.ToString();
                                if (blkTableRec != null)
                                {
                                    bool bResult1 = UnhighlightNestedEntity(acTrans, blkTableRec, new Matrix3d());
                                }
                            }
                            catch
                            {
                            }
                        }

                        // Member02 is looked up in the host only when it was not resolved as an
                        // xref member, matching HighlightClash.
                        if (EndXrefPath == null && cDb.TryGetObjectId(hHandle02, out Eid02))
                        {
                            try
                            {
                                Entity cEntity = (Entity)acTrans.GetObject(Eid02, OpenMode.ForRead);
                                SubentityId cSubentId = new SubentityId(SubentityType.Null, IntPtr.Zero);
                                FullSubentityPath path = new FullSubentityPath(new ObjectId[] { cEntity.ObjectId }, cSubentId);
                                try
                                {
                                    SharedHighlighter.Unhighlight(cEntity, path, true);
                                }
                                catch
                                {
                                    cEntity.Unhighlight();
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            bool bXref1Exists = false;
                            bool bXref2Exists = false;
                            ObjectId xrefObjId02;
                            // Same block lookup as for Member01.
                            bool bHasXrefs = Xrefs.CheckXrefExists(ClashName, LastFullPath, out xrefObjId02, out bXref1Exists, out bXref2Exists);
                            try
                            {
                                BlockTableRecord blkTableRec = (BlockTableRecord)acTrans.GetObject(xrefObjId02, OpenMode.ForRead);
                                EntityHandle = EndHandle.ToString();
                                if (blkTableRec != null)
                                {
                                    bool bResult2 = UnhighlightNestedEntity(acTrans, blkTableRec, new Matrix3d());
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                // Reached only when nothing escaped above; an exception leaves IsHighlighted as it
                // was.
                IsHighlighted = false;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Zooms to the clash point, south-east isometric, as the palette's zoom-to-clash does.
        /// </summary>
        internal void ZoomToClashResult(ClashResult cClashResult)
        {
            // The clash point is copied into an AutoCAD Point3d, and Member01's handle goes with
            // it to the zoom.
            var p = cClashResult.Location.ClashPointLocation;
            View.ZoomToLocation(cClashResult.Member01.EntityHandle, new Point3d(p.X, p.Y, p.Z), ViewDirection.SeIso);
        }

        /// <summary>
        /// Highlights both members of the current clash.
        /// </summary>
        /// <param name="cClashResult"></param>
        internal void HighlightClash(ClashResult cClashResult = null)
        {
            try
            {
                // Overruling follows whether a shared highlighter exists; UnhighlightClash
                // switches it off again.
                if (SharedHighlighter != null)
                {
                    Overrule.Overruling = true;
                }
                else
                {
                    Overrule.Overruling = false;
                }
                // Null reuses the members resolved last, as OnPointMonitor does right after
                // ResolveClashEntities; a clash passed in is resolved first.
                if (cClashResult != null)
                {
                    ResolveClashEntities(cClashResult);
                }

                // Same hex round trip as in UnhighlightClash.
                long Handle01 = Convert.ToInt64(StartHandle.ToString(), 16);
                Handle hHandle01 = new Handle(Handle01);
                long Handle02 = Convert.ToInt64(EndHandle.ToString(), 16);
                Handle hHandle02 = new Handle(Handle02);

                using (DocumentLock cDocLock = ActiveDocument.LockDocument())
                {
                    using (Transaction acTrans = ActiveDocument.Database.TransactionManager.StartTransaction())
                    {
                        ObjectId Eid01;
                        ObjectId Eid02;
                        // A host member is opened outside any try block, so a failure to open it
                        // goes to the caller; OnPointMonitor catches it.
                        if (ActiveDocument.Database.TryGetObjectId(hHandle01, out Eid01))
                        {
                            Entity cEntity = (Entity)acTrans.GetObject(Eid01, OpenMode.ForRead);
                            try
                            {
                                cEntity.Highlight();
                            }
                            catch
                            {
                                // Retries with overruling off, then switches it on; after this
                                // fallback, overruling is on even if it had been off.
                                Overrule.Overruling = false;
                                cEntity.Highlight();
                                Overrule.Overruling = true;
                            }
                        }
                        else
                        {
                            bool bXref1Exists = false;
                            bool bXref2Exists = false;
                            ObjectId xrefObjId01;
                            // A handle that is not found in the host is looked for inside the xref
                            // block named by ClashName and LastFullPath.
                            bool bHasXrefs = Xrefs.CheckXrefExists(ClashName, LastFullPath, out xrefObjId01, out bXref1Exists, out bXref2Exists);
                            try
                            {
                                BlockTableRecord blkTableRec = (BlockTableRecord)acTrans.GetObject(xrefObjId01, OpenMode.ForRead);
                                // HighlightNestedEntity highlights only the entity whose handle
                                // matches this value.
                                EntityHandle = StartHandle.ToString();
                                if (blkTableRec != null)
                                {
                                    bool bResult1 = HighlightNestedEntity(acTrans, blkTableRec, new Matrix3d());
                                }
                            }
                            catch
                            {
                            }
                        }

                        // A null EndXrefPath means Member02 was resolved in the host; otherwise
                        // the xref block is searched.
                        if (EndXrefPath == null && ActiveDocument.Database.TryGetObjectId(hHandle02, out Eid02))
                        {
                            Entity cEntity = (Entity)acTrans.GetObject(Eid02, OpenMode.ForRead);
                            try
                            {
                                cEntity.Highlight();
                            }
                            catch
                            {
                                Overrule.Overruling = false;
                                cEntity.Highlight();
                                Overrule.Overruling = true;
                            }
                        }
                        else
                        {
                            bool bXref1Exists = false;
                            bool bXref2Exists = false;
                            ObjectId xrefObjId02;
                            Xrefs.CheckXrefExists(ClashName, LastFullPath, out xrefObjId02, out bXref1Exists, out bXref2Exists);
                            try
                            {
                                BlockTableRecord blkTableRec = (BlockTableRecord)acTrans.GetObject(xrefObjId02, OpenMode.ForRead);
                                EntityHandle = EndHandle.ToString();
                                if (blkTableRec != null)
                                {
                                    bool bResult2 = HighlightNestedEntity(acTrans, blkTableRec, new Matrix3d());
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                // Set only when nothing escaped, which OnPointMonitor uses to clear the highlight
                // on the next cursor move.
                IsHighlighted = true;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Walks a block reference and places a transformed clone of each nested entity, recursing into nested blocks.
        /// </summary>
        /// <param name="ent"></param>
        public bool NestedMemberExists(Entity ent, Matrix3d transform, ObjectId _selectedId)
        {
            try
            {
                Boolean bReturnVal = false;

                // A non-block entity gives null here, and the next line then throws
                // NullReferenceException, which is rethrown.
                BlockReference blkRef = ent as BlockReference;

                // Appends this block's transform to the one passed in. For an entity two blocks
                // deep, the inner transform is applied first and then the outer.
                transform = transform.PostMultiplyBy(blkRef.BlockTransform);
                // A reference that is not in a database returns false (new bool() is false).
                if (blkRef.Database == null)
                    return new bool();

                // The open/close transaction runs on the block's own database, so this works
                // whether or not the caller has a transaction.
                using (Transaction rtrans = blkRef.Database.TransactionManager.StartOpenCloseTransaction())
                {
                    BlockTableRecord btr = rtrans.GetObject(blkRef.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId id in btr)
                    {
                        Entity tmpEnt;
                        tmpEnt = rtrans.GetObject(id, OpenMode.ForRead) as Entity;

                        // Nested references recurse with the transform built so far; the return
                        // value becomes the result of the last nested reference visited.
                        if (tmpEnt is BlockReference)
                        {
                            bReturnVal = NestedMemberExists(tmpEnt, transform, _selectedId);
                        }
                        else
                        {
                            ObjectId entityId = tmpEnt.ObjectId;
                            // Every entity except _selectedId is cloned and moved by the combined
                            // transform.
                            if (!entityId.Equals(_selectedId))
                            {
                                // The clone is disposed when the using block ends and is never
                                // added to a database.
                                using (Entity clone = tmpEnt.Clone() as Entity)
                                {
                                    clone.TransformBy(transform);
                                }
                            }
                        }
                    }

                    // Commit the changes and dispose of the transaction
                    rtrans.Commit();

                    // Dispose of the unmanaged/managed object
                    rtrans.Dispose();
                }
                return bReturnVal;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Highlights the entity with the current entity handle inside the given block table record.
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="blkTableRec"></param>
        /// <param name="transform"></param>
        /// <returns></returns>
        private bool HighlightNestedEntity(Transaction acTrans, BlockTableRecord blkTableRec, Matrix3d transform)
        {
            try
            {
                Boolean bReturnVal = false;
                // Null EntityHandle is parsed as "0", handle 0.
                long Handle01 = Convert.ToInt64((EntityHandle ?? "0"), 16);
                Handle hClashHandle = new Handle(Handle01);
                foreach (ObjectId tmpObjId in blkTableRec)
                {
                    // Every entry is opened for write, so the caller must hold the document lock
                    // and an open transaction, as HighlightClash does.
                    Entity cTempEntity = (Entity)acTrans.GetObject(tmpObjId, OpenMode.ForWrite);

                    // Only the entity whose handle matches EntityHandle is highlighted.
                    if (cTempEntity.Handle == hClashHandle)
                    {
                        SubentityId cSubentId = new SubentityId();
                        // The path holds only the block record's id and a default subentity id.
                        FullSubentityPath path = new FullSubentityPath(new ObjectId[] { blkTableRec.ObjectId }, cSubentId);

                        // The shared highlighter is used only while overruling is on; if it
                        // throws, the entity's own Highlight is used instead.
                        if (SharedHighlighter != null && Overrule.Overruling)
                        {
                            try
                            {
                                SharedHighlighter.Highlight(cTempEntity, path, true);
                            }
                            catch
                            {
                                cTempEntity.Highlight(path, true);
                            }
                        }
                        else
                        {
                            cTempEntity.Highlight(path, true);
                        }

                        // If the entity still reports no highlight, Highlight is called again.
                        HighlightStyle hst = cTempEntity.HighlightState(path);
                        if (hst == HighlightStyle.None) cTempEntity.Highlight(path, true);

                        if (hst == HighlightStyle.None) cTempEntity.Highlight(path, true);
                        // Regenerates after each match so the highlight appears on screen.
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Regen();
                    }
                }
                // Returns false.
                return bReturnVal;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes the highlight from the entities in the given block table record.
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="blkTableRec"></param>
        /// <param name="transform"></param>
        private bool UnhighlightNestedEntity(Transaction acTrans, BlockTableRecord blkTableRec, Matrix3d transform)
        {
            try
            {
                Boolean bReturnVal = false;
                long Handle01 = Convert.ToInt64((EntityHandle ?? "0"), 16);
                Handle hClashHandle = new Handle(Handle01);
                // Handles are not compared here: every entity in the block record is
                // unhighlighted, not only the clash member.
                foreach (ObjectId tmpObjId in blkTableRec)
                {
                    Entity cTempEntity = (Entity)acTrans.GetObject(tmpObjId, OpenMode.ForWrite);

                    SubentityId cSubentId = new SubentityId();
                    // Same block-record path as HighlightNestedEntity, so the highlight it set is
                    // the one removed.
                    FullSubentityPath path = new FullSubentityPath(new ObjectId[] { blkTableRec.ObjectId }, cSubentId);
                    // Three cases: shared highlighter with overruling on (falling back to
                    // Unhighlight if it throws), shared highlighter with overruling off, and no
                    // shared highlighter; the last two use the entity's own Unhighlight.
                    if (SharedHighlighter != null)
                        if (Overrule.Overruling)
                        {
                            try
                            {
                                SharedHighlighter.Unhighlight(cTempEntity, path, true);
                            }
                            catch
                            {
                                cTempEntity.Unhighlight(path, true);
                            }
                        }
                        else
                        {
                            cTempEntity.Unhighlight(path, true);
                        }
                    else
                    {
                        cTempEntity.Unhighlight(path, true);
                    }

                    // A state of None triggers two further Unhighlight calls, with and without a
                    // path.
                    HighlightStyle hst = cTempEntity.HighlightState(path);
                    if (hst == HighlightStyle.None) cTempEntity.Unhighlight(path, false);
                    if (hst == HighlightStyle.None) cTempEntity.Unhighlight();
                }
                return bReturnVal;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Checks whether the block table record holds an entity with the given handle.
        /// </summary>
        /// <param name="btr"></param>
        /// <param name="_EntityHandle01"></param>
        /// <param name="_acTrans"></param>
        public bool NestedMemberExists(BlockTableRecord btr, Handle _EntityHandle01, Transaction _acTrans)
        {
            try
            {
                Boolean bReturnVal = false;

                // Scans in record order and stops at the first entity whose handle matches; an
                // empty record returns false.
                using (BlockTableRecordEnumerator btrEnum = btr.GetEnumerator())
                {
                    while (btrEnum.MoveNext())
                    {
                        ObjectId dbObjId = btrEnum.Current;
                        // Entries are opened for write, so the transaction and document lock must
                        // allow writing.
                        Entity ent = (Entity)_acTrans.GetObject(dbObjId, OpenMode.ForWrite);
                        if (ent.Handle == _EntityHandle01)
                        {
                            bReturnVal = true;
                            break;
                        }
                    }
                }
                return bReturnVal;
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        #region cleanup
        /// <summary>
        /// Builds the full sub-entity path of a nested selection, from the outermost container down to the entity.
        /// </summary>
        /// <param name="nestPrompt"></param>
        /// <returns></returns>
        private static FullSubentityPath GetFullSubentityPath(PromptNestedEntityResult nestPrompt)
        {
            try
            {
                ObjectId entityId = nestPrompt.ObjectId;
                // GetContainers lists the innermost container first; reversing puts the outermost
                // first.
                List<ObjectId> objIdPath = new List<ObjectId>(nestPrompt.GetContainers());
                objIdPath.Reverse();
                // The picked entity goes last. For example, containers [inner, outer] give [outer,
                // inner, entity].
                objIdPath.Add(entityId);
                SubentityId subEntId = new SubentityId();
                FullSubentityPath path = new FullSubentityPath(objIdPath.ToArray(), subEntId);
                ObjectId topBlkId = objIdPath[0];
                // GetObject needs an open transaction. If the top id does not open as an Entity,
                // FullSubentityPath.Null is returned. With no containers, the top id is the entity
                // itself.
                if ((topBlkId.GetObject(OpenMode.ForRead) as Entity) == null) return FullSubentityPath.Null;
                return path;
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Cleanup the resources (ok memory!)
        /// </summary>
        public void Dispose()
        {
            // Clean up our resources
            try
            {
                // Get rid of the event register...
                try
                {
                    // The overrule is switched off and then removed from the Entity class before
                    // it is disposed, so that no entity is drawn through a disposed overrule.
                    if (DimmingOverrule != null)
                    {
                        DimmingOverrule.EnableOverrule(false, true);
                        try
                        {
                            // Any failure to remove it is ignored, and disposal goes on.
                            Overrule.RemoveOverrule(RXObject.GetClass(typeof(Entity)), DimmingOverrule);
                        }
                        catch
                        {
                            // if this fails - doubt it does but we don't want to crash - who cares...
                        }
                        // Dispose of the unmanaged/managed object
                        DimmingOverrule.Dispose();
                        // Set to null so that HighlightClashOverruleEnable builds a new overrule
                        // if it is called after disposal.
                        DimmingOverrule = null;
                        // Regenerates so that entities are drawn without the overrule.
                        View.Regen();
                    }
                }
                catch
                {
                }

                // Remove any left over graphics output...
                try
                {
                    try
                    {
                        // Detaches the pointer handler; PointMonitorEnabled = false below detaches
                        // it again, which does nothing the second time.
                        ActiveDocument.Editor.PointMonitor -= new Autodesk.AutoCAD.EditorInput.PointMonitorEventHandler(OnPointMonitor);
                    }
                    catch
                    {
                    }

                    PointMonitorEnabled = false;
                    // Setting the viewer flag to false calls ClearMarkers, which erases and
                    // disposes the labels.
                    ClashViewerEnabled = false;

                    // The highlighter is static, so this disposes the one shared by every
                    // instance; a null highlighter throws here and the catch ignores it.
                    SharedHighlighter.Dispose();
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    System.GC.WaitForFullGCComplete();
                }
            }
            catch
            {
            }
        }
        #endregion
    }
}
