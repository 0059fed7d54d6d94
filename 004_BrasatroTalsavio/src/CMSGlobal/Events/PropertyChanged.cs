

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
