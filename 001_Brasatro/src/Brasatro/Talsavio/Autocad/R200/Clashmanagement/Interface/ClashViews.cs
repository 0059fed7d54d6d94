/*
 * Extends ClashResult with an AutoCAD ViewTableRecord, so a clash result can also carry a view
 * record through the CurrentView property.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Colors = Autodesk.AutoCAD.Colors;
using AcWin = Autodesk.AutoCAD.Windows;
using System.Windows.Media.Animation;
using Brasatro.Talsavio.CMSGlobal.ClashReports;

using Brasatro.Talsavio.CMSGlobal.Exceptions;


namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface
{
    public class ClashViews: ClashResult
    {

        /// <summary>
        /// Null until assigned through CurrentView, because the constructor leaves it unset.
        /// </summary>
        private ViewTableRecord _CurrentView;

        public ViewTableRecord CurrentView
        {
            get { return _CurrentView; }
            set { _CurrentView = value; }
        }

        public ClashViews(): base()
        {

        }
        


    }
}
