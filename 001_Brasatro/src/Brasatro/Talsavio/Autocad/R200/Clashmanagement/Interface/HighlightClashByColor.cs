/*
 * Marks a clash by recoloring up to two drawing entities and keeps them and their earlier colors
 * in static fields so that a later call can put those colors back. The four-argument
 * HighlightClash first restores the stored pair, skipping any entity whose owning block comes from
 * an external reference (checked by EntityIsInXref). It then parses two hexadecimal handle
 * strings, finds them in the active document's database and either paints them with the configured
 * RGB colors, saving their old colors, or, when bReset is set, writes the saved colors back. The
 * parameterless overload only restores, the two-argument overload paints a single entity with a
 * WPF color, and Clear forgets the stored entities without touching the drawing. Each color write
 * runs under a lock on the active document and inside a transaction.
 */
using System;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System.Runtime.ExceptionServices;

using System.Windows;

using Brasatro.Talsavio.CMSGlobal.Configuration;
using ClashEditor;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface
{
    public static partial class HighlightClashByColor
    {
        /// <summary>
        /// Set by the four-argument HighlightClash to the entity found for its first handle. Later
        /// calls use only its ObjectId, and reopen the object in their own transaction before
        /// restoring its color.
        /// </summary>
        public static Entity enPrevEntityID01 = null;
        public static Entity enPrevEntityID02 = null;

        /// <summary>
        /// Holds the color the first entity had before it was painted. It is written only when
        /// bReset is false, so a reset call writes back whatever the last non-reset call saved.
        /// </summary>
        public static Color _colPrevEntityID01;
        public static Color _colPrevEntityID02;

        /// <summary>
        /// Looks up MyCommands.ActiveDocument again on every access, so each call works on
        /// whichever document is active at that moment. Errors are logged and then rethrown.
        /// </summary>
        public static Document Document
        {
            get
            {
                try
                {
                    return MyCommands.ActiveDocument;
                }
                catch (System.Exception e)
                {
                    ExceptionLogger.Log(e);
                    throw;
                }
            }
        }

        public static String DrawingName
        {
            get
            {
                try
                {
                    return _DrawingName;
                }
                catch (System.Exception e)
                {
                    ExceptionLogger.Log(e);
                    throw;
                }
            }

            set
            {
                try
                {
                    _DrawingName = value;
                }
                catch (System.Exception e)
                {
                    ExceptionLogger.Log(e, value);
                    throw;
                }
            }
        }

        private static String _DrawingName;

        /// <summary>
        /// Drops only the references. Entities that are painted at the moment keep the highlight
        /// color, and the saved color fields stay as they are, so a later restore finds no stored
        /// entity to act on.
        /// </summary>
        public static void Clear()
        {
            try
            {
                enPrevEntityID01 = null;
                enPrevEntityID02 = null;

            }
            catch (System.Exception e)
            {
                ExceptionLogger.Log(e);
                throw;
            }
        }


        /// <summary>
        /// The handle string is read as hexadecimal, so "2A3" gives 2*256 + 10*16 + 3 = 675. A
        /// string that is not valid hex makes Convert throw a FormatException, which is logged and
        /// rethrown. An AutoCAD runtime exception instead produces ObjectId.Null with bExists
        /// false.
        /// </summary>
        public static ObjectId EntityExists(String sEntityHandle, Point3d _Point, out bool bExists)
        {
            Database acCurDb = null;
            long handleValue = 0;
            Autodesk.AutoCAD.DatabaseServices.Handle _Handle = default;
            ObjectId objectId = default;

            bExists = false;

            try
            {
                acCurDb = Document.Database;

                var acEditor = Document.Editor;

                handleValue = Convert.ToInt64(sEntityHandle, 16);
                _Handle = new Autodesk.AutoCAD.DatabaseServices.Handle(handleValue);
                // This only tells whether the handle maps to an id in this database. If it does
                // not, objectId stays at its default value and is returned with bExists false.
                bExists = acCurDb.TryGetObjectId(_Handle, out objectId);
                if (bExists)
                {

                    // The final answer comes from Entities.EntExists, which is given the point and
                    // the id. As a result, bExists can be false even though a non-null id is
                    // returned.
                    bExists = Entities.EntExists(_Point, objectId);
                }

                // Return the value of the function
                return objectId;
            }
            catch (Autodesk.AutoCAD.Runtime.Exception exc)
            {
                System.Console.WriteLine(exc.Message);
                bExists = false;
                return ObjectId.Null;
            }
            catch (System.Exception e)
            {
                ExceptionLogger.Log(e, sEntityHandle, _Point, bExists, acCurDb, handleValue, _Handle, objectId, objectId);
                throw;
            }
        }

        /// <summary>
        /// Returns true when the entity's owning block table record is from an external reference.
        /// Any failure in the inner block (bad hex, an unknown handle, or an owner that is not a
        /// BlockTableRecord) is swallowed, and the result is then false. The transaction only
        /// reads, but it is still committed.
        /// </summary>
        public static bool EntityIsInXref(String EntityID)
        {
            bool ret = default;
            Database acCurDb = null;
            DocumentLock acLckDoc = null;
            Transaction tr = null;
            long elementID = 0;
            Handle handle = default;
            ObjectId eId = default;
            Entity en = null;

            try
            {

                ret = false;
                acCurDb = Document.Database;

                var acEditor = Document.Editor;

                acLckDoc = Document.LockDocument();

                using (DocumentLock _locDoc = acLckDoc)
                {
                    using (tr = Document.TransactionManager.StartTransaction())
                    {
                        using (tr)
                        {
                            try
                            {
                                elementID = Convert.ToInt64(EntityID, 16);
                                handle = new Handle(elementID);
                                if (acCurDb.TryGetObjectId(handle, out eId))
                                {                                    
                                    en = (Entity)tr.GetObject(eId, OpenMode.ForRead);
                                    // The cast throws if the owner is not a BlockTableRecord. The
                                    // empty catch below turns that case into a false result.
                                    ret = ((BlockTableRecord)tr.GetObject(en.OwnerId, OpenMode.ForRead)).IsFromExternalReference;
                                }
                            }
                            catch
                            {
                            }

                            tr.Commit();

                        }

                    }

                }

            }

            catch (System.Exception e)
            {
                ExceptionLogger.Log(e, EntityID, ret, acCurDb, acLckDoc, tr, elementID, handle, eId, en);
                throw;
            }
            return ret;
        }

        /// <summary>
        /// The attribute lets this method's catch blocks also receive corrupted-state exceptions.
        /// Every failure is replaced by a plain SystemException, which is then logged and rethrown,
        /// so the original type and message are not passed on.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        public static void HighlightClash()
        {
            DocumentLock acLckDoc = null;
            Transaction tr = null;
            Transaction tr1 = null;

            try
            {
                try
                {
                    Database acCurDb;
                    acCurDb = Document.Database;


                    var acEditor = Document.Editor;

                    acLckDoc = Document.LockDocument();
                    using (DocumentLock _locDoc = acLckDoc)
                    {

                        // The second entity is restored only inside this check, so it is restored
                        // only when a first entity is also stored. The stored references are not
                        // cleared afterwards, so calling the method again writes the same colors
                        // again.
                        if (enPrevEntityID01 != null)
                        {
                            // Each entity is restored in its own transaction. The first color
                            // therefore stays committed even if restoring the second one fails.
                            using (tr = Document.TransactionManager.StartTransaction())
                            {
                                ((Entity)tr.GetObject(enPrevEntityID01.ObjectId, OpenMode.ForWrite)).Color = _colPrevEntityID01;
                                try
                                {
                                    tr.Commit();
                                }
                                catch
                                {
                                    throw new System.SystemException();
                                }

                            }

                            if (enPrevEntityID02 != null)
                            {
                                using (tr1 = Document.TransactionManager.StartTransaction())
                                {
                                    ((Entity)tr1.GetObject(enPrevEntityID02.ObjectId, OpenMode.ForWrite)).Color = _colPrevEntityID02;
                                    try
                                    {
                                        tr1.Commit();
                                    }
                                    catch
                                    {
                                        throw new System.SystemException();
                                    }

                                }

                            }
                        }

                    }

                }

                catch
                {
                    throw new System.SystemException();
                }

            }

            catch (System.Exception e)
            {
                ExceptionLogger.Log(e, acLckDoc, tr, tr1);
                throw;
            }
        }


        /// <summary>
        /// Restoring the old pair comes before painting the new one. If the same entity appears in
        /// both pairs, this order makes the color saved for the new highlight its real color and
        /// not the highlight color from the previous call.
        /// </summary>
        public static void HighlightClash(string EntityID01, string EntityID02, bool bReset, ConfigurationSettings _configSettings)
        {
            Transaction tr = null;
            Database acCurDb = null;
            DocumentLock acLckDoc = null;
            long elementID = 0;
            Handle handle = default;
            ObjectId eId = default;
            long elementID1 = 0;
            Handle handle1 = default;
            ObjectId eId1 = default;
            Entity ent = null;
            Entity en1 = null;

            try
            {
                tr = null;

                // All errors from here on are ignored by an empty catch, including failures to get
                // the document, the lock or the transaction. The outer log-and-rethrow only sees
                // exceptions raised outside this block.
                try
                {
                    acCurDb = Document.Database;

                    var acEditor = Document.Editor;

                    acLckDoc = Document.LockDocument();
                    using (DocumentLock _locDoc = acLckDoc)
                    {
                        using (tr = Document.TransactionManager.StartTransaction())
                        {
                            try
                            {
                                if (enPrevEntityID01 != null)
                                {
                                    try
                                    {
                                        // The xref test uses the handle of the stored object.
                                        // EntityIsInXref takes its own document lock and
                                        // transaction for it.
                                        if (!EntityIsInXref(enPrevEntityID01.ObjectId.Handle.ToString()))
                                            ((Entity)tr.GetObject(enPrevEntityID01.ObjectId, OpenMode.ForWrite)).Color = _colPrevEntityID01;
                                    }
                                    catch (Autodesk.AutoCAD.Runtime.Exception exc)
                                    {
                                        System.Console.WriteLine(exc.Message);
                                    }
                                    catch (System.Exception e1)
                                    {
                                        System.Console.WriteLine(e1.Message);
                                    }
                                    catch
                                    {
                                    }

                                }

                                if (enPrevEntityID02 != null)
                                {
                                    try
                                    {
                                        if (!EntityIsInXref(enPrevEntityID02.ObjectId.Handle.ToString()))
                                            ((Entity)tr.GetObject(enPrevEntityID02.ObjectId, OpenMode.ForWrite)).Color = _colPrevEntityID02;
                                    }
                                    catch (Autodesk.AutoCAD.Runtime.Exception exc)
                                    {
                                        System.Console.WriteLine(exc.Message);
                                    }
                                    catch (System.Exception e1)
                                    {
                                        System.Console.WriteLine(e1.Message);
                                    }
                                    catch
                                    {
                                    }

                                }

                                // Both handles are parsed before either entity is changed. If
                                // either string is not valid hex, the throw happens after the old
                                // pair was restored but before any new color is set, and the
                                // commit below still keeps the restored colors.
                                elementID = Convert.ToInt64(EntityID01, 16);
                                handle = new Handle(elementID);
                                elementID1 = Convert.ToInt64(EntityID02, 16);
                                handle1 = new Handle(elementID1);


                                if (acCurDb.TryGetObjectId(handle, out eId))
                                {
                                    ent = (Entity)tr.GetObject(eId, OpenMode.ForWrite);
                                    // The stored entity is replaced whenever the handle resolves,
                                    // even on a reset. A handle that does not resolve leaves the
                                    // previous entity and its saved color in place.
                                    enPrevEntityID01 = ent;
                                    // On a reset the saved color is written back and the current
                                    // color is not saved. The entity stays stored, so a further
                                    // reset writes the same color again.
                                    if (bReset)
                                    {
                                        ent.Color = _colPrevEntityID01;
                                    }
                                    else
                                    {
                                        _colPrevEntityID01 = ent.Color;
                                        // Builds a true (RGB) color from the configured values, so
                                        // for example (255, 0, 0) gives red as RGB and not as a
                                        // color index.
                                        ent.Color = Color.FromRgb(_configSettings.ColorObject01.R, _configSettings.ColorObject01.G, _configSettings.ColorObject01.B);
                                    }
                                }
                                if (acCurDb.TryGetObjectId(handle1, out eId1))
                                {
                                    en1 = (Entity)tr.GetObject(eId1, OpenMode.ForWrite);
                                    enPrevEntityID02 = en1;
                                    if (bReset)
                                    {
                                        en1.Color = _colPrevEntityID02;
                                    }
                                    else
                                    {
                                        _colPrevEntityID02 = en1.Color;
                                        en1.Color = Color.FromRgb(_configSettings.ColorObject02.R, _configSettings.ColorObject02.G, _configSettings.ColorObject02.B);
                                    }
                                }

                            }
                            catch
                            {
                            }

                            // The commit runs even after the empty catch above has swallowed an
                            // error, so any changes made before the failure are kept.
                            tr.Commit();

                        }

                    }

                }

                catch
                {
                }

                if (tr != null)
                    tr.Dispose();
            }

            catch (System.Exception e)
            {
                ExceptionLogger.Log(e, EntityID01, EntityID02, bReset, _configSettings, tr, acCurDb, acLckDoc, tr, elementID, handle, eId, elementID1, handle1, eId1, ent, null, en1);
                throw;
            }
        }


        /// <summary>
        /// Paints one entity and stores nothing, so none of the other methods can restore its
        /// earlier color. Errors are shown in message boxes and not thrown, which means only
        /// failures outside the inner try blocks reach the log.
        /// </summary>
        public static void HighlightClash(string EntityID, System.Windows.Media.Color _wmcEntity01)
        {
            Transaction tr = null;
            Database acCurDb = null;
            DocumentLock acLckDoc = null;
            long elementID = 0;
            Handle handle = default;
            ObjectId eId = default;
            Color col = null;

            try
            {
                tr = null;

                try
                {
                    acCurDb = Document.Database;


                    var acEditor = Document.Editor;

                    acLckDoc = Document.LockDocument();

                    using (DocumentLock _locDoc = acLckDoc)
                    {
                        using (tr = Document.TransactionManager.StartTransaction())
                        {
                            try
                            {
                                elementID = Convert.ToInt64(EntityID, 16);
                                handle = new Handle(elementID);
                                if (acCurDb.TryGetObjectId(handle, out eId))
                                {
                                    var ent = (Entity)tr.GetObject(eId, OpenMode.ForWrite);
                                    // Only R, G and B are copied. The alpha of the WPF color is
                                    // not used.
                                    col = Color.FromRgb(_wmcEntity01.R, _wmcEntity01.G, _wmcEntity01.B);
                                    ent.Color = col;
                                }
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception exc)
                            {
                                System.Windows.Forms.MessageBox.Show(exc.Message);
                            }
                            catch (System.Exception e1)
                            {
                                System.Windows.Forms.MessageBox.Show(e1.Message);
                            }

                            // The commit is attempted even after an error has been shown above, so
                            // a partial change can still be saved.
                            try
                            {
                                tr.Commit();
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception exc)
                            {
                                System.Windows.Forms.MessageBox.Show(exc.Message);
                            }
                            catch (System.Exception e1)
                            {
                                System.Windows.Forms.DialogResult z = System.Windows.Forms.MessageBox.Show(e1.Message);
                            }

                        }

                    }

                }

                catch (Autodesk.AutoCAD.Runtime.Exception exc)
                {
                    System.Windows.Forms.DialogResult res = System.Windows.Forms.MessageBox.Show(exc.Message);

                }
                catch (System.Exception e1)
                {
                    System.Windows.Forms.DialogResult res = System.Windows.Forms.MessageBox.Show(e1.Message);
                }

                if (tr != null)
                    tr.Dispose();
            }

            catch (System.Exception e)
            {
                ExceptionLogger.Log(e, EntityID, _wmcEntity01, tr, acCurDb, acLckDoc, tr, elementID, handle, eId, col);
                throw;
            }
        }
    }


}
