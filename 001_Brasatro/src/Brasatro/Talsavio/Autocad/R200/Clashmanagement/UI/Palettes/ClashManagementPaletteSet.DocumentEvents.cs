/*
 * Keeps the clash viewer, the configuration editor and the active model name in step with
 * AutoCAD's documents by handling document, database, palette and application events.
 * ConfigureDocumentEvents first detaches its handlers from each named drawing and from the
 * application, and then reattaches them when adding, so repeated calls do not stack duplicate
 * subscriptions. Saving is handled in two steps: OnDatabaseBeginSave marks the viewer as saving
 * and subscribes OnDatabaseSaveComplete, which commits and then unsubscribes itself. Switching
 * documents adds a one-shot DocumentActivated handler that updates the model name, and the idle
 * handlers remove themselves once their work is done or no longer applies.
 */
using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Events;
using Brasatro.Talsavio.CMSGlobal.Configuration;
using Brasatro.Talsavio.CMSGlobal.Controls;
using Brasatro.Talsavio.CMSGlobal.Controls.ViewModels;
using Brasatro.Talsavio.CMSGlobal.Interface.Plugins;
using Brasatro.Talsavio.CMSGlobal.Interface.Plugins.Events;
using Brasatro.Talsavio.Licensing.CMSClashlicensing;
using Brasatro.Talsavio.Licensing.Licensevalidation;
using ClashEditor;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using ModelCollection = Brasatro.Talsavio.CMSGlobal.ClashReports.ModelCollection;
using Palette = Autodesk.AutoCAD.Windows.Palette;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Palettes
{
   public partial class ClashManagementPaletteSet : cmsBasePalette, IDisposable
   {
      /// <summary>
      /// Subscribes SaveComplete on the active document's database rather than the sender's, once
      /// per save; OnDatabaseSaveComplete removes that subscription, so each save adds and removes
      /// exactly one handler.
      /// </summary>
      private void OnDatabaseBeginSave(object sender, DatabaseIOEventArgs e)
      {
         // Set before the try, so the flag is raised even when the xref cleanup below throws and
         // the exception is swallowed.
         clashViewerControl.IsSaving = true;
         MyCommands.ActiveDocument.Database.SaveComplete += OnDatabaseSaveComplete;

         try
         {
            // Only the plain save commands trigger cleanup; for example, SAVEAS has a different
            // CommandInProgress value and leaves xrefs and the viewport mode untouched.
            if ((MyCommands.ActiveDocument.CommandInProgress == "QSAVE") ||
                (MyCommands.ActiveDocument.CommandInProgress == "SAVE"))
            {
               if (ClashPluginHelper.AttachedXrefs != null)
               {
                  if (ClashPluginHelper.AttachedXrefs[Xrefs.Document.Name] != null)
                  {
                     Xrefs.DetachTemporaryXrefs();
                     Xrefs.UnloadXrefs();
                  }
               }

               // The stored record goes through Convert.ToBoolean, so a null record counts as
               // false. Text other than true or false throws, and the empty catch swallows it.
               if (Convert.ToBoolean(NamedObjectStorage.GetRecord("CMANSOLACTREMOVEXREFS")))
               {
                  ClashPluginHelper.SetViewportMode(false, true);
               }
            }
         }
         catch
         {
         }
      }

      /// <summary>
      /// Commits first, then re-runs the license check only for evaluation or invalid licenses, and
      /// finally detaches itself so that the next BeginSave can subscribe it again without doubling
      /// it.
      /// </summary>
      private void OnDatabaseSaveComplete(object sender, DatabaseIOEventArgs e)
      {
         Commit();

         if (InitializeLicense.IsEvaluationLicense || !InitializeLicense.IsLicenseValid)
         {
            solteFen_plugin.CheckLicenseStatus();
         }

         MyCommands.ActiveDocument.Database.SaveComplete -= OnDatabaseSaveComplete;
      }

      private void OnDocumentToBeDeactivated(object sender, DocumentCollectionEventArgs e)
      {
         // Adds a one-shot handler so that the model name is refreshed after the next document
         // becomes active; OnDocumentActivated2 removes itself when it runs.
         Application.DocumentManager.DocumentActivated += OnDocumentActivated2;
         _DocumentToBeDestroyed(false);
      }

      private void OnDocumentActivated2(object sender, DocumentCollectionEventArgs e)
      {
         Application.DocumentManager.DocumentActivated -=
            OnDocumentActivated2;

         // Unnamed drawings are skipped because their default names start with "drawing" (for
         // example "Drawing1.dwg"), and ToLower makes the test case-insensitive.
         if ((MyCommands.ActiveDocument == null) || MyCommands.ActiveDocument.Name.ToLower().StartsWith("drawing"))
         {
            return;
         }

         // The model name is the file name with its extension, so "C:\\proj\\A.dwg" becomes
         // "A.dwg". It is written only when it differs.
         if (Models.ActiveModelName != Path.GetFileName(MyCommands.ActiveDocument.Name))
         {
            Models.ActiveModelName = Path.GetFileName(MyCommands.ActiveDocument.Name);
         }
      }


      /// <summary>
      /// Subscribed when events are turned off. On each idle tick it waits until the palette is
      /// hidden, then resets the viewport mode for a named drawing. The finally block unsubscribes
      /// it, so it runs once even if SetViewportMode throws.
      /// </summary>
      private void OnIdleRefreshModel(object sender, EventArgs e)
      {
         try
         {
            if (!Visible)
            {
               try
               {
                  if (MyCommands.ActiveDocument.IsNamedDrawing)
                  {
                     ClashPluginHelper.SetViewportMode(false, true);
                  }
               }
               catch
               {
               }
               finally
               {
                  Application.Idle -= OnIdleRefreshModel;
               }
            }
         }
         catch
         {
         }
      }

      [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
      private void OnDocumentActivatedSafe(object sender,
         DocumentCollectionEventArgs e)
      {
         // Does the same work as OnDocumentActivated2 but is not removed by its own code; it
         // detaches the one-shot OnDocumentActivated2 so the update does not run twice.
         Application.DocumentManager.DocumentActivated -=
            OnDocumentActivated2;

         if ((MyCommands.ActiveDocument == null) || MyCommands.ActiveDocument.Name.ToLower().StartsWith("drawing"))
         {
            return;
         }

         if (Models.ActiveModelName != Path.GetFileName(MyCommands.ActiveDocument.Name))
         {
            Models.ActiveModelName = Path.GetFileName(MyCommands.ActiveDocument.Name);
         }
      }

      private void UnhookDocumentToBeDeactivated(object sender,
         DocumentCollectionEventArgs e)
      {
         Application.DocumentManager.DocumentToBeDeactivated -= OnDocumentToBeDeactivated;
      }

      private void OnDisposingPalette(object sender, EventArgs e)
      {
         IsDisposing = true;
      }

      private void OnPaletteActivated(object sender,
         PaletteActivatedEventArgs e)
      {
         // The activated tab is recorded before any sync, so ActiveTab is current even when the
         // sync below throws.
         ActiveTab = e.Activated;

         if (e.Activated.Name == "ConfigurationEditor")
         {
            try
            {
               if (Configuration.FileName == clashViewerControl.ConfigurationFile)
               {
                  clashViewerControl.Configuration.FileName = Configuration.FileName;
               }
            }
            catch
            {
            }
         }
         else if (e.Activated.Name == clashViewerControl.PaletteName)
         {
            try
            {
               // The editor's view model is rebuilt only when it points at a different
               // configuration file than the shared Configuration. The active model name is pushed
               // on every activation of the viewer tab.
               if (Configuration.FileName != configurationEditor.FileName)
               {
                  configurationEditor.DataContext =
                     new ConfigurationDefaultViewModel(Configuration, Path.GetFileName(MyCommands.ActiveDocument.Name));
               }

               configurationEditor.ActiveModelName = Path.GetFileName(MyCommands.ActiveDocument.Name);
            }
            catch
            {
            }
         }

         // A value of 1 in this system variable re-shows the palette set with its current
         // visibility; any other value leaves the layout alone.
         if (Convert.ToInt32(
                Application.GetSystemVariable("MANSOLOPTIONPANELAUTOSHOWDOCKED")) == 1)
         {
            ShowPaletteSet(Visible);
         }
      }

      private void HandleClashViewerSelection(object sender,
         ClashViewerEventArgs e)
      {
      }

      private void HandleClashViewerRefresh(object sender,
         ClashViewerEventArgs e)
      {
      }

      private void HandleClashViewerUpdate(object sender,
         ClashViewerEventArgs e)
      {
      }

      private void OnModelNameRefresh(object sender, EventArgs e)
      {
         // Assumes an active document exists; with none, the Name access throws, because there is
         // no guard here.
         if (Models.ActiveModelName != Path.GetFileName(MyCommands.ActiveDocument.Name))
         {
            Models.ActiveModelName = Path.GetFileName(MyCommands.ActiveDocument.Name);
         }
      }

      /// <summary>
      /// Removing before adding keeps the method idempotent, because removing a handler that was
      /// never added is a no-op in C#. Calling with true twice therefore leaves one subscription
      /// per drawing. Calling with false leaves everything detached and tears down the tagger.
      /// </summary>
      internal void ConfigureDocumentEvents(bool addevents = true)
      {
         try
         {
            // Only documents that are open at the time of the call are covered; a drawing opened
            // later gets no handlers until the method runs again.
            foreach (Document CurrentDrawing in Application.DocumentManager)
            {
               if (CurrentDrawing == null)
               {
                  continue;
               }

               if (CurrentDrawing.Name.ToLower().StartsWith("drawing"))
               {
                  continue;
               }

               CurrentDrawing.EndDwgOpen -= OnDrawingOpened;
               CurrentDrawing.BeginDocumentClose -= OnDocumentBeginClose;
               CurrentDrawing.Database.BeginSave -= OnDatabaseBeginSave;
               CurrentDrawing.CommandWillStart -= OnCommandWillStart;
               CurrentDrawing.CloseWillStart -= OnModelCollectionChanged;
               CurrentDrawing.BeginDocumentClose -= OnDocumentBeginClose2;
               CurrentDrawing.Database.DatabaseToBeDestroyed -= OnDatabaseToBeDestroyed;
            }
         }
         catch
         {
         }

         try
         {
            Application.DocumentManager.DocumentDestroyed -=
               OnDocumentDestroyed;
            Application.QuitWillStart -= MarkClosing;
            Application.BeginQuit -= OnApplicationClosing;
            Application.Idle -= OnIdleRefreshModel;
         }
         catch
         {
         }

         // The enable path loads plugins, creates the tagger, hooks the application-level events
         // and then hooks the per-drawing events, each step in its own try so that one failure
         // does not stop the rest.
         if (addevents)
         {
            if (InitializeLicense.CheckIfFeatureIsValid(ApplicationFeatures.RibbonTabControl, true))
            {
               LoadcmsPlugins(PluginLoadType.EnableEnvironment);
            }

            try
            {
               // Creates the tagger only once, while the active drawing is named; teardown sets it
               // back to null so that a later enable recreates it.
               if (
                  ((MyCommands.ActiveDocument.IsNamedDrawing) &&
                   (MyCommands.ClashTagger == null)))
               {
                  MyCommands.ClashTagger = new TagClashes();
               }
            }
            catch
            {
            }

            try
            {
               if ((MyCommands.ActiveDocument != null))
               {
                  if (MyCommands.ActiveDocument.IsNamedDrawing)
                  {
                     // Application-level handlers are added only when the active drawing is named,
                     // while the removal above always runs.
                     Application.DocumentManager.DocumentDestroyed +=
                        OnDocumentDestroyed;
                     Application.QuitWillStart += MarkClosing;
                     Application.BeginQuit += OnApplicationClosing;
                  }
               }
            }
            catch
            {
            }

            try
            {
               foreach (Document CurrentDrawing in Application.DocumentManager)
               {
                  if (CurrentDrawing == null)
                  {
                     continue;
                  }

                  if (CurrentDrawing.Name.ToLower().StartsWith("drawing"))
                  {
                     continue;
                  }

                  CurrentDrawing.EndDwgOpen += OnDrawingOpened;
                  CurrentDrawing.BeginDocumentClose += OnDocumentBeginClose;
                  // BeginSave is the only per-drawing handler gated by a feature check, so without
                  // EnableUpdateProject saves skip the xref cleanup and the commit.
                  if (InitializeLicense.CheckIfFeatureIsValid(ApplicationFeatures.EnableUpdateProject, true))
                  {
                     CurrentDrawing.Database.BeginSave += OnDatabaseBeginSave;
                  }

                  CurrentDrawing.CommandWillStart += OnCommandWillStart;
                  CurrentDrawing.CloseWillStart += OnModelCollectionChanged;
                  CurrentDrawing.BeginDocumentClose +=
                     OnDocumentBeginClose2;
                  CurrentDrawing.Database.DatabaseToBeDestroyed += OnDatabaseToBeDestroyed;
               }
            }
            catch
            {
            }
         }
         else
         {
            if (InitializeLicense.CheckIfFeatureIsValid(ApplicationFeatures.RibbonTabControl, true))
            {
               LoadcmsPlugins(PluginLoadType.DisableEnvironment);
            }

            if (Directory.Exists(solteFen_plugin.BundleFolder + "\\Startup Plugins"))
            {
               if (Directory.GetFiles(solteFen_plugin.BundleFolder + "\\Startup Plugins",
                      "*.dll").Length > 0)
               {
                  var Res = InitializeLicense.CheckIfFeatureIsValid(
                     ApplicationFeatures.RibbonTabControl, true);
               }
            }

            // Detaches the viewer's property-change handler only on the disable path; the enable
            // path does not reattach it.
            clashViewerControl.PropertyChanged -= OnViewPropertyChanged;
            if ((MyCommands.ActiveDocument != null))
            {
               if (MyCommands.ActiveDocument.IsNamedDrawing)
               {
                  // The idle handler finishes the viewport reset once the palette is hidden; this
                  // call resets the mode immediately with a different second argument.
                  Application.Idle += OnIdleRefreshModel;
                  ClashPluginHelper.SetViewportMode(false, false);
               }
            }

            // The flags are cleared first, then the overrule is disabled before the tagger is
            // disposed and set to null. If the tagger is already null, the exception is swallowed
            // after the flags are reset.
            try
            {
               ToggleGlyphs = false;
               ClashIsolated = false;
               SingleViewport = false;
               MyCommands.ClashTagger.DimmingOverrule.EnableOverrule(false, false);
               MyCommands.ClashTagger.Dispose();
               MyCommands.ClashTagger = null;
            }
            catch
            {
            }
         }
      }

      /// <summary>
      /// Mirrors the palette's Visible state onto the ribbon tabs of enabled AutoCAD plugins. It
      /// stays subscribed while plugins exist and unsubscribes when the list is null, when it is
      /// empty, or after any exception.
      /// </summary>
      private void OnIdleUpdateRibbonTabs(object sender, EventArgs e)
      {
         try
         {
            if (InstalledPlugins != null)
            {
               if (InstalledPlugins.Count > 0)
               {
               }
               else
               {
                  Application.Idle -= OnIdleUpdateRibbonTabs;
                  return;
               }
            }
            else
            {
               Application.Idle -= OnIdleUpdateRibbonTabs;
               return;
            }

            foreach (ClashPluginObject Plugin in InstalledPlugins)
            {
               // Only enabled plugins for HostApplication.AutoCAD are affected.
               if (Plugin.HostApplication != HostApplication.AutoCAD)
               {
                  continue;
               }

               if (Plugin.IsEnabled != true)
               {
                  continue;
               }

               if (Plugin.ClashPluginType == ClashPluginType.Feature)
               {
                  // Assigned only when the value differs, so repeated idle ticks do not rewrite an
                  // unchanged tab visibility.
                  if (Plugin.ClashFeaturePlugin.IsRibbonTabVisible != Visible)
                  {
                     Plugin.ClashFeaturePlugin.IsRibbonTabVisible = Visible;
                  }
               }
               else if (Plugin.ClashPluginType == ClashPluginType.DocumentManagement)
               {
                  if (Plugin.ClashDocMgtPlugin.IsRibbonTabVisible != Visible)
                  {
                     Plugin.ClashDocMgtPlugin.IsRibbonTabVisible = Visible;
                  }
               }
            }
         }
         catch
         {
            Application.Idle -= OnIdleUpdateRibbonTabs;
         }
      }

      private void OnDocMgtRibbonEnabled(object sender, PluginEventArgs e)
      {
         IClashFeature Plugin = (IClashFeature)sender;
      }

      private void OnDocMgtRibbonDisabled(
         object sender, PluginEventArgs e)
      {
         IClashFeature Plugin = (IClashFeature)sender;
      }

      private void OnFeatureRibbonEnabled(object sender, PluginEventArgs e)
      {
      }

      private void OnFeatureRibbonDisabled(
         object sender, PluginEventArgs e)
      {
         IClashFeature Plugin = (IClashFeature)sender;
      }
   }
}
