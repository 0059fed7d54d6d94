using System.Windows;
using Autodesk.AutoCAD.Interop;

using Autodesk.AutoCAD.DatabaseServices;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.CMSGlobal.Common;
using Brasatro.Talsavio.CMSGlobal.Clash.Classes;
using Brasatro.Talsavio.CMSGlobal.Clash.ReportManagement;
using Brasatro.Talsavio.CMSGlobal.Controls.ViewModels;
using Brasatro.Talsavio.CMSGlobal.Controls.Models;

using global::cmsgContextHelp.Util;
using global::cmsgClashLibrary.CommandFunctions;
namespace Brasatro.Talsavio.CMSGlobal.Events
{
    /// <summary>
    /// Change flags meant to be combined bitwise. None (0) means nothing changed.
    /// </summary>
    public enum PropertyChanged
    {
        None = 0,
        LayersChanged = 0x01,
        ReportConfigurationChanged = 0x02,
        DisciplineDefinitionChanged = 0x04,
        ColorChanged = 0x08,
        /// <summary>
        /// Written as hex 0x16, which is decimal 22. That value shares bits with LayersChanged and
        /// ColorChanged.
        /// </summary>
        DrawingFormatChanged = 0x16
    }

}
