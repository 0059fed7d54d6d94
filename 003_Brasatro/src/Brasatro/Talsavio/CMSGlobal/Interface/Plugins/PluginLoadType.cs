namespace Brasatro.Talsavio.CMSGlobal.Interface.Plugins
{
    /// <summary>
    /// Categories of actions plugin could execute    
    /// </summary>
    public enum PluginLoadType
    {
        /// <summary>
        /// Explicit values keep the action codes stable when stored or compared as numbers.
        /// </summary>
        Refresh = 0,
        EnableEnvironment = 1,
        DisableEnvironment = 2,
        Configure = 3,
        SelectedTestChanged = 4
        
    }
}
