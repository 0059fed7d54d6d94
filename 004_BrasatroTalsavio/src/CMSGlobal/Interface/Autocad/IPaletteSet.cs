/*
 * Describes a holder of an untyped palette set, with a read-only name and two close methods.
 */
using System;

namespace Brasatro.Talsavio.CMSGlobal.Interface.Autocad
{
    public interface IPaletteSet
    {
        Object PaletteSet {get; set;}
        string PaletteName { get;}
        void Close();
        void ClosePaletteSet();

    }
}
