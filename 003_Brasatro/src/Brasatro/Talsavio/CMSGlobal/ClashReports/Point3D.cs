/*
 * Stores a mutable point as three double coordinates and renders it as labelled text with seven
 * decimal places per axis.
 */
namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    /// <summary>
    /// As a struct, a default instance has all three coordinates at zero, and assigning it to
    /// another variable copies the values.
    /// </summary>
    public struct Point3D
    {
        private double _x;
        private double _y;
        private double _z;

        public double X
        {
            set
            {
                _x = value;
            }
            get
            {
                return _x;
            }
        }

        public double Y
        {
            set
            {
                _y = value;
            }
            get
            {
                return _y;
            }
        }

        public double Z
        {
            set
            {
                _z = value;
            }
            get
            {
                return _z;
            }
        }

        public override string ToString()
        {
            string pointString;
            try
            {
                // F7 uses the current culture, so 1.5 prints as 1.5000000 or 1,5000000 depending
                // on locale.
                pointString = "X: " + X.ToString("F7") + ", Y: " +
                              Y.ToString("F7") + ", Z: " + Z.ToString("F7");
            }
            catch
            {
                // If formatting throws, the type name from the base ToString is returned instead.
                pointString = base.ToString();
            }

            return pointString;
        }
    }
}
