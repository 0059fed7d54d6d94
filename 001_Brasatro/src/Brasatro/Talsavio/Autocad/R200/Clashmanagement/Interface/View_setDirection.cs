/*
 * Reads, applies, zooms and stores views of the active document. Direct changes go through
 * Editor.SetCurrentView inside a document lock and transaction. The ZoomToLocation and
 * ZoomToExtents methods instead queue ZOOM command strings together with the shared Regen string,
 * so they take effect only after the caller returns. Each named-view helper opens its own lock and
 * transaction and commits in a finally block, and SaveView relies on ViewExists and EraseView
 * finishing before its own transaction starts. A ClashProcessingException from Regen is turned
 * into a palette switch, as in the other View methods.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using ClashEditor;
using a = Autodesk.AutoCAD.ApplicationServices.Core.Application;


namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface
{
	public static partial class View
	{
		/// <summary>
		/// A failure while locking or reading the view returns null. Only a failure in reaching the
		/// Document or its Database and Editor is logged and rethrown as ReportingException.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static ViewTableRecord CurrentView()
		{
			ViewTableRecord viewTR = null;
			try
			{
				Database db = Document.Database;
				Editor ed = Document.Editor;
				try
				{
					using (DocumentLock doclock = Document.LockDocument())
					{
						using (Transaction trans = db.TransactionManager.StartTransaction())
						{
							viewTR = ed.GetCurrentView();
							trans.Commit();
						}
					}
					return viewTR;
				}
				catch (System.Exception)
				{
					return null;
				}
			}
			catch (System.Exception ex)
			{
				Console.WriteLine(ex.ToString());
				throw new CMSGlobal.Exceptions.ReportingException();
			}
		}

		/// <summary>
		/// The saved record is applied directly and a regen is queued. Any failure inside the lock
		/// is dropped, and the method returns normally.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static void RestoreView(ViewTableRecord _vtrSavedView)
		{
			try
			{
				Database db = Document.Database;
				Editor ed = Document.Editor;
				try
				{
					using (DocumentLock doclock = Document.LockDocument())
					{
						using (Transaction trans = db.TransactionManager.StartTransaction())
						{
							ed.SetCurrentView(_vtrSavedView);
							try { Regen(); }
							catch (CMSGlobal.Exceptions.ClashProcessingException cpex)
							{
								if (cpex.PermanentlyDisable)
									solteFen_plugin.ClashPalette.EnableClashIsolation = false;
								else solteFen_plugin.ClashPalette.TemporarilyDisableIsolation = false;
							}
							trans.Commit();
						}
					}
				}
				catch (System.Exception) { }
			}
			catch (System.Exception ex)
			{
				Console.WriteLine(ex.ToString());
				throw new CMSGlobal.Exceptions.ReportingException();
			}
		}

		//10/2019 retrun a viewtablerecord so as to save current view
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static ViewTableRecord ZoomToLocation()
		{
			ViewTableRecord viewTR = null;
			// The centre text comes from the ToString of the object stored under vSelCentroid, and
			// the trailing 1 answers ZOOM's magnification-or-height prompt. The regen is queued
			// behind the zoom and runs after it.
			Document.SendStringToExecute // 08/03/2019
				("_.ZOOM C " + NamedObjectStorage.GetRecord("vSelCentroid").ToString() + " 1 ", false, false, false);
			
			try { Regen(); }
			catch  (CMSGlobal.Exceptions.ClashProcessingException cpex) 
			{
				if (cpex.PermanentlyDisable)
					solteFen_plugin.ClashPalette.EnableClashIsolation = false;
				else solteFen_plugin.ClashPalette.TemporarilyDisableIsolation = false;
			}
			try
			{
				return viewTR; // 10/2019
			}
			catch (System.Exception ex)
			{
			   Console.WriteLine(ex.ToString());
			   throw new CMSGlobal.Exceptions.ReportingException();
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static ViewTableRecord ZoomToExtents()
		{
			ViewTableRecord viewTR = null;
			Document.SendStringToExecute("_zoom e ", false, false, false);
			try { Regen(); }
			catch  (CMSGlobal.Exceptions.ClashProcessingException cpex) 
			{
				if (cpex.PermanentlyDisable)
					solteFen_plugin.ClashPalette.EnableClashIsolation = false;
				else solteFen_plugin.ClashPalette.TemporarilyDisableIsolation = false;
			}
			try
			{
				return viewTR; // 10/2019
			}
			catch (System.Exception ex)
			{
				Console.WriteLine(ex.ToString());
				throw new CMSGlobal.Exceptions.ReportingException();
			}
		}

		//	06/10/2020
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static ViewTableRecord ZoomToLocation(Point3d pt3ZoomCtr, bool bFirstView)
		{
			ViewTableRecord viewTR = null;
			// Here the regen is queued before the zoom, so it runs first. FILEDIA is then set to 0
			// when it is on, which stops file dialogs from opening for commands fed in as text.
			try { Regen(); }
			catch (CMSGlobal.Exceptions.ClashProcessingException cpex)
			{
				if (cpex.PermanentlyDisable)
					solteFen_plugin.ClashPalette.EnableClashIsolation = false;
				else solteFen_plugin.ClashPalette.TemporarilyDisableIsolation = false;
			}
			// 06/10/2020
			if (Convert.ToBoolean(a.GetSystemVariable("FILEDIA")))
				 a.SetSystemVariable("FILEDIA", 0);
			// The point is written as X,Y,Z using the default string form of each double. With
			// bFirstView set, an extra 0 token follows the 1 and no closing space is sent.
			if (!bFirstView)
				Document.SendStringToExecute
					("_.ZOOM C " + pt3ZoomCtr.X + "," + pt3ZoomCtr.Y + "," + pt3ZoomCtr.Z + " 1 ",
						false, false, false);
			else  Document.SendStringToExecute
					("_.ZOOM C " + pt3ZoomCtr.X + "," + pt3ZoomCtr.Y + "," + pt3ZoomCtr.Z + " 1 0",
						false, false, false);
			try
			{
				return viewTR; // 10/2019
			}
			catch (System.Exception ex)
			{
				Console.WriteLine(ex.ToString());
				throw new CMSGlobal.Exceptions.ReportingException();
			}
		}

		/// <summary>
		/// Queues a ZOOM Center on the point with 1.5 as the answer to the magnification-or-height
		/// prompt. A failure to queue is logged and rethrown as ReportingException.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static void ZoomToLocation(string _sHandle, Point3d pt3ZoomCtr, ViewDirection _vDir)
		{
			try
			{
				Document.SendStringToExecute
						("_.ZOOM C " + pt3ZoomCtr.X + "," + pt3ZoomCtr.Y + "," + pt3ZoomCtr.Z + " 1.5 ", 
							false, false, false);				
			}
			catch (System.Exception ex)
			{
				Console.WriteLine(ex.ToString());
				throw new CMSGlobal.Exceptions.ReportingException();
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static void SetViewDirection(ViewDirection _vDir, Point3d min, Point3d max, Point3d zoomCenter)
		{
			try
			{
				Database db = Document.Database;
				Editor ed = Document.Editor;
				Vector3d vDirection = new Vector3d();
				// AutoCAD's view direction points from the target toward the eye, so Top uses +Z
				// and Front uses -Y. The four iso cases use diagonals with positive Z, and a value
				// matching no case leaves the zero vector.
				switch (_vDir)
				{
					case ViewDirection.Top:
						vDirection = Vector3d.ZAxis;
						break;
					case ViewDirection.Bottom:
						vDirection = Vector3d.ZAxis.Negate();
						break;
					case ViewDirection.Front:
						vDirection = Vector3d.YAxis.Negate();
						break;
					case ViewDirection.Back:
						vDirection = Vector3d.YAxis;
						break;
					case ViewDirection.Left:
						vDirection = Vector3d.XAxis.Negate();
						break;
					case ViewDirection.Right:
						vDirection = Vector3d.XAxis;
						break;
					case ViewDirection.SeIso:
						vDirection = new Vector3d(1, -1, 1);
						break;
					case ViewDirection.SwIso:
						vDirection = new Vector3d(-1, -1, 1);
						break;
					case ViewDirection.NeIso:
						vDirection = new Vector3d(1, 1, 1);
						break;
					case ViewDirection.NwIso:
						vDirection = new Vector3d(-1, 1, 1);
						break;
				}

				// Only model space uses the min and max arguments. In a layout, the stored paper
				// or model extents are used instead, chosen by CVPORT (1 is paper space).
				Extents3d ext;
				if (db.TileMode)
					ext = new Extents3d(min, max);
				else if (Convert.ToInt32(a.GetSystemVariable("CVPORT")) == 1)
					ext = new Extents3d(db.Pextmin, db.Pextmax);
				else
					ext = new Extents3d(db.Extmin, db.Extmax);

				using (DocumentLock doclock = Document.LockDocument())
				{
					using (Transaction trans = db.TransactionManager.StartTransaction())
					{
						// GetCurrentView returns a record that is not part of the database, so it
						// is disposed here once SetCurrentView has applied it.
						using (ViewTableRecord view = ed.GetCurrentView())
						{
							// The matrix combines the new direction's plane, the current target
							// and the current twist. Its inverse carries the world extents into
							// that view's display coordinates, so their X and Y spans give the
							// window size.
							Matrix3d matWCS2DCS = Matrix3d.PlaneToWorld(vDirection);
							matWCS2DCS = matWCS2DCS.PreMultiplyBy(Matrix3d.Displacement(view.Target - Point3d.Origin));
							matWCS2DCS = matWCS2DCS.PreMultiplyBy(Matrix3d.Rotation(-view.ViewTwist, view.ViewDirection, view.Target));
							Matrix3d matDCS2WCS = matWCS2DCS.Inverse();
							ext.TransformBy(matDCS2WCS);

							view.ViewDirection = vDirection;
							// The centre uses zoomCenter's X and Y as given; its Z is dropped.
							view.CenterPoint = new Point2d(zoomCenter.X, zoomCenter.Y);
							// Both sides are 1.25 times the spans, which adds a margin: extents of
							// 80 by 40 display units give a 100 by 50 window.
							view.Width = (ext.MaxPoint.X - ext.MinPoint.X) * 1.25;
							view.Height = (ext.MaxPoint.Y - ext.MinPoint.Y) * 1.25;
							ed.SetCurrentView(view);
							trans.Commit();
						}
					}
				}
				// UpdateExt recomputes the stored drawing extents after the change; a failure
				// there is ignored.
				try { db.UpdateExt(false); }
				catch { }
			}
			catch (System.Exception ex)
			{
				Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Works like the overload above, except the centre is the midpoint of the transformed
		/// extents rather than a passed point.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static void SetViewDirection(ViewDirection _vDir, Point3d min, Point3d max)
		{
			try
			{
				Database db = Document.Database;
				Editor ed = Document.Editor;
				Vector3d vDirection = new Vector3d();
				switch (_vDir)
				{
					case ViewDirection.Top:
						vDirection = Vector3d.ZAxis;
						break;
					case ViewDirection.Bottom:
						vDirection = Vector3d.ZAxis.Negate();
						break;
					case ViewDirection.Front:
						vDirection = Vector3d.YAxis.Negate();
						break;
					case ViewDirection.Back:
						vDirection = Vector3d.YAxis;
						break;
					case ViewDirection.Left:
						vDirection = Vector3d.XAxis.Negate();
						break;
					case ViewDirection.Right:
						vDirection = Vector3d.XAxis;
						break;
					case ViewDirection.SeIso:
						vDirection = new Vector3d(1, -1, 1);
						break;
					case ViewDirection.SwIso:
						vDirection = new Vector3d(-1, -1, 1);
						break;
					case ViewDirection.NeIso:
						vDirection = new Vector3d(1, 1, 1);
						break;
					case ViewDirection.NwIso:
						vDirection = new Vector3d(-1, 1, 1);
						break;
				}

				Extents3d ext;
				// The extents are chosen by the same TileMode and CVPORT rule as in the overload
				// above.
				if (db.TileMode)
					ext = new Extents3d(min, max);
				else if (Convert.ToInt32(a.GetSystemVariable("CVPORT")) == 1)
					ext = new Extents3d(db.Pextmin, db.Pextmax);
				else
					ext = new Extents3d(db.Extmin, db.Extmax);

				using (DocumentLock doclock = Document.LockDocument())
				{
					using (Transaction trans = db.TransactionManager.StartTransaction())
					{
						using (ViewTableRecord view = ed.GetCurrentView())
						{
							Matrix3d matWCS2DCS = Matrix3d.PlaneToWorld(vDirection);
							matWCS2DCS = matWCS2DCS.PreMultiplyBy(Matrix3d.Displacement(view.Target - Point3d.Origin));
							matWCS2DCS = matWCS2DCS.PreMultiplyBy(Matrix3d.Rotation(-view.ViewTwist, view.ViewDirection, view.Target));
							Matrix3d matDCS2WCS = matWCS2DCS.Inverse();
							ext.TransformBy(matDCS2WCS);

							view.ViewDirection = vDirection;
							view.Width = (ext.MaxPoint.X - ext.MinPoint.X) * 1.25;
							view.Height = (ext.MaxPoint.Y - ext.MinPoint.Y) * 1.25;
							// Example: display extents from (0, 0) to (80, 40) give centre (40,
							// 20) and a 100 by 50 window, so the box fits with a margin on each
							// side.
							view.CenterPoint = new Point2d(
								(ext.MinPoint.X + ext.MaxPoint.X) / 2,
								(ext.MinPoint.Y + ext.MaxPoint.Y) / 2);
							ed.SetCurrentView(view);
							trans.Commit();
						}
					}
				}
				try { db.UpdateExt(false); }
				catch { }
			}
			catch (System.Exception ex)
			{
				Console.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Looks up sViewName in the view table and, when it is there, makes that record current in
		/// the editor. Exceptions are dropped, and the transaction commits in finally either way.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static bool RestoreView(string sViewName)
		{
			Database db = HostApplicationServices.WorkingDatabase;
			bool bRestored = false;
			using (DocumentLock doclock = Document.LockDocument())
			{
				using (Transaction trans = db.TransactionManager.StartTransaction())
				{
					try
					{
						ViewTable viewTable = trans.GetObject(db.ViewTableId, OpenMode.ForRead) as ViewTable;
						if (viewTable.Has(sViewName))
						{
							viewTable.UpgradeOpen();
							ViewTableRecord viewRecord = trans.GetObject(viewTable[sViewName], OpenMode.ForRead) as ViewTableRecord;
							Document.Editor.SetCurrentView(viewRecord);
						}
						bRestored = true;
					}
					catch { }
					finally { trans.Commit(); }
				}
			}
			return bRestored;
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static bool SaveView(string sViewName)
		{
			Database db = HostApplicationServices.WorkingDatabase;
			// A view with the same name is erased first, in its own committed transaction.
			// Otherwise the Has check below would find it and skip the add, leaving the old view
			// in place.
			if (ViewExists(sViewName))
				EraseView(sViewName);
			bool bSaved = false;
			using (DocumentLock doclock = Document.LockDocument())
			{
				using (Transaction trans = db.TransactionManager.StartTransaction())
				{
					try
					{
						ViewTable viewTable = trans.GetObject(db.ViewTableId, OpenMode.ForRead) as ViewTable;
						if (!viewTable.Has(sViewName))
						{
							viewTable.UpgradeOpen();
							// The record from GetCurrentView is not yet in the database, so it can
							// be renamed and added as the named view. AddNewlyCreatedDBObject then
							// hands it to the transaction.
							ViewTableRecord viewRecord = Document.Editor.GetCurrentView();
							viewRecord.Name = sViewName;
							viewTable.Add(viewRecord);
							trans.AddNewlyCreatedDBObject(viewRecord, true);
						}
						bSaved = true;
					}
					catch { }
					finally { trans.Commit(); }
				}
			}
			return bSaved;
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static bool ViewExists(string sViewName)
		{
			Database db = HostApplicationServices.WorkingDatabase;
			bool bExists = false;
			using (DocumentLock doclock = Document.LockDocument())
			{
				using (Transaction trans = db.TransactionManager.StartTransaction())
				{
					try
					{
						ViewTable viewTable = trans.GetObject(db.ViewTableId, OpenMode.ForRead) as ViewTable;
						// Any failure while opening the table leaves the result false.
						bExists = viewTable.Has(sViewName);
					}
					catch { }
					finally { trans.Commit(); }
				}
			}
			return bExists;
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static bool ClearViews()
		{
			Database db = HostApplicationServices.WorkingDatabase;
			bool bCleared = false;
			using (DocumentLock doclock = Document.LockDocument())
			{
				using (Transaction trans = db.TransactionManager.StartTransaction())
				{
					try
					{
						// Names containing VIEW_NAME_TAG are collected in a first pass and erased
						// in a second, so the view table is not changed while it is being
						// enumerated.
						StringCollection viewNames = new StringCollection();
						ViewTable viewTable = (ViewTable)trans.GetObject(db.ViewTableId, OpenMode.ForWrite);
						foreach (ObjectId viewId in viewTable)
						{
							ViewTableRecord viewRecord = trans.GetObject(viewId, OpenMode.ForRead) as ViewTableRecord;
							if (viewRecord.Name.Contains("VIEW_NAME_TAG"))
								viewNames.Add(viewRecord.Name);
						}
						foreach (string sViewName in viewNames)
						{
							ViewTableRecord viewRecord = trans.GetObject(viewTable[sViewName], OpenMode.ForWrite) as ViewTableRecord;
							if (viewTable.Has(sViewName))
							{
								if (!viewTable.IsWriteEnabled) viewTable.UpgradeOpen();
								viewRecord.Erase();
							}
						}
						bCleared = true;
					}
					catch { }
					finally { trans.Commit(); }
				}
			}
			return bCleared;
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static bool ClearView(string sDeleteViewName)
		{
			Database db = HostApplicationServices.WorkingDatabase;
			bool bCleared = false;
			using (DocumentLock doclock = Document.LockDocument())
			{
				using (Transaction trans = db.TransactionManager.StartTransaction())
				{
					try
					{
						// Collects the names that contain VIEW_NAME_TAG in the same way as
						// ClearViews.
						StringCollection viewNames = new StringCollection();
						ViewTable viewTable = (ViewTable)trans.GetObject(db.ViewTableId, OpenMode.ForWrite);
						foreach (ObjectId viewId in viewTable)
						{
							ViewTableRecord viewRecord = trans.GetObject(viewId, OpenMode.ForRead) as ViewTableRecord;
							if (viewRecord.Name.Contains("VIEW_NAME_TAG"))
								viewNames.Add(viewRecord.Name);
						}
						foreach (string sViewName in viewNames)
						{
							ViewTableRecord viewRecord = trans.GetObject(viewTable[sViewName], OpenMode.ForWrite) as ViewTableRecord;
							if (viewTable.Has(sDeleteViewName))
							{
								if (!viewTable.IsWriteEnabled) viewTable.UpgradeOpen();
								viewRecord.Erase();
							}
						}
						bCleared = true;
					}
					catch { }
					finally { trans.Commit(); }
				}
			}
			return bCleared;
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static bool EraseView(string sViewName)
		{
			Database db = HostApplicationServices.WorkingDatabase;
			bool bErased = false;
			using (DocumentLock doclock = Document.LockDocument())
			{
				using (Transaction trans = db.TransactionManager.StartTransaction())
				{
					try
					{
						ViewTable viewTable = trans.GetObject(db.ViewTableId, OpenMode.ForRead) as ViewTable;
						if (viewTable.Has(sViewName))
						{
							viewTable.UpgradeOpen();
							ViewTableRecord viewRecord = trans.GetObject(viewTable[sViewName], OpenMode.ForWrite) as ViewTableRecord;
							viewRecord.Erase();
						}
						// The result is true whenever no exception occurred, so a name that is not
						// present also counts as erased.
						bErased = true;
					}
					catch { }
					finally { trans.Commit(); }
				}
			}
			return bErased;
		}
	}
}
