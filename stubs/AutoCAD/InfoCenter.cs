// Stand-in for AutoCAD's Autodesk.AutoCAD.AcInfoCenterConn: the InfoCenter connection whose palette manager shows balloons.
using Autodesk.Internal.InfoCenter;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    public class InfoCenterManager
    {
        public InfoCenterPaletteManager PaletteManager { get; } = new InfoCenterPaletteManager();
    }
}
