// Stand-in for AutoCAD's Autodesk.AutoCAD.Colors: index and true colours, transparency.
using System;
using System.Linq;

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByLayer = 0xC0, ByColor = 0xC2, ByAci = 0xC3 }
    public enum TransparencyMethod { ByLayer = 0, ByAlpha = 2 }

    public struct EntityColor
    {
        internal EntityColor(ColorMethod method, short index, byte r, byte g, byte b) { ColorMethod = method; ColorIndex = index; Red = r; Green = g; Blue = b; }
        internal ColorMethod ColorMethod { get; }
        internal short ColorIndex { get; }
        internal byte Red { get; }
        internal byte Green { get; }
        internal byte Blue { get; }
    }

    public sealed class Color
    {
        // Index colours 1-9 as RGB; a true colour's index is the nearest of these.
        private static readonly byte[][] Aci = { new byte[] { 255, 0, 0 }, new byte[] { 255, 255, 0 }, new byte[] { 0, 255, 0 }, new byte[] { 0, 255, 255 }, new byte[] { 0, 0, 255 }, new byte[] { 255, 0, 255 }, new byte[] { 255, 255, 255 }, new byte[] { 128, 128, 128 }, new byte[] { 192, 192, 192 } };
        public Color() : this(new EntityColor(ColorMethod.ByLayer, 256, 0, 0, 0)) { }
        private Color(EntityColor c) { EntityColor = c; }
        public EntityColor EntityColor { get; }
        public short ColorIndex => EntityColor.ColorIndex;

        public static Color FromRgb(byte red, byte green, byte blue)
        {
            int best = Enumerable.Range(0, Aci.Length).OrderBy(i => Sq(Aci[i][0] - red) + Sq(Aci[i][1] - green) + Sq(Aci[i][2] - blue)).First();
            return new Color(new EntityColor(ColorMethod.ByColor, (short)(best + 1), red, green, blue));
        }

        internal static Color FromColorIndex(ColorMethod method, short index)
        {
            // Only indexes 1 to 9 carry RGB here, so any other index, such as 256, reads as 0,0,0,
            // and FromRgb picks its index from those nine alone; AutoCAD's palette gives RGB for
            // all 255 index colours.
            byte[] rgb = index >= 1 && index <= Aci.Length ? Aci[index - 1] : new byte[3];
            return new Color(new EntityColor(method, index, rgb[0], rgb[1], rgb[2]));
        }

        private static int Sq(int v) => v * v;
        public override string ToString() => EntityColor.ColorMethod == ColorMethod.ByColor ? $"{EntityColor.Red},{EntityColor.Green},{EntityColor.Blue}" : ColorIndex.ToString();
    }

    public struct Transparency
    {
        public Transparency(byte alpha) { Alpha = alpha; TransparencyMethod = TransparencyMethod.ByAlpha; }
        public Transparency(TransparencyMethod method) { Alpha = 255; TransparencyMethod = method; }
        internal byte Alpha { get; }
        internal TransparencyMethod TransparencyMethod { get; }
    }
}
