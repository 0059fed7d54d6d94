/*
 * Tests a point against the entity's axis-aligned bounding box in the working database, inclusive
 * on every face. When the entity has no extents or AutoCAD fails to open it, the AutoCAD exception
 * is caught and the result is false.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface
{
    public static partial class Entities
    {
        /// <summary>
        /// True when the point lies within the entity's geometric extents; an entity without extents holds no point.
        /// </summary>
        public static bool EntExists(Point3d point, ObjectId id)
        {
            try
            {
                // An open-close transaction opens the entity read-only, needs no commit and is
                // closed by the using.
                using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartOpenCloseTransaction())
                {
                    var ext = ((Entity)tr.GetObject(id, OpenMode.ForRead)).GeometricExtents;
                    return point.X >= ext.MinPoint.X && point.X <= ext.MaxPoint.X && point.Y >= ext.MinPoint.Y
                        && point.Y <= ext.MaxPoint.Y && point.Z >= ext.MinPoint.Z && point.Z <= ext.MaxPoint.Z;
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                return false;
            }
        }
    }
}
