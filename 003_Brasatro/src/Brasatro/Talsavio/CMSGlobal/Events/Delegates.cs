namespace Brasatro.Talsavio.CMSGlobal.Events
{
    /// <summary>
    /// Delegate for handling Clash Properties Events
    /// </summary>
    /// <param name="sender">The calling Object</param>
    /// <param name="e">A Event argurment of type ClashPropertiesEventArgs</param>
    public delegate void ClashPropertiesEventhandler(object sender, ClashPropertiesEventArgs e);

    /// <summary>
    /// Delegate for handling Clash Coment Events
    /// </summary>
    /// <param name="sender">The calling Object</param>
    /// <param name="e">A Event argurment of type ClashCommentEventArgs</param>
    public delegate void ClashCommentEventhandler(Brasatro.Talsavio.CMSGlobal.ClashReports.Comment sender, ClashCommentEventArgs e);

    /// <summary>
    /// Delegate for handling Clash Member Events
    /// </summary>
    /// <param name="sender">The calling Object</param>
    /// <param name="e">A Event argurment of type ClashMemberEventArgs</param>
    public delegate void ClashMemberEventhandler(object sender, ClashMemberEventArgs e);
}
