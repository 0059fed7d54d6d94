using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Events;

namespace ClashEditor {
    /// <summary>
    /// Each handler follows the (sender, args) pattern. The argument types come from the UI.Events
    /// namespace.
    /// </summary>
    internal delegate void ClashEventHandler(object sender, ResultEventArgs e);

    internal delegate void XrefEventHandler(object sender, RequestFailedEventArgs e);

    internal delegate void ModelEventHandler(object sender, StatusEventArgs e);

    internal delegate void ViewEventHandler(object sender, MenuFolderEventArgs e);
}

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Events {
    public delegate void ClashViewerEventhandler(object sender, ClashViewerEventArgs e);
}
