/*
 * Switches the drawing between a single clash-review viewport and the user's own tiled viewports,
 * and moves the current view for clash inspection. SetVports(false, ...) stashes the active
 * viewport records under the name ActiveX00000, adds one full-window viewport and turns the view
 * to an isometric direction through SetClashIsoView, which first saves the current view in
 * viewStart. SetVports(true, ...) renames the stash back to *Active. bClashConfig records which
 * setup is in place. Several steps queue command strings through SendStringToExecute, so they run
 * after the calling code returns.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using a = Autodesk.AutoCAD.ApplicationServices.Application;



namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface
{
	/// <summary>
	/// Summary description for View.
	/// </summary>
	public static partial class View
	{
		internal static CMSGlobal.ClashReports.ClashResult LastClashResult;
		/// <summary>
		/// View put back by SetClashIsoView(true). SetClashIsoView(false) and ZoomToPoint overwrite
		/// it, and it stays null until one of them has run.
		/// </summary>
		private static ViewTableRecord viewStart;
		private static ViewportTableRecord vpr;
		private static ObjectIdCollection nIdCol;
		/// <summary>
		/// bClashConfig becomes true after SetVports builds the clash viewport and false after its
		/// restore branch; IsClashConfigActive reads and writes it directly.
		/// </summary>
		private static bool bClashConfig = false, bNoRegen = false;

		public static bool IsClashConfigActive
		{
			get { return bClashConfig; }
			set { bClashConfig = value; }
		}

		public static Document Document
		{
			get { return MyCommands.ActiveDocument; }
		}

		public static bool DisableRegen
		{
			get { return bNoRegen; }
			set { bNoRegen = value; }
		}

		/// <summary>
		/// This attribute lets the catch blocks of the marked method also receive corrupted-state
		/// exceptions, such as access violations raised in native code, which the runtime otherwise
		/// keeps from managed handlers.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static Matrix3d GetDCSInverse(ViewTableRecord view)
		{
			// The product is Rotation * Displacement * PlaneToWorld, so a display point is lifted
			// off the view plane, moved by the target offset, then turned by minus the twist. The
			// result is the display-to-world matrix, which ZoomToPoint inverts.
			Matrix3d mat = Matrix3d.Rotation(-view.ViewTwist, view.ViewDirection, view.Target);
			mat = mat * Matrix3d.Displacement(view.Target - Point3d.Origin);
			mat = mat * Matrix3d.PlaneToWorld(view.ViewDirection);
			return mat;
		}

		// 28/02/2019 set the view centre to the point on the current image
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static void SetView(Point3d pt3ZoomCenter)
		{
			Vector3d vecAbsDist = new Vector3d();
			Point3d ptLowLeft = new Point3d();
			Point3d ptUpRight = new Point3d();
			try
			{
				// Setting Target to the requested point before the frustum call makes that point
				// the display origin, so the box below comes out centred on it.
				ViewTableRecord pView = Document.Editor.GetCurrentView();

				pView.Target = pt3ZoomCenter;
				// The box is 3000 units square around the point. For a centre of (100, 200, 0) the
				// corners are (-1400, -1300, 0) and (1600, 1700, 0). In a plan view with no twist
				// these map to (-1500, -1500) and (1500, 1500), giving CenterPoint (0, 0) and a
				// width and height of 3000.
				vecAbsDist = new Vector3d(1500, 1500, 0);
				ptLowLeft = pt3ZoomCenter - vecAbsDist;
				ptUpRight = pt3ZoomCenter + vecAbsDist;
				SetViewInFrustrum(pView, ptLowLeft, ptUpRight);
			}
			catch (Autodesk.AutoCAD.Runtime.Exception ex)
			{
				System.Console.WriteLine(ex.ToString());
			}
		}

		// used to disable or enable viewports
		// made it public on 02/01/2017
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static void SetVports(bool bRestoreViewports, bool bRegen)
		{
			Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
			Editor ed = Document.Editor;

			if (!bRestoreViewports)
			{
				using (DocumentLock doclock = Document.LockDocument())
				{
					using (Transaction trans = db.TransactionManager.StartTransaction())
					{
						ViewportTable vpTable = trans.GetObject(db.ViewportTableId, OpenMode.ForWrite)
							as ViewportTable;
						
						// With no *Active record left, the stash is renamed back so there is a
						// configuration to work with. Otherwise an older stash is erased, so only
						// the current configuration ends up under ActiveX00000.
						if (!vpTable.Has("*Active"))
						{
							foreach (ObjectId oVPTRecord1 in vpTable)
							{
								ViewportTableRecord recVPTRecord1 = trans.GetObject(
									oVPTRecord1, OpenMode.ForRead) as ViewportTableRecord;
								if (recVPTRecord1.Name == "ActiveX00000") // 02/01/2017
								{
									recVPTRecord1.UpgradeOpen();
									recVPTRecord1.Name = "*Active"; // 02/01/2017
								}
							}
						}
						else
						{
							foreach (ObjectId oVPTRecord2 in vpTable)
							{
								ViewportTableRecord recVPTRecord2 = trans.GetObject(
									oVPTRecord2, OpenMode.ForRead) as ViewportTableRecord;
								if (recVPTRecord2.Name == "ActiveX00000") // 02/01/2017
								{
									recVPTRecord2.UpgradeOpen();
									recVPTRecord2.Erase();
								}
							}
						}

						// Every record named *Active is renamed, which stashes the whole current
						// configuration. The table then holds no *Active record, and the check
						// below creates a fresh one.
						foreach (ObjectId oVPTRecord3 in vpTable)
						{
							ViewportTableRecord recVPTRecord3 = trans.GetObject(
								oVPTRecord3, OpenMode.ForWrite) as ViewportTableRecord;
							if (recVPTRecord3.Name == "*Active")
							{
								recVPTRecord3.Name = "ActiveX00000";
							}
						}
						// set Active viewport
						if (!vpTable.Has("*Active"))
						{
							// The new record spans the window from (0, 0) to (1, 1) in normalised
							// coordinates and uses the Realistic visual style. The UCS is reset to
							// world after it.
							ViewportTableRecord vpr = new ViewportTableRecord();
							ObjectId oVPAdd = vpTable.Add(vpr);
							trans.AddNewlyCreatedDBObject(vpr, true);
							vpr.Name = "*Active";
							vpr.LowerLeftCorner = new Point2d(0.0, 0.0);
							vpr.UpperRightCorner = new Point2d(1.0, 1.0);
							DBDictionary dict = (DBDictionary)trans.GetObject(
								db.VisualStyleDictionaryId, OpenMode.ForRead);
							vpr.VisualStyleId = dict.GetAt("Realistic");
							Document.Editor.CurrentUserCoordinateSystem = Matrix3d.Identity;
						}

						// The editor shows the table changes only after
						// UpdateTiledViewportsFromDatabase. The iso view is then set inside the
						// same transaction, so viewStart receives the view of the new viewport.
						Document.Editor.UpdateTiledViewportsFromDatabase();
						// added 19/05/2014
						SetClashIsoView(false, bRegen);
						trans.Commit();
					}
				}
				bClashConfig = true;
				return; 
			}

			try
			{
				using (DocumentLock doclock = Document.LockDocument())
				{
					try
					{
						using (Transaction trans = db.TransactionManager.StartTransaction())
						{
							try
							{
								ViewportTable vpTable = trans.GetObject(db.ViewportTableId,
									OpenMode.ForRead) as ViewportTable;
								// Records change only when a stash exists. The stashed records
								// become *Active again and the clash viewport records are erased.
								// With no stash, the transaction is disposed without a commit and
								// the table is left as it was.
								if (vpTable.Has("ActiveX00000"))
								{
									foreach (ObjectId oVPT in vpTable)
									{
										// Each record has its own try block, so a failure on one
										// record does not stop the loop.
										try
										{
											ViewportTableRecord recViewt = trans.GetObject(oVPT,
												OpenMode.ForRead) as ViewportTableRecord;
											if (recViewt.Name == "ActiveX00000")
											{
												recViewt.UpgradeOpen();
												recViewt.Name = "*Active"; // 02/01/2017
											}
											else if (recViewt.Name == "*Active")
											{
												recViewt.UpgradeOpen();
												recViewt.Erase();
											}
										}
										catch {}
									}
									Document.Editor.UpdateTiledViewportsFromDatabase();
									trans.Commit();
								}
							}
							catch { trans.Abort(); } // 02/03/2023
							finally { trans.Dispose(); } // 02/03/2023
						}
					}
					catch {}
				}
				bClashConfig = false;
			}
			catch (Autodesk.AutoCAD.Runtime.Exception se)
			{
				Console.WriteLine(se.ToString());
			}
			catch (System.Exception ke)
			{
				Console.WriteLine(ke.ToString());
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static void SetClashIsoView(bool ResetView, bool bRegen = true)
		{
			try
			{
				Database db = Document.Database;
				Editor ed = Document.Editor;
				ViewTableRecord view;

				// When ResetView is true, the view held in viewStart becomes current again. When
				// it is false, the current view is saved first and then turned to direction (1,
				// -1, 1), the vector SetViewDirection uses for SeIso, with front and back clipping
				// switched off.
				if (ResetView)
				{
					ed.SetCurrentView(viewStart);
				}
				else 
				{
					// save a copy to the current view
					viewStart = ed.GetCurrentView();
					// set the view to iso
					view = ed.GetCurrentView();
					view.SetViewDirection(OrthographicView.NonOrthoView);
					view.ViewDirection = new Vector3d(1, -1, 1);
					view.BackClipEnabled = false;
					view.FrontClipEnabled = false;
					ed.SetCurrentView(view);
					// The extents zoom is queued, so it runs after this method and after any
					// caller's transaction has committed.
					Document.SendStringToExecute("zoom e ", false, false, false);
				}
				// 17/08/2017 regen flag
				if (bRegen)
				{
					try { Regen(); }
					catch (CMSGlobal.Exceptions.ClashProcessingException cpex)
					{
						// A ClashProcessingException from Regen sets one palette switch to false:
						// EnableClashIsolation when PermanentlyDisable is set, otherwise
						// TemporarilyDisableIsolation.
						if (cpex.PermanentlyDisable)
							solteFen_plugin.ClashPalette.EnableClashIsolation = false;
						else solteFen_plugin.ClashPalette.TemporarilyDisableIsolation = false;
					}
				}
			}
			catch (System.Exception se)
			{
				Console.WriteLine(se.ToString());
			}
		}

		// zoom to point function added 2014-01-30
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static void ZoomToPoint(Point3d pt3DZoomCenter)
		{
			// Recentres on the point as seen along the current view direction. The view is also stored in
			// viewStart, so SetClashIsoView(true) comes back here.
			ViewTableRecord view = null;
			Database db = HostApplicationServices.WorkingDatabase;
			Editor ed = Document.Editor;
			viewStart = ed.GetCurrentView();
			view = viewStart;
			// Inverting the display-to-world matrix carries the world point into display
			// coordinates. Its X and Y become the new centre, while direction, target, twist and
			// window size stay unchanged.
			Point3d ptDCS = pt3DZoomCenter.TransformBy(GetDCSInverse(view).Inverse());
			view.CenterPoint = new Point2d(ptDCS.X, ptDCS.Y);
			ed.SetCurrentView(view);
			ed.Regen();
		}

		// regenerate the view
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static void Regen()
		{
			// The string is queued with the document activated first. ClashProcessingException is
			// passed up to the callers, which use it to switch off isolation; any other failure is
			// dropped.
			try { Document.SendStringToExecute("_regenall _*Model ", true, false, false); }
			catch  (CMSGlobal.Exceptions.ClashProcessingException exc) { throw exc; } // 10/05/2017
			catch { /* do nothing */ }
		}
	}
}
