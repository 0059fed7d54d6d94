namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface
{
    /// <summary>
    /// ViewDirection enumeration
    /// </summary>
    public enum ViewDirection
    {
        /// <summary>
        /// Top
        /// </summary>
        Top,
        /// <summary>
        /// Bottom
        /// </summary>
        Bottom,
        /// <summary>
        /// Front
        /// </summary>
        Front,
        /// <summary>
        /// Back
        /// </summary>
        Back,
        /// <summary>
        /// Left
        /// </summary>
        Left,
        /// <summary>
        /// Right
        /// </summary>
        Right,
        /// <summary>
        /// Values follow declaration order, so Top is 0 and NwIso is 9. Reordering changes any
        /// stored values.
        /// </summary>
        SeIso,
        SwIso,
        NeIso,
        NwIso,
    }
}
