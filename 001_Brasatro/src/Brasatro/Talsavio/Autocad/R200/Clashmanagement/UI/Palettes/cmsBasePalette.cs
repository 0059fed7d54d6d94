using System;
using Autodesk.AutoCAD.Windows;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Palettes
{
    /// <summary>
    /// The AutoCAD palette set the add-in's palettes derive from: a name, the command that shows it and its tool id.
    /// </summary>
    public class cmsBasePalette : PaletteSet
    {
        public cmsBasePalette(string name, string cmd, Guid toolId)
            : base(name, cmd, toolId)
        {
        }
    }
}
