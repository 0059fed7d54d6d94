/*
 * Hosts the WPF clash viewer or configuration editor inside this AutoCAD palette set and reacts to
 * the viewer's xref and data-context events. AddPalette registers a control only once per palette
 * name, wraps it in an ElementHost, binds palette-set state into a viewer, wires the viewer's
 * events to handlers of this class and adds the palette. The xref handlers attach, detach or check
 * each listed external reference and report the outcome through the viewer's
 * ClashTestViewModel.IsXrefLoaded. When the viewer's data context changes, the drawing's stored
 * settings and selection indexes are restored from NamedObjectStorage, or, when there is no usable
 * model, the tagger is disposed and the selection is reset. The handlers share clashViewerControl,
 * awaitingNamedDrawing and MyCommands.ClashTagger, so the viewer must be added before its events
 * can fire.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Forms.Integration;
using Autodesk.AutoCAD.ApplicationServices.Core;
using ClashEditor;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Palettes
{
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Windows;
    using CMSGlobal.ClashReports;
    using CMSGlobal.Controls;
    using CMSGlobal.Controls.ViewModels;
    using CMSGlobal.Events;
    using CMSGlobal.Exceptions;
    using CMSGlobal.Interface;
    using CMSGlobal.Interface.Autocad;
    using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
    using Control = System.Windows.Forms.Control;
    using Exception = Autodesk.AutoCAD.Runtime.Exception;

    public partial class ClashManagementPaletteSet : cmsBasePalette, IDisposable
    {
        /// <summary>
        /// Adds the palette.
        /// </summary>
        /// <param name="iClashViewerControl">The interface clash viewer control.</param>
        public void AddPalette(IPaletteSet iClashViewerControl)
        {
            try
            {
                // Names are compared case-insensitively, so "Clash" and "CLASH" count as the same
                // palette; a match skips all setup and leaves paletteSets unchanged.
                var nameExists = false;
                foreach (var t in paletteSets)
                {
                    if (t.PaletteName.ToLower() != iClashViewerControl.PaletteName.ToLower()) continue;
                    nameExists = true;
                    break;
                }

                if (!nameExists)
                {
                    PaletteActivated += OnPaletteActivated;
                    // Holds the control most recently added, whether viewer or editor; the type
                    // tests below decide which events get wired.
                    activeViewerState = iClashViewerControl;
                    // The ElementHost places the WPF control inside the WinForms palette, filling
                    // it with a 5-pixel padding and keeping the palette set's minimum size.
                    _ClashViewerHost = new ElementHost
                    {
                        Padding = new System.Windows.Forms.Padding(5, 5, 5, 5),
                        Dock = System.Windows.Forms.DockStyle.Fill,
                        MinimumSize = MinimumSize
                    };

                    if (activeViewerState is ClashPaletteGui)
                    {
                        clashViewerControl = (ClashPaletteGui) activeViewerState;
                        clashViewerControl.VerticalAlignment = VerticalAlignment.Stretch;
                        clashViewerControl.HorizontalAlignment = HorizontalAlignment.Stretch;
                        try
                        {
                            // Each property gets a binding whose Source is the palette set's
                            // current value, and most are followed by a direct assignment of that
                            // value. The model-name binding uses only the file name, while the
                            // direct assignment uses the full document name. Both read
                            // MdiActiveDocument, so with no open drawing the exception ends in the
                            // catch below.
                            activeModelNameBinding = new Binding("ActiveModelName(cs)")
                                {
                                    Source = System.IO.Path.GetFileName(Application.DocumentManager.MdiActiveDocument.Name)
                                };
                            clashViewerControl.SetBinding(ClashPaletteGui.ActiveModelNameProperty, activeModelNameBinding);
                            clashViewerControl.ActiveModelName = Application.DocumentManager.MdiActiveDocument.Name;
                            configurationBinding = new Binding("Configuration(cs)")
                                {
                                    Source = Configuration
                                };
                            clashViewerControl.SetBinding(ClashPaletteGui.ConfigurationProperty, configurationBinding);
                            configurationFileBinding = new Binding("ConfigurationFile(cs)")
                                {
                                    Source = ConfigurationFile
                                };
                            clashViewerControl.SetBinding(ClashPaletteGui.ConfigurationFileProperty, configurationFileBinding);
                            clashViewerControl.ConfigurationFile = ConfigurationFile;
                            selectedClashTestIndexBinding = new Binding("SelectedClashTestIndex(cs)")
                                {
                                    Source = SelectedClashTestIndex
                                };
                            clashViewerControl.SetBinding(ClashPaletteGui.SelectedClashTestIndexProperty, selectedClashTestIndexBinding);
                            clashViewerControl.SelectedClashTestIndex = SelectedClashTestIndex;
                            selectedClashIndexBinding = new Binding("SelectedClashIndex(cs)")
                                {
                                    Source = SelectedClashResultIndex
                                };
                            clashViewerControl.SetBinding(ClashPaletteGui.SelectedClashIndexProperty, selectedClashIndexBinding);
                            clashViewerControl.SelectedClashResultIndex = SelectedClashResultIndex;
                        }
                        catch(System.Exception e)
                        {
                            // A failure here skips only the remaining bindings; event wiring and
                            // InitializeData still run.
                            Console.WriteLine(e.Message);
                        }
                        clashViewerControl.DataContextChanged += OnClashViewerDataContextChanged;
                        clashViewerControl.OnVisibilityChanged += OnControlVisibilityChanged;
                        clashViewerControl.OnControlLoaded += OnViewerControlLoaded;
                        clashViewerControl.OnControlUnLoaded += OnViewerControlUnloaded;
                        clashViewerControl.OnClashOpenComplete += OnClashDataLoaded;
                        clashViewerControl.OnClashTestUnloaded += OnControlClashTestUnloaded;
                        clashViewerControl.OnSelectedClashResultChanged += OnSelectedResultChanged;
                        clashViewerControl.OnIsolateClashChanged += OnClashHighlightChanged;
                        clashViewerControl.OnViewToggleChanged += OnSingleViewportToggled;
                        clashViewerControl.OnToggleGlyphsChanged += OnGlyphsToggled;
                        clashViewerControl.OnPurgeClashesClicked += OnPurgeRequested;
                        clashViewerControl.OnResolveClashesClicked += OnSaveClashResults;
                        clashViewerControl.OnSelectConfigurationClicked += OnSelectConfigurationRequested;
                        clashViewerControl.OnViewResetClicked += OnZoomToClash;
                        clashViewerControl.OnStatusChanged += OnClashResultsChanged;
                        clashViewerControl.OnClashCommentDeleted += OnCommentDeleted;
                        clashViewerControl.OnClashCommentEdited += OnCommentEdited;
                        clashViewerControl.OnClashMemberSelected += CnewCoordinateHandler;
                        clashViewerControl.OnClashMemberUnselected += CcurrentCoordinateHandler;
                        clashViewerControl.OnClashReportFolderChanged += OnReportFolderChanged;
                        clashViewerControl.OnMouseOverClashTest += OnClashTestMouseOver;
                        clashViewerControl.OnMouseLeaveClashTest += OnClashTestMouseLeave;
                        clashViewerControl.OnClashConfigurationChanged += OnConfigurationChanged;
                        clashViewerControl.OnAreaChanged += OnClashAreaChanged;
                        clashViewerControl.OnSelectedClashTestChanged += OnClashTestSelected;
                        clashViewerControl.OnXrefLoadChanged += OnXrefLoadChanged;
                        clashViewerControl.OnXrefRequestLoadStatus += OnXrefRequestLoadStatus;
                        // The viewport sizes set in the viewer are kept in the drawing and the user settings.
                        clashViewerControl.OnViewportWidthChanged += (s, args) => ClashPluginHelper.HomeController_ViewpointWidthChanged(s, new UI.Events.ClashViewerEventArgs { Value = args.Value });
                        clashViewerControl.OnViewportHeightChanged += (s, args) => ClashPluginHelper.HomeController_ViewpointHeightChanged(s, new UI.Events.ClashViewerEventArgs { Value = args.Value });
                        // The data context is set once every handler listens: its change restores the drawing's palette state.
                        clashViewerControl.InitializeData();
                        // The control becomes the host's child only after InitializeData, once
                        // every handler is attached.
                        _ClashViewerHost.Child = clashViewerControl;
                    }
                    else if (activeViewerState is ConfigurationEditor)
                    {
                        // The editor is wired to configuration and visibility changes only;
                        // clashViewerControl keeps whatever value it had before.
                        configurationEditor = (ConfigurationEditor)activeViewerState;
                        configurationEditor.VerticalAlignment = VerticalAlignment.Stretch;
                        configurationEditor.HorizontalAlignment = HorizontalAlignment.Stretch;
                        configurationEditor.OnClashConfigurationChanged += OnConfigurationChanged;
                        configurationEditor.OnVisibilityChanged += OnControlVisibilityChanged;
                        _ClashViewerHost.Child = configurationEditor;
                    }
                    try
                    {
                        // A failure to add is only logged. The control is still recorded in
                        // paletteSets and given this set, so a later call with the same name is
                        // skipped.
                        Palette p = Add(iClashViewerControl.PaletteName, _ClashViewerHost);
                    }
                    catch (System.Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                    paletteSets.Add(iClashViewerControl);
                    iClashViewerControl.PaletteSet = this;
                }
            }
            catch (System.Exception)
            {
                // Rethrowing with a bare throw keeps the original stack trace.
                throw;
            }
            try
            {
                // This runs outside the name check, so every call reaches it. If no viewer control
                // has been assigned, the exception is swallowed.
                clashViewerControl.PropertyChanged += OnViewPropertyChanged;
            }
            catch{ }
        }

        /// <summary>
        /// Handles the OnXrefRequestLoadStatus event of the clashViewerControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ClashPropertiesEventArgs"/> instance containing the event data.</param>
        private void OnXrefRequestLoadStatus(object sender, ClashPropertiesEventArgs e)
        {
            try
            {
                var loadState = ObjectId.Null;

                // Each entry overwrites IsXrefLoaded, so the last entry that is not skipped
                // decides it. With the active drawing host.dwg and the list [host.dwg, A.dwg,
                // B.dwg], where A exists and B does not, the result is false. An empty list leaves
                // the flag unchanged.
                for (var i = 0; i < e.XrefList.Count; i++)
                {
                    string fileName;
                    // The active drawing itself is skipped. The comparison uses the file name only
                    // and is case-sensitive string equality.
                    if (Path.GetFileName(MyCommands.ActiveDocument.Name) ==
                        Path.GetFileName(e.XrefList[i])) continue;
                    fileName = e.XrefList[i];
                    var result = Interface.Xrefs.CheckXrefExists(fileName);
                    (clashViewerControl.DataContext as ClashTestViewModel).IsXrefLoaded = result;
                }
            }
            catch (System.Exception)
            {
                // Any failure, including a DataContext that is not a ClashTestViewModel, is
                // rethrown to the caller.
                throw;
            }
        }

        /// <summary>
        /// Handles the OnXrefLoadChanged event of the clashViewerControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ClashPropertiesEventArgs"/> instance containing the event data.</param>
        private void OnXrefLoadChanged(object sender, ClashPropertiesEventArgs e)
        {
            // The log goes to xrefLog.txt in the folder named by the "tmp" environment variable.
            // StreamWriter(path) overwrites the file, so it holds only the latest event's
            // messages.
            using (var slog = new StreamWriter(Environment.GetEnvironmentVariable("tmp")+@"\xrefLog.txt"))
            {
                var xrefId = ObjectId.Null;
                var xrefWasLoaded = false;
                var xrefIsNotFound = false;
                var allIsWell = false;

                try
                {
                    // The same event toggles each entry: a reference that CheckXrefExists reports
                    // as absent is attached, and one reported as present is detached.
                    for (var i = 0; i < e.XrefList.Count; i++)
                    {
                        try
                        {
                            var fileName = e.XrefList[i];
                            // The out values for the id and the loaded flag are passed straight to
                            // AttachXref when the reference must be attached.
                            if (!Interface.Xrefs.CheckXrefExists(fileName, out xrefId, out xrefWasLoaded, out xrefIsNotFound))
                            {
                                // The shared AttachedXrefs collection is created lazily, keyed by
                                // the current document's name, before the first attach.
                                if (ClashPluginHelper.AttachedXrefs == null)
                                    ClashPluginHelper.AttachedXrefs =
                                        new Interface.Objects.XrefCollection(Interface.Xrefs.Document.Name);
                                Interface.Xrefs.AttachXref(fileName, xrefWasLoaded, xrefId);
                                allIsWell = true;
                            }
                            else
                            {
                                Interface.Xrefs.DetachXref(fileName);
                                allIsWell = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exception here is the AutoCAD runtime exception alias. It derives
                            // from System.Exception, so it must be caught first. A failing entry
                            // is logged, the loop moves on and allIsWell keeps its previous value.
                            slog.WriteLine("FileName:" + ex.Message);
                        }
                        catch (System.Exception ex)
                        {
                            slog.WriteLine("Here in C#:" + ex.Message);
                        }
                    }
                    // The view is regenerated once after all entries. IsXrefLoaded then reflects
                    // only the last entry: [A absent, B present] attaches A, detaches B and gives
                    // false. An empty list gives false.
                    Interface.View.Regen();
                    (clashViewerControl.DataContext as ClashTestViewModel).IsXrefLoaded = allIsWell;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Clears the cross-document flag.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ClashPropertiesEventArgs"/> instance containing the event data.</param>
        private void OnCrossDocumentClosed(object sender, ClashPropertiesEventArgs e)
        {
            try
            {
                // Only this flag is reset; nothing else is torn down here.
                isCrossDocumentEnabled = false;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles the DataContextChanged event of the clashViewerControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnClashViewerDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                try
                {
                    // Any pending idle attach from an earlier context change is removed first.
                    // Removing a handler that was never added does nothing.
                    Application.Idle -= AttachXrefsOnIdle;
                }
                catch{ }
                // Settings are restored only when a view model exists and its ActiveModel,
                // lowercased, does not contain "data"; otherwise the reset branch runs. A null
                // ActiveModel throws and is rethrown by the outer catch.
                if (clashViewerControl.DataContextViewModel != null &&
                    !clashViewerControl.DataContextViewModel.ActiveModel.ToLower().Contains("data"))
                {
                    // The xref attach is deferred to the Idle event, and only while a named
                    // drawing is awaited and the active document is named.
                    if (awaitingNamedDrawing)
                    {
                        if (MyCommands.ActiveDocument.IsNamedDrawing)
                        {
                            Application.Idle += AttachXrefsOnIdle;
                        }
                    }
                    // One tagger is shared through MyCommands. It is created on demand here and
                    // disposed in the reset branch.
                    if (MyCommands.ClashTagger == null)
                        MyCommands.ClashTagger = new Interface.TagClashes();
                    try
                    {
                        if (awaitingNamedDrawing)
                        {
                            if (MyCommands.ActiveDocument.IsNamedDrawing)
                            {
                                // Removing before adding keeps a single subscription, even though
                                // the block above may already have added the handler.
                                Application.Idle -= AttachXrefsOnIdle;
                                Application.Idle += AttachXrefsOnIdle;
                            }
                        }
                        // Defaults when a record is missing: glyphs on, isolation off, single
                        // viewport off, xref auto-load off.
                        clashViewerControl.AutoloadXrefs = AutoLoadXrefs;
                        // Each record is read twice, once to test it for null and once to convert
                        // it. The glyph toggle comes from the EnableClickAndDrag record and
                        // isolation comes from "DIMASSOC". All reads share one try, so an
                        // exception on any read leaves the later settings at their previous
                        // values.
                        ToggleGlyphs = NamedObjectStorage.GetRecord(SettingsKeys.EnableClickAndDrag) != null
                                ? Convert.ToBoolean(NamedObjectStorage.GetRecord(SettingsKeys.EnableClickAndDrag))
                                : true;
                        EnableClashIsolation = NamedObjectStorage.GetRecord("DIMASSOC") != null
                                ? Convert.ToBoolean(NamedObjectStorage.GetRecord("DIMASSOC"))
                                : false;
                        if(EnableClashIsolation)
                        {
                            // The temporary-isolation record is read only when isolation is
                            // enabled; otherwise ClashIsolated is forced off.
                            ClashIsolated = NamedObjectStorage.GetRecord("DisableClashIsolationTemporarily") != null
                                ? Convert.ToBoolean(NamedObjectStorage.GetRecord("DisableClashIsolationTemporarily"))
                                : false;
                        }
                        else
                        {
                            ClashIsolated = false;
                        }
                        SingleViewport = NamedObjectStorage.GetRecord("SingleViewport") != null
                                ? Convert.ToBoolean(NamedObjectStorage.GetRecord("SingleViewport"))
                                : false;
                    }
                    catch (Exception)
                    {}
                    catch (System.Exception){}

                    try
                    {
                        // Convert.ToInt32(null) returns 0, so the nullable always has a value. A
                        // missing record gives 0, a stored -1 becomes 0, and a stored 4 stays 4.
                        int? selectedTestIndex = Convert.ToInt32(NamedObjectStorage.GetRecord("SelectedClashTestIndex"));
                        SelectedClashTestIndex = !selectedTestIndex.HasValue || selectedTestIndex.Value==-1 ? 0: selectedTestIndex.Value;

                        int? selectedResultIndex = Convert.ToInt32(NamedObjectStorage.GetRecord("SelectedClashResultIndex"));
                        // The result index is normalized the same way. A non-numeric record
                        // throws, the exception is swallowed, and the test index already set is
                        // kept.
                        SelectedClashResultIndex = selectedResultIndex.HasValue && selectedResultIndex.Value != -1 ? selectedResultIndex.Value : 0;
                        // A missing filter record maps to the FilterStatus value 0.
                        SelectedFilterStatus = (FilterStatus) (NamedObjectStorage.GetRecord("SelectedFilterStatus") == null ? 0 : Convert.ToInt32(NamedObjectStorage.GetRecord("SelectedFilterStatus")));
                    }
                    catch
                    {}
                    // The flag is cleared after the first restore, even when the drawing was not
                    // named and no idle attach was scheduled.
                    if (awaitingNamedDrawing) awaitingNamedDrawing = false;
                }
                else
                {
                    // Reset branch: the tagger is disposed and released, isolation is switched
                    // off, and -1 marks that no test or result is selected.
                    if (MyCommands.ClashTagger != null)
                    {
                        MyCommands.ClashTagger.Dispose();
                        MyCommands.ClashTagger = null;
                    }
                    ClashPluginHelper.SetClashIsolation(false, true);
                    SelectedClashTestIndex = -1;
                    SelectedClashResultIndex = -1;
                    SelectedFilterStatus = FilterStatus.None;
                }
                try
                {
                    // The view is regenerated after either branch. A ClashProcessingException with
                    // PermanentlyDisable turns off EnableClashIsolation on the plugin's palette;
                    // otherwise TemporarilyDisableIsolation is set to false.
                    Interface.View.Regen();
                }
                catch (ClashProcessingException ex)
                {
                    if(ex.PermanentlyDisable)
                        solteFen_plugin.ClashPalette.EnableClashIsolation = false;
                    else
                        solteFen_plugin.ClashPalette.TemporarilyDisableIsolation = false;
                }
            }
            catch (System.Exception)
            {
                // Any other failure is rethrown with its original stack trace.
                throw;
            }
        }
    }
}
