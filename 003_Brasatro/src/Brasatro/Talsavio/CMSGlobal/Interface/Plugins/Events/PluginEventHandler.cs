/*
 * Declares callback signatures for plugin, plugin-control and config-control events, each pairing
 * a sender with its matching args type.
 */
namespace Brasatro.Talsavio.CMSGlobal.Interface.Plugins.Events
{
    public delegate void PluginEventHandler(object sender, PluginEventArgs e);
    public delegate void PluginControlEventHandler(object sender, PluginControlEventArgs e);
    public delegate void ConfigControlEventHandler(object sender, ConfigControlEventArgs e);

}
