/*
 * Fits the current view to a rectangle given in world coordinates. Most methods build a matrix
 * from the view's direction, target and twist, carry the rectangle into display coordinates, and
 * write the resulting centre, width and height back through Editor.SetCurrentView. SetView uses
 * the overload of SetViewInFrustrum that takes a view. ScaleView and Zoom also fall back to the
 * stored drawing extents, keep the window's width-to-height ratio, and apply a scale factor.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface
{
	public static partial class View
	{
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		private static void SetViewInFrustrum(Editor ed, Point3d ptLowLeft, Point3d ptUpRight)
		{
			// The corners' X and Y are used as display coordinates with no transform. Example:
			// corners (0, 0) and (10, 6) give centre (5, 3), height 6 and width 10.
			ViewTableRecord view = ed.GetCurrentView();
			Point2d ptLowLeft2D = new Point2d(ptLowLeft.X, ptLowLeft.Y);
			Point2d ptUpRight2D = new Point2d(ptUpRight.X, ptUpRight.Y);
			view.CenterPoint = ptLowLeft2D + ((ptUpRight2D - ptLowLeft2D) / 2.0);
			view.Height = ptUpRight2D.Y - ptLowLeft2D.Y;
			view.Width = ptUpRight2D.X - ptLowLeft2D.X;
			ed.SetCurrentView(view);				
		}

		// function has subtle differences to 'SetViewInFrustrum'
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		private static void SetViewInFrustrum(
			ViewTableRecord view, Point3d ptLowLeft, Point3d ptUpRight)
		{
			Editor ed = Document.Editor;
			// The display-to-world matrix is built from PlaneToWorld, then the target shift, then
			// the twist, and is inverted so the world corners land in display coordinates. The
			// view passed in is changed and applied, so changes the caller already made to it are
			// kept, such as SetView's new Target.
			Matrix3d mat = Matrix3d.PlaneToWorld(view.ViewDirection);
			mat = Matrix3d.Displacement(view.Target - Point3d.Origin) * mat;
			mat = Matrix3d.Rotation(-view.ViewTwist, view.ViewDirection, view.Target) * mat;
			mat = mat.Inverse();
			Point3d ptLowLeft1 = ptLowLeft.TransformBy(mat);
			Point3d ptUpRight1 = ptUpRight.TransformBy(mat);
			Point2d ptLowLeft2D = new Point2d(ptLowLeft1.X, ptLowLeft1.Y);
			Point2d ptUpRight2D = new Point2d(ptUpRight1.X, ptUpRight1.Y);

			view.CenterPoint = ptLowLeft2D + ((ptUpRight2D - ptLowLeft2D) / 2.0);
			view.Height = ptUpRight2D.Y - ptLowLeft2D.Y;
			view.Width = ptUpRight2D.X - ptLowLeft2D.X;
			ed.SetCurrentView(view);
		}

		/// <summary>
		/// Calculate Minimum and Maximum Point from a drawing
		/// Encapsulate in a region
		/// Create a zoom command by adjusting bounds
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static void ScaleView(
			Point3d pMin, Point3d pMax, Point3d pCenter, double dFactor)
		{
			// All-zero pMin and pMax mean "use the drawing extents". Model extents are used in
			// tile mode, paper extents in a layout when CVPORT is 1 (paper space), and model
			// extents otherwise. A non-zero pCenter overrides both points with a box the size of
			// the current view.
			Database db;
			int iCurrentViewport;
			ViewTableRecord view;
			Extents3d ext;
			Matrix3d matWCS2DCS, matDCS2WCS;
			double  dWinRat, dViewHigth, dViewWidth;
			Point2d pCenter2;

			db = Document.Database;
			Editor ed = Document.Editor;
			iCurrentViewport = Convert.ToInt32(
				Application.GetSystemVariable("CVPORT"));
			// 30/11/2016 - ed dictates current doc
			view = ed.GetCurrentView();

			if (db.TileMode)
			{
				if (pMin.Equals(new Point3d()) && pMax.Equals(new Point3d()))
				{
					pMin = db.Extmin;
					pMax = db.Extmax;
				}
			}
			else
			{
				if (iCurrentViewport == 1)
				{
					if (pMin.Equals(new Point3d()) && pMax.Equals(new Point3d()))
					{
						pMin = db.Pextmin;
						pMax = db.Pextmax;
					}
				}
				else
				{
					if (pMin.Equals(new Point3d()) && pMax.Equals(new Point3d()))
					{
						pMin = db.Extmin;
						pMax = db.Extmax;
					}
				}
			} 

			using (DocumentLock doclock = Document.LockDocument())
			{
				using (Transaction trans = db.TransactionManager.StartTransaction())
				{
					{
						// The matrix built here is display-to-world. matDCS2WCS, its inverse, maps
						// world points into display coordinates.
						matWCS2DCS = Matrix3d.PlaneToWorld(view.ViewDirection);
						matWCS2DCS = Matrix3d.Displacement(view.Target - Point3d.Origin) * matWCS2DCS;
						matWCS2DCS = Matrix3d.Rotation(-view.ViewTwist, view.ViewDirection, view.Target) * matWCS2DCS;
						if(pCenter.DistanceTo(Point3d.Origin) != 0)
						{
							pMin = new Point3d(pCenter.X - (view.Width/2),pCenter.Y - (view.Height/2), 0);
							pMax = new Point3d((view.Width/2) + pCenter.X, (view.Height/2) + pCenter.Y, 0);
						}
						// A temporary line between the two points gives a box with sorted corners,
						// whatever order the points come in: (10, 5, 0) and (2, 8, 0) give (2, 5,
						// 0) to (10, 8, 0).
						using (Autodesk.AutoCAD.DatabaseServices.Line tmp = new Autodesk.AutoCAD.DatabaseServices.Line(pMin, pMax))
						{
							ext = new Extents3d(tmp.Bounds.Value.MinPoint, tmp.Bounds.Value.MaxPoint);
						}
						// dWinRat is the current window's width divided by its height, and the new
						// window keeps it.
						dWinRat = view.Width / view.Height;
						matDCS2WCS = matWCS2DCS.Inverse();
						ext.TransformBy(matDCS2WCS);
						// When a centre is given, the window keeps its current size and only
						// moves. When dFactor is zero, the centre is first mapped into display
						// coordinates; otherwise its X and Y are used as given.
						if (pCenter.DistanceTo(Point3d.Origin) != 0)
						{
							dViewWidth = view.Width;
							dViewHigth = view.Height;
							if (dFactor == 0) pCenter = pCenter.TransformBy(matDCS2WCS);
							pCenter2 = new Point2d(pCenter.X, pCenter.Y);

						}
						else
						{
							{
								dViewWidth = ext.MaxPoint.X - ext.MinPoint.X ;
								dViewHigth = ext.MaxPoint.Y - ext.MinPoint.Y ;
								pCenter2 = new Point2d
									(((ext.MaxPoint.X) + (ext.MinPoint.X)) * 0.5, 
									(ext.MaxPoint.Y + ext.MinPoint.Y) * 0.5);
							}
						}
						// Only the height is raised to match the ratio. For a 200 by 100 window
						// (ratio 2) and a 300 by 100 box, 300 exceeds 100 × 2, so the height
						// becomes 150 and the box fits at ratio 2.
						if (dViewWidth > (dViewHigth * dWinRat)) dViewHigth = (dViewWidth / dWinRat);

						// dFactor scales both sides, so 1.1 leaves a 10 percent margin. Zero keeps
						// the current width and height, so only the centre changes.
						if (dFactor != 0)
						{
							view.Height = (dViewHigth) * dFactor;
							view.Width = (dViewWidth) * dFactor;
						}

						view.CenterPoint = pCenter2;
						view.ViewDirection = view.ViewDirection;
						Document.Editor.SetCurrentView(view);
					}
					trans.Commit();
				}
			}
		}

		#region zoomToExtents
		/// <summary>
		/// /Summary
		/// This method resembles ZoomExtents - method does a View Zoom to the
		/// extents of the drawing, or to the Paper Limits area in Model 
		/// and layouts respectively if the drawing is unnamed or if named 
		/// the extents of the drawing - the xRef attach only are inclusive 
		/// thus not to the zoom function.
		/// /Summary
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		public static void Zoom(
			Point3d pMin, Point3d pMax, Point3d pCenter, double dFactor)
		{
			// Follows the same steps as ScaleView, except the current view is read inside the
			// document lock and transaction.
			Database db;
			int iCurrentViewport;
			ViewTableRecord view;
			Extents3d ext;
			Matrix3d matWCS2DCS, matDCS2WCS;
			double  dWinRat, dViewHigth, dViewWidth;
			Point2d pCenter2;

			db = Document.Database;
			// 30/11/2016 - use document.editor which the view is linked to
			iCurrentViewport = Convert.ToInt32(
				Application.GetSystemVariable("CVPORT"));

			if (db.TileMode)
			{
				if (pMin.Equals(new Point3d()) && pMax.Equals(new Point3d()))
				{
					pMin = db.Extmin;
					pMax = db.Extmax;
				}
			}
			else
			{
				if (iCurrentViewport == 1)
				{
					if (pMin.Equals(new Point3d()) && pMax.Equals(new Point3d()))
					{
						pMin = db.Pextmin;
						pMax = db.Pextmax;
					}
				}
				else
				{
					if (pMin.Equals(new Point3d()) && pMax.Equals(new Point3d()))
					{
						pMin = db.Extmin;
						pMax = db.Extmax;
					}
				}
			}

			// Get the extents of the current space (no xrefs)
			
			using (DocumentLock doclock = Document.LockDocument())
			{
				using (Transaction trans = db.TransactionManager.StartTransaction())
				{
					// Get the current view
					view = Document.Editor.GetCurrentView();
					{
						matWCS2DCS = Matrix3d.PlaneToWorld(view.ViewDirection);
						matWCS2DCS = Matrix3d.Displacement(view.Target - Point3d.Origin) * matWCS2DCS;
						matWCS2DCS = Matrix3d.Rotation(-view.ViewTwist, view.ViewDirection, view.Target) * matWCS2DCS;
						if (pCenter.DistanceTo(Point3d.Origin) != 0)
						{
							pMin = new Point3d(pCenter.X - (view.Width / 2), pCenter.Y - (view.Height / 2), 0);
							pMax = new Point3d((view.Width / 2) + pCenter.X, (view.Height / 2) + pCenter.Y, 0);
						}
						using (Autodesk.AutoCAD.DatabaseServices.Line tmp = new Autodesk.AutoCAD.DatabaseServices.Line(pMin, pMax))
						{
							ext = new Extents3d(tmp.Bounds.Value.MinPoint, tmp.Bounds.Value.MaxPoint);
						}
						dWinRat = view.Width / view.Height;
						matDCS2WCS = matWCS2DCS.Inverse();
						ext.TransformBy(matDCS2WCS);

						if (pCenter.DistanceTo(Point3d.Origin) != 0)
						{
							dViewWidth = view.Width;
							dViewHigth = view.Height;
							if (dFactor == 0) pCenter = pCenter.TransformBy(matDCS2WCS);
							pCenter2 = new Point2d(pCenter.X, pCenter.Y);
						}
						else
						{
							dViewWidth = ext.MaxPoint.X - ext.MinPoint.X;
							dViewHigth = ext.MaxPoint.Y - ext.MinPoint.Y;
							pCenter2 = new Point2d
								(((ext.MaxPoint.X) + (ext.MinPoint.X)) * 0.5,
								(ext.MaxPoint.Y + ext.MinPoint.Y) * 0.5);
						}
						// As in ScaleView, only the height grows to reach the window's
						// width-to-height ratio.
						if (dViewWidth > (dViewHigth * dWinRat)) dViewHigth = (dViewWidth / dWinRat);


						if (dFactor != 0)
						{
							view.Height = (dViewHigth) * dFactor;
							view.Width = (dViewWidth) * dFactor;
						}


						// With dFactor zero, only the centre is written, so the window keeps the
						// size of the current view.
						view.CenterPoint = pCenter2;
						Document.Editor.SetCurrentView(view);
					}
					trans.Commit();
				}
			}
		}
		#endregion
	}
}
