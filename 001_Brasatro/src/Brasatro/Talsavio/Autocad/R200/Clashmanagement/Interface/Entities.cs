/*
 * Dims the two entities of a clash in the active drawing by changing their transparency, recolors
 * a single entity, and later resets transparency to ByLayer. Entities are found from hexadecimal
 * handle strings, which are parsed to a Handle and resolved to an ObjectId in the document
 * database. The clash overload of HighlightClash dims the members and stores the ones it opens
 * directly in the static enPrevEntityID fields. The parameterless HighlightClash reads those
 * fields to reset the entities and then nulls them, so it must follow a highlight to undo it.
 * Members flagged as Xref are handled by walking the Xref block with ColorizeNested, and these are
 * not stored.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Forms;
using System.Windows.Media;
using Autodesk.AutoCAD.Runtime;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Color = Autodesk.AutoCAD.Colors.Color;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

using Brasatro.Talsavio.CMSGlobal.ClashReports;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface
{
    public static partial class Entities
    {
        /// <summary>
        /// Entities last made transparent by the clash overload of HighlightClash. Only their
        /// ObjectId is read back, by the next highlight or by the parameterless HighlightClash, to
        /// reset transparency to ByLayer.
        /// </summary>
        public static Entity enPrevEntityID01;
        public static Entity enPrevEntityID02;

        public static Color _colPrevEntityID01;
        public static Color _colPrevEntityID02;

        static string _sDrawingName;
        
        /// <summary>
        /// Delegates to MyCommands.ActiveDocument. Every method here that locks the document or
        /// starts a transaction goes through this property, so all work targets the document it
        /// returns.
        /// </summary>
        public static Document Document
            {
                get
                {
                    return MyCommands.ActiveDocument;
                }
            }

        public static string DrawingName
        {
            get
            {
                return _sDrawingName;
            }

            set
            {
                _sDrawingName = value;
            }
        }

        /// <summary>
        /// Drops the stored entities without resetting their transparency. Anything still dimmed
        /// stays dimmed, and the parameterless HighlightClash will no longer reach it.
        /// </summary>
        public static void Clear()
        {
            enPrevEntityID01 = null;
            enPrevEntityID02 = null;
        }

        /// <summary>
        /// Resolves the handle in the document database. When it is found, EntExists also checks it
        /// against the given point, and bExists carries the combined answer. The returned id is
        /// whatever TryGetObjectId produced, even when EntExists answers false.
        /// </summary>
        public static  ObjectId EntityExists(string sEntityHandle, Point3d _Point, out bool bExists)
        {
            Database db = null;
            long lEntHandle;
            Handle hEntity;
            ObjectId idEntity = new ObjectId();

            try
            {
                // This procedure Verifies that an Entity Exists based on its Handle

                Document oDoc = Document;
                db = oDoc.Database;
                Editor ed = oDoc.Editor;
                
                // Handles arrive as hexadecimal text. For example "1A3F" parses to 6719 (1*4096 +
                // 10*256 + 3*16 + 15).
                lEntHandle = Convert.ToInt64(sEntityHandle, 16);

                hEntity = new Handle(lEntHandle);
                bExists = db.TryGetObjectId(hEntity, out idEntity);

                if (bExists)
                    bExists = EntExists(_Point, idEntity);
            }
            catch (Exception e)
            {
                // The caught type is the aliased Autodesk.AutoCAD.Runtime.Exception. In that case
                // the caller gets bExists false and ObjectId.Null.
                Console.WriteLine(e.Message);
                bExists = false;
                idEntity = ObjectId.Null;
            }
            return idEntity;
        }

        // Get the Entity Handle from its hexadecimal string
        public static Handle GetObjectHandle(string sEntityHandle)
        {
            // Throws when the text is not hexadecimal or does not fit in a long.
            return new Handle(Convert.ToInt64(sEntityHandle, 16));
        }

        /// <summary>
        /// Unlike the other lookups, this one uses HostApplicationServices.WorkingDatabase instead
        /// of the active document's database. It returns ObjectId.Null when the handle is absent,
        /// while a malformed string still throws out of the rethrowing catch.
        /// </summary>
        public static ObjectId GetObjectID(string sEntityHandle)
        {
            long lEntHandle;
            Handle hEntity;

            ObjectId idEntity = new ObjectId();

            try
            {
                Database db = HostApplicationServices.WorkingDatabase;

                lEntHandle = Convert.ToInt64(sEntityHandle, 16);
                hEntity = new Handle(lEntHandle);

                if (db.TryGetObjectId(hEntity, out idEntity))
                    return idEntity;
                else
                    return ObjectId.Null;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Highlights the individual entities in a Clash
        /// </summary>
        /// <param name="ClashMembers"></param>
        /// <param name="_btAlpha"></param>
        public static void HighlightClash(string sClashName, ClashObjects ClashMembers, byte _btAlpha)
        {
            // All work runs in one transaction under a document lock: the stored entities are
            // reset to ByLayer, each member is dimmed, then a single commit follows. Any exception
            // lands in the empty inner catch before Commit, so the transaction is disposed
            // uncommitted and none of the resets or new transparencies take effect. This includes
            // a member handle that cannot be opened for write.
            Transaction tr = null;
            Database db = default(Database);
            string EntHandle001;
            string EntHandle002;

            try
            {
                Document oDocument = Document;
                db = oDocument.Database;
                Editor ed = oDocument.Editor;
                
                using (DocumentLock l1 = oDocument.LockDocument())
                {
                    using (tr = oDocument.TransactionManager.StartTransaction())
                    {
                        try
                        { 
                            // Try-Catch (Not Ideal), but it avoids any errors comming from deleted items

                            EntHandle001 = ClashMembers[0].EntityHandle;
                            // Only the first two members are read. Any further members are
                            // ignored, and a collection with fewer than two throws here, which
                            // aborts the whole highlight.
                            EntHandle002 = ClashMembers[1].EntityHandle;

                            // Both handles are parsed before anything is written, so a malformed
                            // second handle stops the method before the first member is touched.
                            long lEntHandle001 = Convert.ToInt64(EntHandle001, 16);
                            Handle hEntity001 = new Handle(lEntHandle001);


                            long lEntHandle002 = Convert.ToInt64(EntHandle002, 16);
                            Handle hEntity002 = new Handle(lEntHandle002);

                            ObjectId idEntity;
                            ObjectId idEntity001 = ObjectId.Null, idEntity002 = ObjectId.Null, idXref = ObjectId.Null;

                            List<ObjectId> idParents = new List<ObjectId>();
                            List<ObjectId> idsToBeCompared = new List<ObjectId>();
                            List<ObjectId> XrefsHighlightedByClash = new List<ObjectId>();

                            #region Check if there is an overall Highlight Happening

                            // Restore Entity01
                            if (enPrevEntityID01 != null)
                            {
                                (tr.GetObject(enPrevEntityID01.ObjectId, OpenMode.ForWrite) as Entity).Transparency = new Transparency(TransparencyMethod.ByLayer);
                            }

                            // Restore Entity02
                            if (enPrevEntityID02 != null)
                            {
                                (tr.GetObject(enPrevEntityID02.ObjectId, OpenMode.ForWrite) as Entity).Transparency = new Transparency(TransparencyMethod.ByLayer);
                            }

                            #endregion

                            #region Highlight Entity 001

                            // Xref members are not resolved by handle in this database.
                            // CheckXrefExists supplies idXref, which must open as a BlockReference
                            // because ColorizeNested casts it to one. The identity start transform
                            // means that reference's own BlockTransform becomes the outer
                            // transform.
                            if (ClashMembers[0].IsXref) // This is an Xref object
                            {
                                // Of the out values only idXref is used. The member's handle is
                                // resolved separately through GetObjectID, against the working
                                // database, to tell ColorizeNested which nested entity to skip.
                                bool bExists = Xrefs.CheckXrefExists(sClashName, ClashMembers[0].Name, GetObjectHandle(ClashMembers[0].EntityHandle), out idXref, out idEntity, out bool bEntityIsComplete, out bool bExistsHost);
                                XrefsHighlightedByClash.Add(idXref);

                                // Go through the Xref's entities and see if entity is there
                                ColorizeNested(tr.GetObject(idXref, OpenMode.ForWrite) as Entity, Matrix3d.Identity, _selectedId: GetObjectID(ClashMembers[0].EntityHandle), btAlpha: _btAlpha);
                            }
                            else if (db.TryGetObjectId(hEntity001, out idEntity001)) // Inside Model Space
                            {
                                // The member gets the requested alpha and replaces the stored
                                // reference. The old stored entity was already reset above, so
                                // overwriting it loses nothing.
                                Entity enbtr001 = tr.GetObject(idEntity001, OpenMode.ForWrite) as Entity;
                                enbtr001.Transparency = new Transparency(_btAlpha);
                                enPrevEntityID01 = enbtr001;
                            }

                            #endregion

                            #region Highlight Entity 002

                            // Same handling as the first member, writing to enPrevEntityID02. If
                            // this member is an Xref, enPrevEntityID02 keeps its earlier value.
                            if (ClashMembers[1].IsXref) // This is an Xref object
                            {
                                bool bExists = Xrefs.CheckXrefExists(sClashName, ClashMembers[1].Name, GetObjectHandle(ClashMembers[1].EntityHandle), out idXref, out idEntity, out bool bEntityIsComplete, out bool bExistsHost);
                                XrefsHighlightedByClash.Add(idXref);

                                // Go through the Xref's entities and see if entity is there
                                ColorizeNested(tr.GetObject(idXref, OpenMode.ForWrite) as Entity, Matrix3d.Identity, _selectedId: GetObjectID(ClashMembers[1].EntityHandle), btAlpha: _btAlpha);
                            }
                            else if (db.TryGetObjectId(hEntity002, out idEntity002)) // Inside Model Space
                            {
                                Entity enbtr002 = tr.GetObject(idEntity002, OpenMode.ForWrite) as Entity;
                                enbtr002.Transparency = new Transparency(_btAlpha);
                                enPrevEntityID02 = enbtr002;
                            }

                            #endregion

                            // One commit applies the resets and the new transparencies together.
                            tr.Commit();
                        }
                        catch { }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (tr != null)
                    tr.Dispose();
            }
        }

        /// <summary>
        /// This method highlights nested entities
        /// </summary>
        /// <param name="ent"></param>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static bool ColorizeNested(Entity ent, Matrix3d transform, ObjectId _selectedId, byte btAlpha)
        {
            Transaction trans;
            bool bFound = false;

            // ent must be a BlockReference; any other entity leaves br null and the next line
            // throws.
            BlockReference br = ent as BlockReference;
            // PostMultiplyBy yields transform × BlockTransform, which maps block-definition
            // coordinates to the outer space. For example, an outer reference moved by (10,0,0)
            // holding an inner one moved by (0,5,0) accumulates a transform that shifts nested
            // points by (10,5,0).
            transform = transform.PostMultiplyBy(br.BlockTransform);
            
            // A reference that is not in a database is skipped, and false is returned.
            if (br.Database != null)
            {
                // Starts an open-close transaction on the reference's own database, separate from
                // any transaction the caller holds. Objects are opened only for read.
                using (trans = br.Database.TransactionManager.StartOpenCloseTransaction())     // StartOpenCloseTransaction
                {
                    // Get the entities in the block
                    foreach (ObjectId id in trans.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord)
                    {
                        Entity entity = trans.GetObject(id, OpenMode.ForRead) as Entity;

                        if (entity is BlockReference)
                        {
                            // Nested references recurse with the accumulated transform. bFound
                            // takes the value of the latest recursive call, overwriting earlier
                            // ones.
                            bFound = ColorizeNested(entity, transform, _selectedId, btAlpha);
                        }
                        else
                        {
                            ObjectId _idEntity = entity.ObjectId;

                            // The entity whose id matches _selectedId is passed over; every other
                            // non-block entity is processed.
                            if (!_idEntity.Equals(_selectedId))
                            {
                                // Each clone is moved into the outer space and given the alpha,
                                // then disposed when the using block ends.
                                using (Entity _cloneEnt = (Entity)entity.Clone())
                                {
                                    _cloneEnt.TransformBy(transform);
                                    _cloneEnt.Transparency = new Transparency(btAlpha);
                                }
                            }
                        }
                    }
                    trans.Commit();
                }
            }
            return bFound;
        }

        /// <summary>
        /// This highlights specific members of a clash objects
        /// </summary>
        /// <param name="EntityID"></param>
        /// <param name="_wmcEntity01"></param>
        public static void HighlightClash(string EntityID, System.Windows.Media.Color _wmcEntity01)
        {
            // Sets one entity's colour from the R, G and B of a WPF colour, so its alpha channel
            // plays no part. Failures are shown in a message box rather than thrown.
            Transaction tr = null;

            try
            {
                Document oDoc = Document;
                Database db = oDoc.Database;
                Editor ed = oDoc.Editor;
                using (DocumentLock l1 = oDoc.LockDocument())
                {
                    using (tr = oDoc.TransactionManager.StartTransaction())
                    {
                        try
                        { 
                            // Try-Catch (Not Ideal), but it avoids any errors comming from deleted items
                            long lEntHandle = Convert.ToInt64(EntityID, 16);

                            Handle hEntity = new Handle(lEntHandle);
                            // If the handle resolves to nothing, nothing changes and no message
                            // appears.
                            if (db.TryGetObjectId(hEntity, out ObjectId idEntity))
                            {
                                Entity enbtr = tr.GetObject(idEntity, OpenMode.ForWrite) as Entity;
                                Color cColor = Color.FromRgb(_wmcEntity01.R, _wmcEntity01.G, _wmcEntity01.B);
                                enbtr.Color = cColor;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Autodesk.AutoCAD.Runtime.Exception, aliased here as Exception,
                            // derives from System.Exception, so it has to be caught first. Both
                            // branches only display the message.
                            DialogResult a = MessageBox.Show(ex.Message);
                        }
                        catch (System.Exception ex)
                        {
                            DialogResult a = MessageBox.Show(ex.Message);
                        }
                        // Commit is attempted even after a failed lookup. It has its own try, so a
                        // commit error is also shown instead of thrown.
                        try
                        {
                            tr.Commit();
                        }
                        catch (Exception ex)
                        {
                            DialogResult a = MessageBox.Show(ex.Message);
                        }
                        catch (System.Exception ex)
                        {
                            DialogResult a = MessageBox.Show(ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DialogResult a = System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (tr != null)
                    tr.Dispose();
            }
        }

        /// <summary>
        /// Restores the transparency of the previously highlighted entities
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        public static void HighlightClash()
        {
            // Any failure, including the SystemException raised when a commit fails, ends in the
            // empty outer catch. A failure on the first entity therefore skips the second and
            // leaves both references set. The HandleProcessCorruptedStateExceptions attribute lets
            // this method's catch blocks also receive corrupted-state exceptions on .NET
            // Framework.
            Transaction tr = null, tr2 = null;
            try
            {
                Database db = Document.Database;
                Editor ed = Document.Editor;

                using (DocumentLock l1 = Document.LockDocument())
                {
                    // Each stored entity is reset on its own, and its reference is dropped once
                    // the reset is committed.
                    if (enPrevEntityID01 != null || enPrevEntityID02 != null)
                    {
                        // Opening the entity happens outside the inner try, so an entity that no
                        // longer opens goes straight to the outer catch.
                        if (enPrevEntityID01 != null)
                        using (tr = Document.TransactionManager.StartTransaction())
                        {
                            (tr.GetObject(enPrevEntityID01.ObjectId, OpenMode.ForWrite) as Entity).Transparency = new Transparency(TransparencyMethod.ByLayer);
                            try
                            {
                                tr.Commit();
                                // Nulled only after Commit returns, so a failed reset keeps the
                                // reference for a later attempt.
                                enPrevEntityID01 = null;
                            }
                            catch
                            {
                                throw new SystemException();
                            }
                            finally
                            {
                                tr.Dispose();
                            }
                        }

                        // Reached only if the first reset succeeded or there was nothing stored
                        // for it.
                        if (enPrevEntityID02 != null)
                        {
                            using (tr2 = Document.TransactionManager.StartTransaction())
                            {
                                (tr2.GetObject(enPrevEntityID02.ObjectId, OpenMode.ForWrite) as Entity).Transparency = new Transparency(TransparencyMethod.ByLayer);
                                try
                                {
                                    tr2.Commit();
                                    enPrevEntityID02 = null;
                                }
                                catch
                                {
                                    throw new SystemException();
                                }
                                finally
                                {
                                    tr2.Dispose();
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// This is an expensive way to do this but it works reliably
        /// Checks first if it's an Xref and returns whether the entities are in an Xref or not
        /// </summary>
        /// <param name="EntityID"></param>
        /// <param name="ParentObjectID"></param>
        /// <returns></returns>
        public static bool EntityIsInXref(string EntityID, out ObjectId ParentObjectID)
        {
            Transaction tr = null;
            bool bIsXref = false;

            try
            {
                Database db = Document.Database;
                Editor ed = Document.Editor;

                // Set before any work, so the out value is Null whenever the result is false,
                // including when the handle is not found.
                ParentObjectID = ObjectId.Null;

                using (DocumentLock l1 = Document.LockDocument())
                {
                    using (tr = Document.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            long lEntHandle = Convert.ToInt64(EntityID, 16);

                            Handle hEntity = new Handle(lEntHandle);
                            if (db.TryGetObjectId(hEntity, out ObjectId idEntity))
                            {
                                // Opened for read only; the transaction writes nothing.
                                Entity enbtr = (tr.GetObject(idEntity, OpenMode.ForRead) as Entity);

                                // Check if the entities belong to an XRef
                                BlockTableRecord brt = ((BlockTableRecord)tr.GetObject(enbtr.OwnerId, OpenMode.ForRead));
                                // The owner record decides the answer. ParentObjectID receives
                                // that block table record's id, not the id of a reference that
                                // inserts it. An owner that is not a BlockTableRecord fails the
                                // cast, which the inner catch swallows, so the result stays false.
                                bIsXref = brt.IsFromExternalReference;
                                // If entity is in xRef, add it to a collection
                                if (bIsXref)
                                {
                                    ParentObjectID = brt.ObjectId;
                                }
                            }
                        }
                        catch
                        {

                        }
                        // Commit runs even after a swallowed error, so the method still returns
                        // normally with false.
                        tr.Commit();
                    }
                }
            }
            catch
            {
                // Rethrows failures from outside the inner block, such as reading Document or
                // locking it.
                throw;
            }
            return bIsXref;
        }
    }
}
