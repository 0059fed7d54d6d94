using System;
using System.Collections.Generic;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.CMSGlobal.Controls;
using Brasatro.Talsavio.CMSGlobal.Interface.Autocad;
using Brasatro.Talsavio.CMSGlobal.Interface.Plugins;
using Brasatro.Talsavio.CMSGlobal.Interface.Plugins.Events;
using Brasatro.Talsavio.CMSGlobal.Windows;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Palettes
{
    public partial class ClashManagementPaletteSet : cmsBasePalette, IDisposable
    {
        /// <summary>
        /// The palette's start: the first call builds its content (the tab list, the models, whose change of active model
        /// refreshes the clashes, the clash viewer and the configuration editor); every call shows it.
        /// </summary>
        public void ShowPalette()
        {
            if (paletteSets == null)
            {
                paletteSets = new List<IPaletteSet>();
                // The first model is the placeholder that LoadConfiguration makes active before the drawing, so a new
                // configuration refreshes the clashes.
                modelCollection = new ModelCollection { new ClashTestCollection { ActiveModelName = StringConstants.PlaceHolderClashModel } };
                modelCollection.OnModelLoaded += OnModelCollectionLoaded;
                AddPalette(new ClashPaletteGui(Configuration, MyCommands.ActiveDocument.Name));
                AddPalette(new ConfigurationEditor());
            }
            Visible = true;
        }

        /// <summary>
        /// The ribbon's show-palette toggle starts the palette the same way.
        /// </summary>
        public void cmsInitializeAddin()
        {
            ShowPalette();
        }

        internal static void _ShowAddinConfigWindow()
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(new AddinConfig(solteFen_plugin.BundleFolder + "/Plugins", InstalledPlugins));
        }

        /// <summary>
        /// Forgets the view saved with each result, so the next selection zooms to it again.
        /// </summary>
        internal void ResetClashViews()
        {
            if (CurrentResults == null) return;
            foreach (ClashResult result in CurrentResults)
            {
                result.View = null;
            }
        }

        /// <summary>
        /// Shows or hides the clash markers and the hover tooltip of the current model's clashes.
        /// </summary>
        private void SetClashViewerVisibility(bool bVisible)
        {
            MyCommands.ClashTagger.ClashViewerEnabled = bVisible;
        }

        private void CturnONCurrentModelClashView(bool bVisible)
        {
            SetClashViewerVisibility(bVisible);
        }

        private void ShowPaletteSet(bool bVisible)
        {
            Visible = bVisible;
        }

        // A plug-in asks for the current model's clash results or for the configuration.
        private void OnFeatureReportsRequested(object sender, PluginEventArgs e)
        {
            ((IClashFeature)sender).ClashesInModel = CurrentResults;
        }

        private void OnFeatureConfigurationRequested(object sender, PluginEventArgs e)
        {
            ((IClashFeature)sender).ConfigurationSettings = Configuration;
        }

        private void OnDocReportsRequested(object sender, PluginEventArgs e)
        {
            ((IClashDocMgt)sender).ClashResults = CurrentResults;
        }

        private void OnDocConfigurationRequested(object sender, PluginEventArgs e)
        {
            ((IClashDocMgt)sender).Configuration = Configuration;
        }
    }
}
