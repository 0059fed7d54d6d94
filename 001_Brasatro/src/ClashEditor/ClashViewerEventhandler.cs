using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Events;

namespace ClashEditor {
    /// <summary>
    /// Each handler follows the (sender, args) pattern. The argument types are declared in this
    /// ClashEditor namespace, in solteFen.cs.
    /// </summary>
    internal delegate void ResultEventHandler(object sender, ResultEventArgs e);

    internal delegate void RequestFailedEventHandler(object sender, RequestFailedEventArgs e);

    internal delegate void StatusEventHandler(object sender, StatusEventArgs e);

    internal delegate void MenuFolderEventHandler(object sender, MenuFolderEventArgs e);
}

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Events {
    public delegate void ClashViewerEventhandler(object sender, ClashViewerEventArgs e);
}
