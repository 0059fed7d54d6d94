/*
 * Declares the library's event delegate types, each pairing a sender with its own event-args type.
 * Ten of the thirteen take an object sender. Those for clash results view models, comments and
 * model collections take a typed sender.
 */
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.CMSGlobal.Controls.ViewModels;



namespace Brasatro.Talsavio.CMSGlobal.Events
{
    public delegate void ReportViewerEventhandler(object sender, ReportViewerEventArgs e);
    public delegate void DataObjectEventhandler(object sender, DataObjectEventArgs e);
    /// <summary>
    /// This has the same signature as DataObjectEventhandler, so one handler method fits both, but
    /// the two delegate types cannot be assigned to each other.
    /// </summary>
    public delegate void DataObjectCollectionEventhandler(object sender, DataObjectEventArgs e);
    public delegate void ClashConfigEventHandler(object sender, ClashConfigEventArgs e);
    public delegate void ClashObjectsEventhandler(object sender, ClashObjectsEventArgs e);
    public delegate void ClashResultsCollectionEventhandler(object sender, ClashResultsCollectionEventArgs e);
    public delegate void ClashResultsViewModelEventhandler(ClashResultsViewModel sender, ClashResultsViewModelEventArgs e);
    public delegate void ClashPropertyEventhandler(object sender, ClashPropertyEventArgs e);
    public delegate void ClashCommentsEventhandler(Comments sender, ClashCommentsEventArgs e);
    public delegate void ModelCollectionEventHandler(ModelCollection sender, ModelCollectionEventArgs e);
    public delegate void AutoUpdateEventHandler(object sender, AutoUpdateEventArgs e);
    public delegate void ControlEventHandler(object sender, ControlEventArgs e);
    public delegate void ReportingEventEventhandler(object sender, ReportingEventArgs e);
}
