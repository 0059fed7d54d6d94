// Stand-in for AutoCAD's Autodesk.AutoCAD.Windows: a window and a palette set that keeps its palettes, visibility and state.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

#pragma warning disable CS0067 // PaletteSetClosed: raised by the user's close button, which this stand-in has not

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum PaletteSetStyles { ShowPropertiesMenu = 2, ShowAutoHideButton = 4, ShowCloseButton = 8 }

    public class Window
    {
        public enum State { Normal = 0, Minimized = 1, Maximized = 2, Hidden = 3 }
        private bool visible;
        private State state = State.Normal;
        /// <summary>
        /// Only stores the flag and shows nothing on screen, whereas AutoCAD shows or hides the
        /// window.
        /// </summary>
        public virtual bool Visible { get => visible; set => visible = value; }
        public virtual State WindowState { get => state; set => state = value; }
    }

    public class Palette
    {
        internal Palette(string name, Control control, PaletteSet set) { Name = name; Control = control; PaletteSet = set; }
        public string Name { get; set; }
        internal Control Control { get; }
        public PaletteSet PaletteSet { get; }
    }

    public delegate void PaletteActivatedEventHandler(object sender, PaletteActivatedEventArgs e);
    public class PaletteActivatedEventArgs : EventArgs
    {
        internal PaletteActivatedEventArgs(Palette activated, Palette deactivated) { Activated = activated; Deactivated = deactivated; }
        public Palette Activated { get; }
        public Palette Deactivated { get; }
    }

    public class PaletteSetMoveEventArgs : EventArgs { }
    public class PaletteSetStateEventArgs : EventArgs { }
    public class PaletteSetSizeEventArgs : EventArgs { }
    public class PaletteSetFocusedEventArgs : EventArgs { }

    public class PaletteSet : Window, IDisposable
    {
        private readonly List<Palette> palettes = new List<Palette>();
        private Palette active;

        /// <summary>
        /// Ignores all three arguments, whereas AutoCAD's palette set keeps the name as its title
        /// and uses the tool id for its saved layout.
        /// </summary>
        public PaletteSet(string name, string cmd, Guid toolId) { }
        public PaletteSetStyles Style { get; set; }
        public Icon Icon { get; set; }
        public Size MinimumSize { get; set; }
        public int Count => palettes.Count;
        public Palette this[int index] => palettes[index];

        public event EventHandler PaletteSetClosed;
        public event PaletteActivatedEventHandler PaletteActivated;

        public Palette Add(string name, Control control)
        {
            var p = new Palette(name, control, this);
            palettes.Add(p);
            return p;
        }

        // Brings a palette to the front, as a click on its tab does.
        public void Activate(int index)
        {
            var previous = active;
            active = palettes[index];
            if (previous != active) PaletteActivated?.Invoke(this, new PaletteActivatedEventArgs(active, previous));
        }

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { if (disposing) foreach (var p in palettes) p.Control?.Dispose(); palettes.Clear(); }
    }
}
