namespace Brasatro.Talsavio.CMSGlobal.Library.Defaults
{
    /// <summary>
    /// Where the configuration picker finds its configurations, and the one chosen, for this session.
    /// </summary>
    public static class Settings
    {
        public static string ConfigurationLocation { get; set; }
        public static string SelectedConfigurationName { get; set; }
    }
}
