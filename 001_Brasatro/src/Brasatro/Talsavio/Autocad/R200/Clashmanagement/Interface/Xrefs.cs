/*
 * Manages the external references (xrefs) of the active AutoCAD drawing for clash review: it
 * overlays drawings at the origin, repoints xref paths, reports whether an xref exists and is
 * loaded, finds an entity's chain of owners, and detaches or unloads xrefs again. Ids of overlays
 * it creates go into the per-document TemporaryXrefCollection of ClashPluginHelper.AttachedXrefs,
 * and ids of unloaded xrefs go into UnloadedXrefCollection, so DetachTemporaryXrefs, UnloadXrefs,
 * ClearXrefs and DetachXref can undo that work later. When the drawing's file name contains
 * "passthru_mycommands", AttachXref first fetches the file on a BackgroundWorker: DoWork calls
 * CopyXrefFromProjectwise, which may start an external launcher process, and the calling thread
 * spins until DoWork publishes a folder in _PWXrefFolder or the worker stops. Most methods lock
 * the active document and work inside their own transaction, and the static CurrentXref and
 * CurrentClash carry the last xref and clash between calls.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices.Core;

using Xrefs = Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface.Xrefs;

using System.ComponentModel;

using Brasatro.Talsavio.Autocad.AutoCAD.Projectwise.Database;
using System.Diagnostics;

using ClashEditor;


namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface
{
    public static class Xrefs
    {
        /// <summary>
        /// Backing value for PWConnectionString; CopyXrefFromProjectwise copies it into the
        /// pwDatabase connection string before each lookup.
        /// </summary>
        static string _PWConnectionString;
        /// <summary>
        /// A new worker is created for each fetch, so this field only refers to the most recent
        /// one; the wait loops in AttachXref poll its IsBusy, and DoWork calls CancelAsync on it.
        /// </summary>
        static System.ComponentModel.BackgroundWorker bwXrefGetter;
        /// <summary>
        /// Set false before each fetch, then set true by the wait loops while they spin and by
        /// DoWork once the file is found.
        /// </summary>
        static bool bXrezfTemp;
        /// <summary>
        /// Launcher process handed back by CopyXrefFromProjectwise through its out parameter; it is
        /// null when no process was started. DoWork waits on it and RunWorkerCompleted kills it.
        /// </summary>
        static Process pProcessXrefGetter;
        /// <summary>
        /// Created on first use by SetXrefPath; holds each distinct PathName an xref had before it
        /// was repointed, and IndexOf keeps duplicates out.
        /// </summary>
        static System.Collections.Specialized.StringCollection alXrefPath;
        /// <summary>
        /// Folder that holds the fetched xref file. It is reset to "" before each fetch and written
        /// only by DoWork after File.Exists succeeds, and the fetch branches of AttachXref build
        /// the overlay path from it.
        /// </summary>
        static string _PWXrefFolder = "";

        /// <summary>
        /// Persisted flag kept in named object storage as an integer (true is written as 1, false
        /// as 0) and converted back with Convert.ToBoolean when read.
        /// </summary>
        public static bool AutoLoadXrefs
        {
            get
            {
                try
                {
                    return System.Convert.ToBoolean(NamedObjectStorage.GetRecord(cms.BNM.CMS._CMS_AutoLoadXrefs));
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
                    // The comparison reads the stored record, so storage and palette are written
                    // only when the value actually changes.
                    if (value != AutoLoadXrefs)
                    {
                        NamedObjectStorage.SetRecord(cms.BNM.CMS._CMS_AutoLoadXrefs, Convert.ToInt32(value), 90);
                        // The palette may not exist yet; when it does, it is kept in step with the
                        // stored value.
                        if (solteFen_plugin.ClashPalette != null)
                        {
                            solteFen_plugin.ClashPalette.AutoLoadXrefs = value;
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
        /// Plain storage, read by CopyXrefFromProjectwise for each lookup.
        /// </summary>
        public static string PWConnectionString
        {
            get
            {
                try
                {
                    return _PWConnectionString;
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
                    _PWConnectionString = value;
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
        }

        static string _CurrentXref;
        /// <summary>
        /// File name of the xref last handled. SetXrefPath and both AttachXref overloads set it;
        /// ClearXrefs and DetachXref reset it to "".
        /// </summary>
        public static string CurrentXref
        {
            get
            {
                try
                {
                    return _CurrentXref;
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
                    _CurrentXref = value;
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
        }

        static string _CurrentClash;
        /// <summary>
        /// Clash id of the last SetXrefPath or AttachXref call; DetachXref passes it on to
        /// CheckXrefExists.
        /// </summary>
        public static string CurrentClash
        {
            get
            {
                try
                {
                    return _CurrentClash;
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
                    _CurrentClash = value;
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
        }

        static string _PWServerName;
        /// <summary>
        /// Formatted together with PWServerRoot into the launcher application arguments in
        /// CopyXrefFromProjectwise.
        /// </summary>
        public static string PWServerName
        {
            get
            {
                try
                {
                    return _PWServerName;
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
                    _PWServerName = value;
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
        }
        static string _PWServerRoot;
        /// <summary>
        /// Second value formatted into the launcher application arguments, after PWServerName.
        /// </summary>
        public static string PWServerRoot
        {
            get
            {
                try
                {
                    return _PWServerRoot;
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
                    _PWServerRoot = value;
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
        }
        static string _PWProject;
        /// <summary>
        /// Plain storage of a project value, with no other logic attached.
        /// </summary>
        public static string PWProject
        {
            get
            {
                try
                {
                    return _PWProject;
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
                    _PWProject = value;
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
        }
        /// <summary>
        /// Read fresh on every access, so each call works on whichever document MyCommands reports
        /// as active at that moment, and AttachedXrefs is keyed by that document's Name.
        /// </summary>
        public static Document Document
        {
            get
            {
                try
                {
                    return MyCommands.ActiveDocument;
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Points the existing xref named sXrefFile at sXrefPath\sXrefFile, for example "C:\A" and
        /// "b.dwg" give "C:\A\b.dwg", after remembering the old path in alXrefPath. The xref is
        /// looked up by name in the host xref graph and its record is opened for write; the new
        /// path is set only when that file exists, and the xref is not reloaded here.
        /// </summary>
        public static void SetXrefPath(string sClashID, string sXrefPath, string sXrefFile, bool bXrefIsLoaded, ObjectId _ObjectID)
        {
            Database db;
            DocumentLock doclock;
            Transaction t;
            XrefGraph xg;
            XrefGraphNode xgn;
            BlockTableRecord xbtr1;

            try
            {
                // Remembered before any database work, so these values change even when the lookup
                // below fails.
                CurrentXref = sXrefFile;
                CurrentClash = sClashID;
                db = Xrefs.Document.Database;

                using (doclock = Xrefs.Document.LockDocument())
                using (t = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        if (alXrefPath == null)
                        {
                            alXrefPath = new System.Collections.Specialized.StringCollection();
                        }

                        xg = db.GetHostDwgXrefGraph(false);
                        xgn = xg.GetXrefNode(sXrefFile);
                        xbtr1 = (BlockTableRecord)t.GetObject(xgn.BlockTableRecordId, OpenMode.ForWrite);

                        // The old path is recorded only once, however often the same xref is
                        // repointed.
                        if (alXrefPath.IndexOf(xbtr1.PathName) == -1)
                        {
                            alXrefPath.Add(xbtr1.PathName);
                        }

                        // Repointing happens only to a file present on disk; otherwise the record
                        // keeps its old path.
                        if (File.Exists(sXrefPath + "\\" + sXrefFile))
                        {
                            xbtr1.PathName = sXrefPath + "\\" + sXrefFile;
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception acEx)
                    {
                        Console.WriteLine(acEx.Message);
                    }
                    finally
                    {
                        // Committing in finally keeps any change made before an AutoCAD exception,
                        // which the catch above only prints.
                        t.Commit();
                        t.Dispose();
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }
        }


        /// <summary>
        /// Takes a full path and shows that drawing in the active document by one of three routes:
        /// reload a known unloaded xref, fetch the file through the background worker, or overlay
        /// it directly from its folder. Overlays are placed at the origin of the current space and
        /// recorded in TemporaryXrefCollection. For example "C:\p\a.dwg" sets CurrentXref to
        /// "a.dwg", _XrefPath to "C:\p", and the overlay block is named "a".
        /// </summary>
        public static void AttachXref(string sXrefFullPath, bool bXrefIsLoaded, ObjectId _ObjectID)
        {
            string _XrefPath, _XrefName;
            Database db;
            DocumentLock doclock;
            Transaction t;
            FileInfo fi;
            ObjectId tempXref;
            BlockReference blkRef;
            ObjectId xIdTemp;
            BlockReference blkRef2;

            try
            {
                CurrentXref = Path.GetFileName(sXrefFullPath);
                _XrefPath = Path.GetDirectoryName(sXrefFullPath);
                _XrefName = CurrentXref;
                db = Xrefs.Document.Database;

                using (doclock = Xrefs.Document.LockDocument())
                using (t = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // An unloaded xref with a known record id, as CheckXrefExists reports it,
                        // is reloaded rather than overlaid a second time.
                        if (bXrefIsLoaded == false && !_ObjectID.IsNull)
                        {
                            try
                            {
                                // The entry for this document is created the first time it is
                                // needed; any failure in this branch is swallowed.
                                if (ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name] == null)
                                {
                                    ClashPluginHelper.AttachedXrefs.Add(Xrefs.Document.Name);
                                }

                                ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name].UnloadedXrefCollection.Add(_ObjectID);
                                // The whole collection is reloaded, so every id recorded earlier
                                // for this document reloads too; the ids stay recorded so
                                // UnloadXrefs can unload them later.
                                db.ReloadXrefs(ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name].UnloadedXrefCollection);
                            }
                            catch
                            {
                            }
                        }
                        else if (Xrefs.Document.Database.Filename.ToLower().Contains("passthru_mycommands"))
                        {
                            // Cleared so the wait loop cannot match a folder left by an earlier
                            // fetch and so only the fetched folder is used; ToLower above makes
                            // the file name test case-insensitive.
                            _PWXrefFolder = "";
                            _XrefPath = "";
                            bXrezfTemp = false;
                            fi = new FileInfo(Xrefs.Document.Database.Filename);

                            bwXrefGetter = new System.ComponentModel.BackgroundWorker();
                            bwXrefGetter.DoWork += bwXrefGetter_DoWork;
                            bwXrefGetter.RunWorkerCompleted += bwXrefGetter_RunWorkerCompleted;
                            // RunWorkerAsync takes one argument, so folder and name are joined
                            // with '|' for DoWork to split. For a drawing "D:\w\x\d.dwg" the
                            // parent of its folder is "D:\w", giving "D:\w\Server|a.dwg".
                            bwXrefGetter.RunWorkerAsync(fi.Directory.Parent.FullName + "\\Server" + "|" + _XrefName);

                            // Spins on this thread until DoWork has stored a folder in
                            // _PWXrefFolder that holds the file, or the worker has ended without
                            // one. _PWXrefFolder changes only in
                            // DoWork, and only after File.Exists succeeds there, so the overlay
                            // below targets a file that was present when the loop exited.
                            while (File.Exists(_PWXrefFolder + @"\" + _XrefName) == false && bwXrefGetter.IsBusy)
                            {
                                bXrezfTemp = true;
                            }

                            try
                            {
                                // When the worker ended without finding the file, _PWXrefFolder is
                                // still "" and the path is only a backslash followed by the name.
                                tempXref = db.OverlayXref(_PWXrefFolder + @"\" + _XrefName, Path.GetFileNameWithoutExtension(_XrefName));

                                if (ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name] == null)
                                {
                                    ClashPluginHelper.AttachedXrefs.Add(Xrefs.Document.Name);
                                }

                                // The id is recorded before the null check, so a null id is
                                // recorded as well.
                                ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name].TemporaryXrefCollection.Add(tempXref);

                                if (!tempXref.IsNull)
                                {
                                    // Inserted at the origin, so the overlay lines up with the
                                    // host in world coordinates.
                                    using (blkRef = new BlockReference(new Point3d(0, 0, 0), tempXref))
                                    {
                                        // Add the block reference to the Current Space
                                        ObjectId _BlkRefId = (t.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord).AppendEntity(blkRef);

                                        // Add to the transaction
                                        t.AddNewlyCreatedDBObject(blkRef, true);
                                    }
                                }
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception acEx)
                            {
                                // AutoCAD errors from the fetched overlay are printed and the
                                // transaction below is still committed.
                                Console.WriteLine(acEx.Message);
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            // Named as CheckXrefExists looks xrefs up: the file name without its extension.
                            xIdTemp = db.OverlayXref(_XrefPath + @"\" + _XrefName, Path.GetFileNameWithoutExtension(_XrefName));

                            // Same bookkeeping as the fetch branch: create the document's entry if
                            // needed, then record the overlay for DetachTemporaryXrefs.
                            if (ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name] == null)
                            {
                                ClashPluginHelper.AttachedXrefs.Add(Xrefs.Document.Name);
                            }

                            ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name].TemporaryXrefCollection.Add(xIdTemp);

                            // A block reference is created only for a non-null xref id.
                            if (!xIdTemp.IsNull)
                            {
                                using (blkRef2 = new BlockReference(new Point3d(0, 0, 0), xIdTemp))
                                {
                                    // Add the block reference to the Current Space
                                    ObjectId _BlkRefId = (t.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord).AppendEntity(blkRef2);

                                    // Add to the transaction
                                    t.AddNewlyCreatedDBObject(blkRef2, true);
                                }
                            }
                        }

                        // A failing commit is swallowed here and the transaction is disposed in
                        // finally without being aborted.
                        try
                        {
                            t.Commit();
                        }
                        catch
                        {
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception acEx)
                    {
                        // Reached by AutoCAD errors thrown outside the inner try blocks, such as
                        // from the direct overlay; nothing is committed then.
                        t.Abort();
                        Console.WriteLine(acEx.Message);
                    }
                    finally
                    {
                        t.Dispose();
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }
        }

        /// <summary>
        /// Same three routes as the full-path overload, but it takes folder and file name apart and
        /// also records the clash id. The overlay block is named after sXrefFile with its
        /// extension, so "a.dwg" gives a block "a.dwg", whereas the other overload would name it
        /// "a".
        /// </summary>
        public static void AttachXref(string sClashID, string sXrefPath, string sXrefFile, bool bXrefIsLoaded, ObjectId _ObjectID)
        {
            Database db;
            DocumentLock doclock;
            Transaction t;
            FileInfo fi;
            ObjectId tempXref1;
            BlockReference blkRef1, blkRef2;

            try
            {
                CurrentXref = sXrefFile;
                CurrentClash = sClashID;
                db = Xrefs.Document.Database;

                using (doclock = Xrefs.Document.LockDocument())
                using (t = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // Same reload route as the full-path overload: a known unloaded xref is
                        // reloaded through the document's UnloadedXrefCollection.
                        if (bXrefIsLoaded == false && _ObjectID.IsNull != true)
                        {
                            try
                            {
                                if (ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name] == null)
                                {
                                    ClashPluginHelper.AttachedXrefs.Add(Xrefs.Document.Name);
                                }

                                ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name].UnloadedXrefCollection.Add(_ObjectID);
                                db.ReloadXrefs(ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name].UnloadedXrefCollection);
                            }
                            catch
                            {

                            }
                        }
                        else if (Xrefs.Document.Database.Filename.ToLower().Contains("passthru_mycommands"))
                        {
                            // Reset before the fetch for the same reason as in the full-path
                            // overload; sXrefPath is cleared so only the fetched folder is used.
                            _PWXrefFolder = "";
                            sXrefPath = "";
                            bXrezfTemp = false;
                            fi = new FileInfo(Xrefs.Document.Database.Filename);

                            bwXrefGetter = new System.ComponentModel.BackgroundWorker();
                            bwXrefGetter.DoWork += bwXrefGetter_DoWork;
                            bwXrefGetter.RunWorkerCompleted += bwXrefGetter_RunWorkerCompleted;
                            // With the drawing "D:\w\x\d.dwg" and "a.dwg" this passes
                            // "D:\w\Server|a.dwg".
                            bwXrefGetter.RunWorkerAsync(fi.Directory.Parent.FullName + "\\Server" + "|" + sXrefFile);

                            // Same wait as in the full-path overload: it continues once DoWork has
                            // published a folder that holds the file, or the worker has ended.
                            while (File.Exists(_PWXrefFolder + @"\" + sXrefFile) == false && bwXrefGetter.IsBusy)
                            {
                                bXrezfTemp = true;
                            }

                            try
                            {
                                // The block name keeps the extension here.
                                tempXref1 = db.OverlayXref(_PWXrefFolder + @"\" + sXrefFile, sXrefFile);

                                if (ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name] == null)
                                {
                                    ClashPluginHelper.AttachedXrefs.Add(Xrefs.Document.Name);
                                }

                                ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name].TemporaryXrefCollection.Add(tempXref1);

                                if (!tempXref1.IsNull)
                                {
                                    using (blkRef1 = new BlockReference(new Point3d(0, 0, 0), tempXref1))
                                    {
                                        // Add the block reference to the Current Space
                                        ObjectId _BlkRefId = (t.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord).AppendEntity(blkRef1);

                                        // Add to the transaction
                                        t.AddNewlyCreatedDBObject(blkRef1, true);
                                    }
                                }
                            }
                            catch (Autodesk.AutoCAD.Runtime.Exception acEx)
                            {
                                Console.WriteLine(acEx.Message);
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            // The direct route joins the caller's folder and file name with a
                            // backslash.
                            tempXref1 = db.OverlayXref(sXrefPath + @"\" + sXrefFile, sXrefFile);

                            if (ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name] == null)
                            {
                                ClashPluginHelper.AttachedXrefs.Add(Xrefs.Document.Name);
                            }

                            ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name].TemporaryXrefCollection.Add(tempXref1);

                            if (!tempXref1.IsNull)
                            {
                                using (blkRef2 = new BlockReference(new Point3d(0, 0, 0), tempXref1))
                                {
                                    // Add the block reference to the Current Space
                                    ObjectId _BlkRefId = (t.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord).AppendEntity(blkRef2);

                                    // Add to the transaction
                                    t.AddNewlyCreatedDBObject(blkRef2, true);
                                }
                            }
                        }

                        // Unlike the full-path overload, a commit failure here is an AutoCAD error
                        // that reaches the catch below.
                        t.Commit();

                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception acEx)
                    {
                        t.Abort();
                        Console.WriteLine(acEx.Message);
                    }
                    finally
                    {
                        t.Dispose();
                    }

                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }
        }


        /// <summary>
        /// Runs after DoWork ends, whether it returned or threw. It kills the most recent launcher
        /// process if it still runs; Kill on a process that has already exited throws, and that is
        /// swallowed here.
        /// </summary>
        private static void bwXrefGetter_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Stays null when CopyXrefFromProjectwise found the file already copied, found no
                // location, or failed.
                if (pProcessXrefGetter != null)
                {
                    pProcessXrefGetter.Kill();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Runs on the worker thread: it splits "folder|name", asks CopyXrefFromProjectwise for the
        /// folder the file will be in, waits for any launcher it started, and publishes the folder
        /// only when the file is really there. Rethrown exceptions end the worker and reach
        /// RunWorkerCompleted.
        /// </summary>
        private static void bwXrefGetter_DoWork(object sender, DoWorkEventArgs e)
        {
            string _XrezfPathFrom = null, _XrefName = null;

            try
            {
                // "D:\w\Server|a.dwg" splits into "D:\w\Server" and "a.dwg"; a name that itself
                // contains '|' would be cut at that character.
                _XrezfPathFrom = e.Argument.ToString().Split(new char[] { '|' })[0];
                _XrefName = e.Argument.ToString().Split(new char[] { '|' })[1];


                // The out argument writes the static field directly, so RunWorkerCompleted can
                // reach the same process.
                _XrezfPathFrom = CopyXrefFromProjectwise(_XrezfPathFrom, _XrefName, out pProcessXrefGetter);
                // The launcher copies the file, so the worker waits for it to finish before looking.
                if (pProcessXrefGetter != null) pProcessXrefGetter.WaitForExit();


                // When the file is absent, _PWXrefFolder stays "", and the wait loop ends only
                // when the worker stops being busy.
                if (File.Exists(_XrezfPathFrom + @"\" + _XrefName))
                {
                    // Published before anything else, so the spinning caller can see the file and
                    // leave its loop.
                    _PWXrefFolder = _XrezfPathFrom;
                    bXrezfTemp = true;

                    bwXrefGetter.CancelAsync();
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Detaches every xref whose graph node name contains "\~XREF_FILE_RES", unloads the ids
        /// recorded for this document, and resets CurrentXref and CurrentClash. The
        /// UnloadedXrefCollection itself is not cleared here.
        /// </summary>
        public static void ClearXrefs()
        {
            Database db;
            DocumentLock doclock;
            Transaction t;
            ObjectId xrefId;
            XrefGraph xg;
            int i;
            XrefGraphNode gNode;

            try
            {
                db = Xrefs.Document.Database;

                using (doclock = Xrefs.Document.LockDocument())
                using (t = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        //detachs multiple xrefs
                        xg = db.GetHostDwgXrefGraph(false);
                        // Index 0 of the xref graph is the host drawing, so the scan starts at 1.
                        i = 1;
                        while (i < xg.NumNodes)
                        {
                            gNode = xg.GetXrefNode(i);
                            // Case-sensitive substring test on the node name; nodes without the
                            // marker are left alone.
                            if (gNode.Name.Contains("\\~XREF_FILE_RES"))
                            {
                                xrefId = gNode.BlockTableRecordId;
                                // The record must come from an external reference before it is
                                // detached.
                                if (((BlockTableRecord)(t.GetObject(xrefId, OpenMode.ForRead))).IsFromExternalReference)
                                {
                                    db.DetachXref(xrefId);
                                }
                            }
                            i = i + 1;
                        }


                        // Any exception in the loop or here, including a document with no entry,
                        // is caught below, the transaction is aborted and the reset below still
                        // runs.
                        db.UnloadXrefs(ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name].UnloadedXrefCollection);

                        t.Commit();

                    }
                    catch
                    {
                        t.Abort();
                    }
                    finally
                    {
                        t.Dispose();
                    }

                }

                //reset
                CurrentXref = "";
                // The reset runs even when the transaction was aborted.
                CurrentClash = "";

            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }
        }


        /// <summary>
        /// Finds the xref for sXrefFileName through the CheckXrefExists overload that also records
        /// unloaded xrefs, detaches it if its record is an external reference, then unloads the ids
        /// recorded for this document. CurrentXref and CurrentClash are reset afterwards, whether
        /// or not the detach worked.
        /// </summary>
        public static void DetachXref(string sXrefFileName)
        {
            Database db;
            DocumentLock doclock;
            Transaction t;
            ObjectId _ParentObjectBlockTableRecord;
            bool bXrefisLoaded;
            bool bXrefIsNotFound;

            try
            {
                db = Document.Database;

                using (doclock = Document.LockDocument())
                using (t = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        bXrefisLoaded = false;
                        bXrefIsNotFound = false;
                        // No matching node leaves the id null, so the GetObject below throws and
                        // the catch aborts the transaction.
                        CheckXrefExists(CurrentClash, sXrefFileName, out _ParentObjectBlockTableRecord, out bXrefisLoaded, out bXrefIsNotFound);


                        //comprueba si es un xref
                        if (((BlockTableRecord)(t.GetObject(_ParentObjectBlockTableRecord, OpenMode.ForRead))).IsFromExternalReference)
                        {
                            db.DetachXref(_ParentObjectBlockTableRecord);

                        }

                        // The count check and the inner try let a document with no entry skip the
                        // unload without failing the detach.
                        if (ClashPluginHelper.AttachedXrefs.Count > 0)
                        {
                            try
                            {
                                db.UnloadXrefs(ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name].UnloadedXrefCollection);
                            }
                            catch
                            {
                            }
                        }
                        t.Commit();

                    }
                    catch
                    {
                        t.Abort();
                    }
                    finally
                    {
                        t.Dispose();
                    }
                }

                //reset
                CurrentXref = "";
                CurrentClash = "";
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }
        }


        /// <summary>
        /// Tells whether the object with _memberID's handle is present in the database of the xref
        /// whose record is _xrefID. GetObjectId with false throws when the handle is unknown, so
        /// only whether that lookup throws decides the result; any failure, including a missing
        /// node, gives false.
        /// </summary>
        public static bool XrefHasObject(ObjectId _xrefID, ObjectId _memberID)
        {
            bool bRet = default(bool);
            Database db;
            DocumentLock doclock;
            Transaction t;
            XrefGraph xg;
            ObjectId _newMemberId;


            try
            {
                bRet = false;
                db = Document.Database;

                using (doclock = Document.LockDocument())
                using (t = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        xg = db.GetHostDwgXrefGraph(false);

                        try
                        {
                            _newMemberId = xg.GetXrefNode(_xrefID).Database.GetObjectId(false, _memberID.Handle, 0);

                            bRet = true;
                        }
                        catch
                        {
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Nothing is changed here, so committing in finally has no effect on the
                        // drawing.
                        t.Commit();
                        t.Dispose();
                    }
                }

                return bRet;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Resolves the xrefs of the active drawing so that the graph reflects their current
        /// status, then returns the graph's root node, which is the host drawing. The transaction
        /// is disposed without a commit.
        /// </summary>
        public static GraphNode GetXref(string sFileName)
        {
            GraphNode _tempXrefGraph = default(GraphNode);
            Database db;
            DocumentLock doclock;
            Transaction t;


            try
            {
                _tempXrefGraph = null;
                db = Document.Database;

                using (doclock = Document.LockDocument())
                using (t = db.TransactionManager.StartTransaction())
                {
                    db.ResolveXrefs(true, false);

                    _tempXrefGraph = db.GetHostDwgXrefGraph(true).RootNode;
                }

                return _tempXrefGraph;
            }
            catch (System.Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Finds the entity with the handle sEntityHandle in the database of the block table record
        /// _Parent, returns it through _ChildID, and walks its owners up to _Parent. The owners are
        /// returned nearest first and _Parent last, in an array one longer than the chain. For
        /// example, an entity owned by B, which _Parent owns, gives [B, _Parent, Null]. Any failure
        /// inside the walk is swallowed and leaves only what was gathered.
        /// </summary>
        public static ObjectId[] GetContainers(ObjectId _Parent, string sEntityHandle, out ObjectId _ChildID)
        {

            ObjectId[] _containers = default(ObjectId[]);

            Database db;
            ObjectIdCollection _idCollection;
            DocumentLock doclock;
            Transaction t;
            Database database;
            BlockTable tb;
            Entity ent;
            DBObject parentEnt;
            SymbolTableEnumerator it;

            try
            {
                db = Document.Database;
                _idCollection = new ObjectIdCollection();
                _ChildID = ObjectId.Null;

                using (doclock = Document.LockDocument())
                using (t = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        //asigns the current space as the parent
                        database = ((BlockTableRecord)(t.GetObject(_Parent, OpenMode.ForRead))).Database;
                        tb = (BlockTable)t.GetObject(database.BlockTableId, OpenMode.ForRead);

                        // Picks up the handle when it belongs to a block table record; the lookups
                        // below replace this result.
                        using (it = tb.GetEnumerator())
                        {
                            while (it.MoveNext())
                            {
                                ObjectId _tempObjId = it.Current;

                                if (_tempObjId.Handle == Entities.GetObjectHandle(sEntityHandle))
                                {
                                    _ChildID = _tempObjId;
                                }
                            }
                        }

                        // The handle is looked up once in the parent's database; a handle that
                        // is not there leaves _ChildID null.
                        database.TryGetObjectId(Entities.GetObjectHandle(sEntityHandle), out _ChildID);

                        try
                        {
                            // GetObjectId with false throws for an unknown handle; the failure is
                            // swallowed and _ChildID keeps the TryGetObjectId result.
                            _ChildID = database.GetObjectId(false, Entities.GetObjectHandle(sEntityHandle), 0);
                        }
                        catch
                        {
                        }

                        // A null id or an object that is not an Entity throws here and ends the
                        // walk through the catch.
                        ent = (Entity)t.GetObject(_ChildID, OpenMode.ForRead);
                        parentEnt = t.GetObject(ent.OwnerId, OpenMode.ForRead);


                        // Each owner up to, but not including, _Parent is collected; _Parent is
                        // added once after the loop.
                        while ((parentEnt.ObjectId.Equals(_Parent) == false))
                        {
                            _idCollection.Add(parentEnt.ObjectId);
                            parentEnt = t.GetObject(parentEnt.OwnerId, OpenMode.ForRead);
                        }
                        _idCollection.Add(_Parent);

                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Disposed without a commit because the walk only reads.
                        t.Dispose();
                    }
                }


                // Sized one larger than the collected ids, so the last slot stays ObjectId.Null.
                _containers = new ObjectId[_idCollection.Count + 1];

                int i = _idCollection.Count - 1;
                for (; i >= 0; i += -1)
                {
                    _containers[i] = _idCollection[i];
                }

                return _containers;
            }
            catch (System.Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Looks up the xref node by the file name without its extension, retrying in lower case
        /// when the first lookup throws. It returns true for an unloaded xref or a loaded one with
        /// a database, and false when the file was not found or the lookup failed. This overload
        /// never fills _xrefID.
        /// </summary>
        public static bool CheckXrefExists(string sXrefFileName, out ObjectId _xrefID, out bool _isXrefloaded, out bool bXrefIsNotFound)
        {
            bool bRet = false;
            Database db;
            DocumentLock doclock;
            Transaction t;
            XrefGraph xg;
            XrefGraphNode g;

            try
            {
                bXrefIsNotFound = false;
                _xrefID = ObjectId.Null;
                _isXrefloaded = false;
                db = Document.Database;

                Editor formEd = Document.Editor;

                using (doclock = Document.LockDocument())
                using (t = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        xg = db.GetHostDwgXrefGraph(false);

                        try
                        {
                            try
                            {
                                g = xg.GetXrefNode(Path.GetFileNameWithoutExtension(sXrefFileName));
                            }
                            catch
                            {
                                g = xg.GetXrefNode(Path.GetFileNameWithoutExtension(sXrefFileName).ToLower());
                            }

                            // Every status other than Unloaded counts as loaded, FileNotFound
                            // included, which is why the next flag is kept apart.
                            _isXrefloaded = !(g.XrefStatus == XrefStatus.Unloaded);
                            bXrefIsNotFound = g.XrefStatus == XrefStatus.FileNotFound;

                            // A missing file with no database is reported as absent.
                            if (g.Database == null & bXrefIsNotFound == true)
                            {
                                bRet = false;
                            }
                            else
                            {
                                // For example an Unloaded node gives true regardless of its
                                // database, while a loaded node gives true only when it has a
                                // database.
                                bRet = !_isXrefloaded || g.Database != null;
                            }
                        }
                        catch
                        {

                            bRet = false;

                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        t.Commit();
                        t.Dispose();
                    }
                }


                return bRet;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same lookup as the overload above, but it also returns the xref's block table record id.
        /// An unloaded xref is reported as false with that id filled and _isXrefloaded false, which
        /// is the state AttachXref's reload route expects, and the id is added to the document's
        /// UnloadedXrefCollection.
        /// </summary>
        public static bool CheckXrefExists(string sClashID, string sXrefFileName, out ObjectId _xrefID, out bool _isXrefloaded, out bool bXrefIsNotFound)
        {
            bool bRet = false;
            Database db;
            DocumentLock doclock;
            Transaction t;
            XrefGraph xg;
            XrefGraphNode g;
            FileInfo fi;

            try
            {
                bXrefIsNotFound = false;
                _xrefID = ObjectId.Null;
                _isXrefloaded = false;
                db = Document.Database;

                Editor formEd = Document.Editor;

                using (doclock = Document.LockDocument())
                using (t = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        xg = db.GetHostDwgXrefGraph(false);

                        try
                        {
                            // FileInfo on the bare name yields that name again, so "a.dwg" is
                            // looked up as "a".
                            fi = new FileInfo(Path.GetFileNameWithoutExtension(sXrefFileName));
                            try
                            {
                                g = xg.GetXrefNode(fi.Name);
                            }
                            catch
                            {
                                g = xg.GetXrefNode(fi.Name.ToLower());
                            }

                            _isXrefloaded = !(g.XrefStatus == XrefStatus.Unloaded);
                            bXrefIsNotFound = g.XrefStatus == XrefStatus.FileNotFound;

                            if (g.Database == null & bXrefIsNotFound == true)
                            {
                                bRet = false;
                            }
                            else
                            {
                                bRet = !_isXrefloaded || g.Database != null;

                                if (bRet == true)
                                {
                                    // The host's block table record of the xref, the id AttachXref
                                    // passes to ReloadXrefs and DetachXref detaches.
                                    _xrefID = g.BlockTableRecordId;

                                    if (_isXrefloaded == false)
                                    {
                                        // Reset to false so callers treat an unloaded xref as not
                                        // yet shown, while its id is kept for reloading.
                                        bRet = false;

                                        try
                                        {
                                            if (ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name] == null)
                                            {
                                                ClashPluginHelper.AttachedXrefs.Add(Xrefs.Document.Name);
                                            }

                                            // Recorded so the reload in AttachXref and the later
                                            // UnloadXrefs include this xref; failures in this
                                            // bookkeeping are swallowed.
                                            ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name].UnloadedXrefCollection.Add(_xrefID);
                                        }
                                        catch
                                        {

                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                            bRet = false;

                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        t.Commit();
                        t.Dispose();
                    }
                }


                return bRet;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Like the overload above, but it also resolves hdlEntity inside the xref's own database
        /// into _ChildID. The name is tried in lower case with ".dwg" removed, then in upper case
        /// with ".DWG" removed, so "Site.Dwg" is tried as "site" and then "SITE".
        /// </summary>
        public static bool CheckXrefExists(string sClashID, string sXrefFileName, Autodesk.AutoCAD.DatabaseServices.Handle hdlEntity, out ObjectId _xrefID, out ObjectId _ChildID, out bool _isXrefloaded, out bool bXrefIsNotFound)
        {
            bool bRet = false;
            Database db;
            DocumentLock doclock;
            Transaction t;
            XrefGraph xg;
            XrefGraphNode g;

            try
            {
                bXrefIsNotFound = false;
                _xrefID = ObjectId.Null;
                _isXrefloaded = false;
                _ChildID = ObjectId.Null;
                db = Document.Database;

                Editor formEd = Document.Editor;

                using (doclock = Document.LockDocument())
                using (t = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        xg = db.GetHostDwgXrefGraph(false);

                        try
                        {

                            try
                            {
                                // Replace removes every ".dwg" in the lowered name, not only a
                                // trailing one.
                                g = xg.GetXrefNode(sXrefFileName.ToLower().Replace(".dwg", ""));
                            }
                            catch
                            {
                                g = xg.GetXrefNode(sXrefFileName.ToUpper().Replace(".DWG", ""));
                            }

                            _isXrefloaded = !(g.XrefStatus == XrefStatus.Unloaded);
                            bXrefIsNotFound = g.XrefStatus == XrefStatus.FileNotFound;

                            if (g.Database == null & bXrefIsNotFound == true)
                            {
                                bRet = false;
                            }
                            else
                            {
                                bRet = !_isXrefloaded || g.Database != null;

                                // GetObjectId with false throws when the handle is not in the xref
                                // database, and the catch below then returns false.
                                _ChildID = g.Database.GetObjectId(false, hdlEntity, 0);

                                if (bRet == true)
                                {
                                    // Unlike the other overload, this is the block table id of the
                                    // xref's own database, not the xref's record in the host.
                                    _xrefID = g.Database.BlockTableId;

                                    if (_isXrefloaded == false)
                                    {
                                        bRet = false;

                                        try
                                        {
                                            if (ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name] == null)
                                            {
                                                ClashPluginHelper.AttachedXrefs.Add(Xrefs.Document.Name);
                                            }

                                            ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name].UnloadedXrefCollection.Add(_xrefID);
                                        }
                                        catch
                                        {

                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                            bRet = false;

                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        t.Commit();
                        t.Dispose();
                    }
                }


                return bRet;
            }
            catch (System.Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Detaches every overlay that AttachXref recorded for the active document and then empties
        /// the list. It runs under a document lock but without a transaction; if any detach throws,
        /// the rest are skipped, the list is kept and the error is swallowed.
        /// </summary>
        public static void DetachTemporaryXrefs()
        {
            try
            {
                try
                {
                    using (Document.LockDocument())
                    {
                        if (ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name].TemporaryXrefCollection.Count > 0)
                        {
                            foreach (ObjectId id in ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name].TemporaryXrefCollection)
                            {
                                Xrefs.Document.Database.DetachXref(id);
                            }

                            ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name].TemporaryXrefCollection.Clear();
                        }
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
        /// Unloads every xref id recorded for the active document in one call and then empties the
        /// list; this pairs with the reload route of AttachXref and with CheckXrefExists. Errors,
        /// including a document with no entry, are swallowed and leave the list as it was.
        /// </summary>
        public static void UnloadXrefs()
        {
            try
            {
                try
                {
                    using (Document.LockDocument())
                    {
                        if (ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name].UnloadedXrefCollection.Count > 0)
                        {
                            Xrefs.Document.Database.UnloadXrefs(ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name].UnloadedXrefCollection);
                            ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name].UnloadedXrefCollection.Clear();
                        }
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
        /// Returns true when the name of any non-host node in the xref graph contains the file name
        /// without its extension. The test is case-sensitive and matches substrings, so
        /// "C:\x\Site.dwg" gives "Site", which also matches a node named "Site_Old"; a drawing with
        /// no xrefs gives false.
        /// </summary>
        public static bool CheckXrefExists(string sClashReferenceFile)
        {
            bool bRet = default(bool);
            string sFile;
            Database db;
            DocumentLock doclock;
            Transaction t;
            XrefGraph xg;
            int i;


            try
            {
                bRet = false;
                sFile = Path.GetFileNameWithoutExtension(sClashReferenceFile);

                db = Document.Database;
                Editor formEd = Document.Editor;

                using (doclock = Document.LockDocument())
                using (t = db.TransactionManager.StartTransaction())
                {
                    xg = db.GetHostDwgXrefGraph(false);

                    for (i = 1; i < xg.NumNodes; i++)
                    {
                        bRet = xg.GetXrefNode(i).Name.Contains(sFile);

                        if (bRet == true)
                        {
                            break;
                        }
                    }

                    // The explicit dispose is followed by the using's own dispose at the end of
                    // the block.
                    t.Commit();
                    t.Dispose();
                }

                return bRet;
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        /// <summary>
        /// Retornes the path of an xref which is being copied from the projectwise directory to the sPWRootFolder.
        /// </summary>
        public static string CopyXrefFromProjectwise(string sPWRootFolder, string sXrefName, out Process _GetPWXref)
        {
            string _PWServerPath;
            string _PWFolderinProject;
            string _PWCopyFolder;
            string sApplicationArgs;

            System.Diagnostics.ProcessStartInfo processInfo = default(System.Diagnostics.ProcessStartInfo);
            string sResult;

            try
            {

                // The result is "" when no location is known or anything fails; the folder
                // "root\server path" when the file is already there; otherwise the copy folder,
                // returned at once while a started launcher copies the file. For example
                // "D:\w\Server", "P1" and "a.dwg" check "D:\w\Server\P1\a.dwg" and return
                // "D:\w\Server\P1".
                _GetPWXref = null;
                try
                {
                    _PWServerPath = "";
                    _PWFolderinProject = "";
                    _PWCopyFolder = "";
                    // PWServerName and PWServerRoot fill the two quoted placeholders; the rest of
                    // the string is passed through unchanged.
                    sApplicationArgs = string.Format(@"OpenRoads$815|wrapper.wsapplicationargs=["""" """" """" ""{0}"" ""{1}"" ""|2"" "" | 1|""]", PWServerName, PWServerRoot);

                    // Set before each lookup, so a changed PWConnectionString takes effect on the
                    // next call.
                    pwDatabase.pwConnectionString.ConnectionString = PWConnectionString;

                    //first gets the project path from database queries
                    pwDatabase.GetProjectwisePath(sXrefName, out _PWServerPath, out _PWFolderinProject, out _PWCopyFolder);
                    // Both parts empty means the lookup found no location for the file.
                    if (_PWServerPath == "" && _PWFolderinProject == "")
                    {
                        sResult = "";
                    }
                    else if (File.Exists(sPWRootFolder + @"\" + _PWServerPath + @"\" + sXrefName))
                    {
                        sResult = sPWRootFolder + @"\" + _PWServerPath;
                    }
                    else
                    {
                        processInfo = new System.Diagnostics.ProcessStartInfo();
                        processInfo.FileName = @"\\fileserver.example\Public\DEV\TDI_DIRECT_V22.5.0.0_X64\cmsEvolveLauncher.exe";
                        // The path values are stripped of double quotes because each is wrapped in
                        // quotes here, and a quote inside one would end that argument early.
                        processInfo.Arguments = string.Format("2 203.0.113.168:8000 3  \"Example Datasource\" \"{0}\" \"{1}\" \"{2}\"", sApplicationArgs, StripQuotes(_PWServerPath), StripQuotes(_PWFolderinProject));

                        _GetPWXref = System.Diagnostics.Process.Start(processInfo);

                        // Returned before the copy finishes; DoWork waits for the process before
                        // it checks for the file.
                        sResult = _PWCopyFolder;
                    }
                }
                catch
                {
                    // Any failure while looking up or starting the launcher gives "", which DoWork
                    // treats as the file not being there.
                    sResult = "";
                }


                return sResult;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes every double quote, so "\"A B\"" becomes "A B"; null is returned unchanged.
        /// </summary>
        static string StripQuotes(string value)
        {
            return value == null ? null : value.Replace("\"", "");
        }
    }
}
