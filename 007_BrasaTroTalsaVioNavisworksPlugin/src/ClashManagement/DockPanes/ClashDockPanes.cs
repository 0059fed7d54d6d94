using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Autodesk.Navisworks.Api.Plugins;
using Brasatro.Talsavio.CMSGlobal.Controls;
using Brasatro.Talsavio.CMSGlobal.Controls.ViewModels;
using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Controls;

namespace Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.DockPanes
{
    /// <summary>
    /// A dock pane showing one of the plug-in's shared WPF controls. The control is static and reused, so
    /// destroying the pane only takes it out of its host.
    /// </summary>
    public abstract class ClashDockPane : DockPanePlugin
    {
        protected abstract UIElement PaneControl { get; }

        public override Control CreateControlPane()
        {
            return new ElementHost { Dock = DockStyle.Fill, Child = PaneControl };
        }

        public override void DestroyControlPane(Control pane)
        {
            ((ElementHost)pane).Child = null;
            pane.Dispose();
        }
    }

    /// <summary>
    /// The review pane: the clash tests with new comments, handed on each time the pane is shown, and the ribbon's
    /// handler that attaches Apply's write-back once, however the pane was opened.
    /// </summary>
    [Plugin("Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Palettes.Review", "JALNOLIX")]
    [DockPanePlugin(300, 400)]
    public class Review : ClashDockPane
    {
        protected override UIElement PaneControl
        {
            get
            {
                cmsNWRibbon.ReviewClash ??= new ReviewClashUpdates();
                cmsNWRibbon.ReviewClash.OnReviewPaneVisibilityOn -= ReviewClash_OnReviewPaneVisibilityOn;
                cmsNWRibbon.ReviewClash.OnReviewPaneVisibilityOn += ReviewClash_OnReviewPaneVisibilityOn;
                cmsNWRibbon.ReviewClash.OnReviewPaneVisibilityOn -= cmsNWRibbon.ReviewClash_OnReviewPaneVisibilityOn;
                cmsNWRibbon.ReviewClash.OnReviewPaneVisibilityOn += cmsNWRibbon.ReviewClash_OnReviewPaneVisibilityOn;
                return cmsNWRibbon.ReviewClash;
            }
        }

        private static void ReviewClash_OnReviewPaneVisibilityOn(object sender, ReportViewerEventArgs e)
        {
            // In the free edition the pane is left empty, as after a model load.
            cmsNWRibbon.ReviewClash.DataContext = null;
            if (!cmsNWRibbon.IsFreeEdition)
                cmsNWRibbon.ReviewClash.DataContext = new ClashResultsUpdatedViewModel(cmsNWRibbon.TestsToUpdate);
        }
    }

    /// <summary>
    /// The configuration pane: the editor whose view model the Configure button sets.
    /// </summary>
    [Plugin("Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Palettes.Configure", "JALNOLIX")]
    [DockPanePlugin(300, 400)]
    public class Configure : ClashDockPane
    {
        protected override UIElement PaneControl => cmsNWRibbon.ReviewConfig ??= new ConfigurationEditor();
    }
}
