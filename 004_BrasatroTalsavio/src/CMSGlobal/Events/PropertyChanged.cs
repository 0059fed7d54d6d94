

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
        /// Written as hex 0x10, which is decimal 16. That value shares no bits with the other
        /// flags.
        /// </summary>
        DrawingFormatChanged = 0x10
    }

}
