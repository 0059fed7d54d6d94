/*
 * Holds the shared state and event handlers that connect a clash-review palette to the active
 * AutoCAD drawing. Per-drawing values such as viewpoint size, isolation, viewport mode, xref
 * offsets and the configuration path are kept as named records through NamedObjectStorage, and
 * most of them are mirrored into the user's Settings, which supply defaults when a drawing has no
 * record yet. InitializeDefaultSettings seeds those records, LoadConfiguration and the export
 * handlers read them, and ReloadXrefState removes them again. Selecting a clash resolves both
 * members, possibly inside xrefs, to ObjectIds, passes them to the dimming overrule through
 * SetMemberObjectIds, then saves the centroid and zooms to or restores a view. Most members log
 * through ExceptionLogger and rethrow, while inner catches absorb failures so that palette and
 * AutoCAD events keep flowing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Events;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Palettes;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.CMSGlobal.Configuration;
using Brasatro.Talsavio.CMSGlobal.Controls;
using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.CMSGlobal.Exceptions;
using Interface = Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface;

namespace ClashEditor
{
    /// <summary>
    /// All fields are static, so their values are shared by every drawing handled in the session
    /// until code here or elsewhere changes them.
    /// </summary>
    internal static class ClashPluginHelper
    {
        #region Fields

        internal static Assembly PluginAssembly;
        private static bool _Opening;
        /// <summary>
        /// Created the first time LoadXrefsForClash has to attach an xref, using the xref
        /// interface's document name. ReloadXrefState only detaches and unloads xrefs when this is
        /// non-null and has an entry for that document name.
        /// </summary>
        internal static Interface.Objects.XrefCollection AttachedXrefs;
        private static Assembly _Assy;
        internal static double ZoomScale = 1d;
        internal static Point3d OriginPointA = Point3d.Origin;
        internal static Point3d OriginPointB = Point3d.Origin;
        internal static bool ForceConfigReload = false;
        internal static bool IsInitialized = false;
        /// <summary>
        /// Passed to ZoomToLocation the first time a selected clash has no stored view, and then
        /// set to false, so only that first zoom in the session gets the true argument.
        /// </summary>
        internal static bool ZoomOnFirstLocate = true;
        /// <summary>
        /// When true, the member-changing and member-changed handlers return at once and leave the
        /// viewport mode and its record untouched.
        /// </summary>
        internal static bool IsClashViewEnabled = false;
        internal static bool IsRefreshPending = false;
        internal static bool IsSelectionChanging = false;
        internal static bool IsIsolationActive = false;
        internal static bool IsXrefBusy = false;
        /// <summary>
        /// -1 means no XDWGFADECTL value has been captured yet. SetClashIsolation captures the live
        /// value once before overwriting it, and no code shown here resets this field, so later
        /// isolate calls keep the first captured value.
        /// </summary>
        internal static int SavedSystemVariable = -1;
        internal static ObjectId FirstClashObjectId = ObjectId.Null;
        internal static ObjectId SecondClashObjectId = ObjectId.Null;
        internal static byte UnsetByteValue = 255;
        #endregion

        #region Properties

        /// <summary>
        /// Set on every command start by acDocManager_CommandWillStart. Each accessor only reads or
        /// writes the backing field, and any exception is logged with the value and rethrown.
        /// </summary>
        internal static bool IsOpening
        {
            get
            {
                try
                {
                    return _Opening;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogError(ex);
                    throw;
                }
            }
            set
            {
                try
                {
                    _Opening = value;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogError(ex, value);
                    throw;
                }
            }
        }

        internal static Assembly Assy
        {
            get
            {
                try
                {
                    return _Assy;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogError(ex);
                    throw;
                }
            }
            set
            {
                try
                {
                    _Assy = value;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogError(ex, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// Drawings whose file name starts with "cms_act_", in any letter case, are never eligible.
        /// For other drawings the configured ModelNameFormat is turned into a regular expression,
        /// and the file name must match it. Any failure while building or testing that pattern,
        /// such as a missing palette, a missing configuration or an invalid pattern, yields false
        /// rather than an exception.
        /// </summary>
        internal static bool IsCurrentFileEligible
        {
            get
            {
                bool eligible = default(bool);
                try
                {
                    // Only the file name is tested, not the folder, so "C:\cms_act_x\model.dwg"
                    // passes this check while "CMS_ACT_model.dwg" returns false.
                    if (Path.GetFileName(MyCommands.ActiveDocument.Name).ToLower().StartsWith("cms_act_"))
                    {
                        return false;
                    }

                    try
                    {
                        ConfigurationSettingsBase glSettings = solteFen_plugin.ClashPalette.Configuration;
                        // GetFields is given the file name before the Discipline and GetArea
                        // lookups below, and they work on the same name.
                        glSettings.GetFields(Path.GetFileName(MyCommands.ActiveDocument.Name));
                        // The placeholders are replaced as plain text and the result is then
                        // treated as regex syntax. For example, format
                        // "<Area>-<DisciplineAbreviation>.*" with area "A1" and code "ST" becomes
                        // the pattern "A1-ST.*".
                        Regex re = new Regex(glSettings.ModelNameFormat.Replace("<Discipline>", glSettings.Discipline(Path.GetFileName(MyCommands.ActiveDocument.Name), DisciplineReturnType.Name)).Replace("<DisciplineAbreviation>", glSettings.Discipline(Path.GetFileName(MyCommands.ActiveDocument.Name), DisciplineReturnType.Code)).Replace("<Area>", glSettings.GetArea(Path.GetFileName(MyCommands.ActiveDocument.Name))));
                        // IsMatch succeeds on a match anywhere in the name unless the format
                        // itself is anchored, so "A1-ST.*" also matches "X_A1-ST.dwg".
                        eligible = re.IsMatch(Path.GetFileName(MyCommands.ActiveDocument.Name));
                    }
                    catch
                    {
                        eligible = false;
                    }

                    return eligible;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogError(ex, eligible);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns only the file-name part of the active document's name. If reading it throws, for
        /// example because there is no active document, the result is an empty string.
        /// </summary>
        internal static string CurrentFileName
        {
            get
            {
                string name = default(string);
                try
                {
                    try
                    {
                        name = Path.GetFileName(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Name);
                    }
                    catch
                    {
                        name = String.Empty;
                    }
                    return name;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogError(ex, name);
                    throw;
                }
            }
        }

        /// <summary>
        /// Unlike IsCurrentFileEligible, this passes the document's full name, including its
        /// folder, to GetArea. "NA" is returned whenever the lookup throws.
        /// </summary>
        internal static string CurrentAreaName
        {
            get
            {
                string s = default(string), r = default(string);
                try
                {
                    try
                    {
                        s = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Name;
                        r = solteFen_plugin.ClashPalette.Configuration.GetArea(s);
                    }
                    catch
                    {
                        r = "NA";
                    }

                    return r;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogError(ex, s, r);
                    throw;
                }
            }
        }

        /// <summary>
        /// Passes the full document name to the configuration's Discipline lookup and asks for the
        /// name form. Like CurrentAreaName, it returns "NA" if the lookup throws.
        /// </summary>
        internal static string CurrentDisciplineName
        {
            get
            {
                string s = default(string), r = default(string);
                try
                {
                    try
                    {
                        s = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Name;
                        r = solteFen_plugin.ClashPalette.Configuration.Discipline(s, DisciplineReturnType.Name);
                    }
                    catch
                    {
                        r = "NA";
                    }

                    return r;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogError(ex, s, r);
                    throw;
                }
            }
        }
        #endregion

        #region Methods
        private static void Models_CollectionChanged(ModelCollection sender, ModelCollectionEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Only raises the palette's moving flag on each move event. Nothing in this class clears
        /// it.
        /// </summary>
        private static void Paletteset_PaletteMoving(Object sender, EventArgs e)
        {
            try
            {
                solteFen_plugin.ClashPalette.IsPaletteMoving = true;
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Isolating forces XDWGFADECTL to 70 after saving the current value once. Un-isolating
        /// restores the saved value, or leaves the variable alone if nothing was ever saved.
        /// Failures in this inner work are printed to the console, not thrown.
        /// </summary>
        internal static void SetClashIsolation(bool isolate, bool SuspendUpdate = false)
        {
            bool IsIsolated = default(bool);
            try
            {
                try
                {
                    if (isolate)
                    {
                        // Example: XDWGFADECTL is 50. Isolate saves 50 and sets 70. Isolating
                        // again keeps 50, because the field is no longer -1. Un-isolating then
                        // writes 50 back.
                        if (SavedSystemVariable == -1)
                        {
                            SavedSystemVariable = Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("XDWGFADECTL"));
                        }

                        Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("XDWGFADECTL", 70);
                    }
                    else if (SavedSystemVariable != -1)
                    {
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("XDWGFADECTL", SavedSystemVariable);
                    }

                    // A missing "IsolateClash" record counts as not isolated. A stored nonzero
                    // value converts to true.
                    IsIsolated = NamedObjectStorage.GetRecord("IsolateClash") != null ? Convert.ToBoolean(NamedObjectStorage.GetRecord("IsolateClash")) : false;
                    // The record and the user setting change only when updates are not suspended
                    // and the stored state differs. This way, repeated calls with the same value
                    // do not save Settings again.
                    if (!SuspendUpdate && IsIsolated != isolate)
                    {
                        // The flag is stored as the integer 1 or 0, which Convert.ToInt32 produces
                        // from true or false.
                        NamedObjectStorage.SetRecord("IsolateClash", Convert.ToInt32(isolate), 90);
                        Settings.Default.IsolateClash = isolate;
                        Settings.Default.Save();
                    }
                }
                catch (System.Exception ex1)
                {
                    Console.WriteLine(ex1.Message);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, isolate, SuspendUpdate, IsIsolated);
                throw;
            }
        }

        /// <summary>
        /// Switches the viewports, except on "cms_act_" drawings, then records the mode in the
        /// drawing and the user Settings unless SuspendUpdate is true. Every failure inside is
        /// swallowed. If SetVports throws, the record and the setting are not updated.
        /// </summary>
        internal static void SetViewportMode(bool singleViewport, bool SuspendUpdate)
        {
            bool isSingleViewport = default(bool);
            try
            {
                try
                {
                    // This is the same file-name prefix test used by IsCurrentFileEligible,
                    // reached here through FileInfo.Name.
                    if (!new FileInfo(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Name).Name.ToLower().StartsWith("cms_act_"))
                    {
                        // SetVports receives the inverse of singleViewport.
                        // "cms_act_" drawings keep their viewports, but the setting is still
                        // recorded.
                        Interface.View.SetVports(!singleViewport, true);
                    }

                    // A missing "SingleViewport" record reads as false. An update is then written
                    // only when the requested mode is true or differs from the stored one.
                    isSingleViewport = NamedObjectStorage.GetRecord("SingleViewport") != null ? Convert.ToBoolean(NamedObjectStorage.GetRecord("SingleViewport")) : false;
                    if (!SuspendUpdate)
                    {
                        if (isSingleViewport != singleViewport)
                        {
                            NamedObjectStorage.SetRecord("SingleViewport", Convert.ToInt32(singleViewport), 90);
                            Settings.Default.SingleViewport = singleViewport;
                            Settings.Default.Save();
                        }
                    }
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, singleViewport, SuspendUpdate, isSingleViewport);
                throw;
            }
        }

        /// <summary>
        /// Calls the palette's ExportConfiguration with true. ExportConfigurationData makes the
        /// same call with false.
        /// </summary>
        public static void ExportConfigurationFile()
        {
            try
            {
                solteFen_plugin.ClashPalette.ExportConfiguration(true);
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Sets the palette's isolation switch directly. No drawing record or user setting is
        /// touched.
        /// </summary>
        public static void SetClashIsolationEnabled(bool enabled)
        {
            try
            {
                solteFen_plugin.ClashPalette.EnableClashIsolation = enabled;
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, enabled);
                throw;
            }
        }

        /// <summary>
        /// Steps, in order: leave single-viewport mode without touching the stored "SingleViewport"
        /// record or setting, reset the palette's saved clash views, clear the interface's views,
        /// then regenerate. A ClashProcessingException from Regen is absorbed by changing isolation
        /// flags; any other exception is logged and rethrown.
        /// </summary>
        public static void ResetClashViews()
        {
            try
            {
                // SuspendUpdate is true, so the drawing record and the user setting keep the mode
                // the user last chose.
                SetViewportMode(false, true);
                solteFen_plugin.ClashPalette.ResetClashViews();
                Interface.View.ClearViews();
                try
                {
                    Interface.View.Regen();
                }
                catch (ClashProcessingException e)
                {
                    // A permanent failure turns clash isolation off. Otherwise
                    // TemporarilyDisableIsolation is set to false, and EnableClashIsolation is
                    // left as it was.
                    if (e.PermanentlyDisable)
                    {
                        solteFen_plugin.ClashPalette.EnableClashIsolation = false;
                    }
                    else
                    {
                        solteFen_plugin.ClashPalette.TemporarilyDisableIsolation = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex);
                throw;
            }
        }

        public static void ExportConfigurationData()
        {
            try
            {
                solteFen_plugin.ClashPalette.ExportConfiguration(false);
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Detaches temporary xrefs and unloads xrefs only when AttachedXrefs is non-null and holds
        /// an entry for the xref interface's document. It then resets the clash views and deletes
        /// the per-drawing records. AttachedXrefs itself is not cleared here.
        /// </summary>
        public static void ReloadXrefState(bool ClearAll = false)
        {
            StringCollection ConfigSettings = default(StringCollection);
            try
            {
                if (AttachedXrefs != null)
                {
                    if (AttachedXrefs[Interface.Xrefs.Document.Name] != null)
                    {
                        Interface.Xrefs.DetachTemporaryXrefs();
                        Interface.Xrefs.UnloadXrefs();
                    }
                }

                ResetClashViews();
                // These seven names are the records InitializeDefaultSettings creates. After
                // removal, the next InitializeDefaultSettings call on an eligible drawing
                // recreates them from the user's Settings and fixed defaults.
                ConfigSettings = new StringCollection();
                ConfigSettings.Add("ViewpointWidth");
                ConfigSettings.Add("ViewpointHeight");
                ConfigSettings.Add("IsolateClash");
                ConfigSettings.Add("SingleViewport");
                ConfigSettings.Add("ViewpointFlip");
                ConfigSettings.Add("XRefHandleOffset");
                ConfigSettings.Add("XRefProcessingX");
                // With ClearAll, "Configuration" is removed too, so the next LoadConfiguration
                // seeds it again from Settings.Default.ConfigurationFile.
                if (ClearAll)
                {
                    ConfigSettings.Add("Configuration");
                    // RefreshClashes runs before RemoveRecords, so it still sees the records as
                    // they were before this reset.
                    solteFen_plugin.ClashPalette.RefreshClashes(true);
                }

                NamedObjectStorage.RemoveRecords(ConfigSettings);
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, ClearAll, ConfigSettings);
                throw;
            }
        }

        /// <summary>
        /// The sender must be a ConfigurationEditor. Any other sender makes the cast throw, and
        /// that exception is logged and rethrown before anything is changed. After the editor's
        /// file is pushed to the palette, the configuration is reloaded and the drawing
        /// regenerated, with the same ClashProcessingException handling as ResetClashViews.
        /// </summary>
        internal static void OnConfigurationEditorChanged(object sender, ClashConfigEventArgs e)
        {
            ConfigurationEditor conf = default(ConfigurationEditor);
            try
            {
                conf = (ConfigurationEditor)sender;
                solteFen_plugin.ClashPalette.ConfigurationFile = conf.FileName;
                // LoadConfiguration loads from the drawing's "Configuration" record, not from the
                // palette's ConfigurationFile set above.
                LoadConfiguration(false);
                try
                {
                    Interface.View.Regen();
                }
                catch (ClashProcessingException e1)
                {
                    if (e1.PermanentlyDisable)
                    {
                        solteFen_plugin.ClashPalette.EnableClashIsolation = false;
                    }
                    else
                    {
                        solteFen_plugin.ClashPalette.TemporarilyDisableIsolation = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e, conf);
                throw;
            }
        }

        /// <summary>
        /// The dialog starts at the drawing's "Configuration" record if one exists, and otherwise
        /// at the user setting. Cancelling changes nothing. A chosen file is always saved to the
        /// user Settings. Only with AllowPreset is it also written to the drawing record and pushed
        /// to the palette.
        /// </summary>
        public static void ShowConfigurationFileDialog(bool AllowPreset)
        {
            OpenFileDialog ConfigFile = default(OpenFileDialog);
            try
            {
                ConfigFile = new OpenFileDialog();
                ConfigFile.FileName = NamedObjectStorage.GetRecord("Configuration") == null ? Settings.Default.ConfigurationFile : NamedObjectStorage.GetRecord("Configuration").ToString();
                ConfigFile.Title = "Select Configuration File";
                // The first filter lists only files named exactly ACT.CMS.config. The second lists
                // any .xml file.
                ConfigFile.Filter = "Clash Management Settings files (*.config)|ACT.CMS.config|XML Configuration Files (*.xml)|*.xml";
                ConfigFile.FilterIndex = 0;
                if (ConfigFile.ShowDialog() == DialogResult.OK)
                {
                    FileInfo FI = new FileInfo(ConfigFile.FileName);
                    Settings.Default.ConfigurationFile = ConfigFile.FileName;
                    Settings.Default.Save();
                    if (AllowPreset)
                    {
                        // Writing the record before LoadConfiguration makes the reload below
                        // compare against the newly chosen path.
                        NamedObjectStorage.SetRecord("Configuration", ConfigFile.FileName, 1);
                        // Failures while updating the palette are swallowed, so the dialog call
                        // still succeeds even after the record and the setting have already
                        // changed.
                        try
                        {
                            if (solteFen_plugin.ClashPalette != null)
                            {
                                solteFen_plugin.ClashPalette.ConfigurationFile = ConfigFile.FileName;
                                if (solteFen_plugin.ClashPalette.ClashViewer != null)
                                {
                                    // LoadConfiguration uses its FileOpened argument only when
                                    // logging an error.
                                    LoadConfiguration(true);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, AllowPreset, ConfigFile);
                throw;
            }
        }

        /// <summary>
        /// Empties the palette's clash test list. No record or setting changes.
        /// </summary>
        private static void ClearConfiguration()
        {
            try
            {
                solteFen_plugin.ClashPalette.ClashTests.Clear();
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Makes sure the drawing has a "Configuration" record, loads that configuration only when
        /// its path differs from the one already loaded, then sets the palette's active model. Any
        /// failure is logged with the drawing's file name and rethrown.
        /// </summary>
        public static void LoadConfiguration(bool FileOpened)
        {
            string FileName = default(string);
            try
            {
                // Convert.ToInt32 turns a missing record into 0 but throws on non-numeric text, so
                // corrupt XRef records make this method fail before any loading.
                Convert.ToInt32(NamedObjectStorage.GetRecord("XRefHandleOffset"));
                int ProcessingX = Convert.ToInt32(NamedObjectStorage.GetRecord("XRefProcessingX"));
                // The name comes from the database's Filename, not the document name used by the
                // other members here.
                FileName = Path.GetFileName(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.Filename);
                // A drawing without a record adopts the current user setting and keeps that path
                // afterwards, even if the user setting later changes.
                if (NamedObjectStorage.GetRecord("Configuration") == null)
                {
                    NamedObjectStorage.SetRecord("Configuration", Settings.Default.ConfigurationFile, 1);
                }

                // This is an ordinal string comparison, so the same file written with different
                // casing or path form still triggers a Load. ForceConfigReload is passed through
                // to Load.
                if (NamedObjectStorage.GetRecord("Configuration").ToString() != solteFen_plugin.ClashPalette.Configuration.FileName)
                {
                    solteFen_plugin.ClashPalette.Configuration.Load(NamedObjectStorage.GetRecord("Configuration").ToString(), ForceConfigReload);
                }

                // ActiveModel is assigned twice, and the drawing's file name is the final value.
                // If Models is empty, Models[0] throws before the second assignment, and the
                // exception is logged and rethrown.
                solteFen_plugin.ClashPalette.ActiveModel = solteFen_plugin.ClashPalette.Models[0].ActiveModelName;
                solteFen_plugin.ClashPalette.ActiveModel = FileName;
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, FileOpened, FileName);
                throw;
            }
        }

        /// <summary>
        /// Refills the dimming overrule's id lists for the selected clash. MemberIDs becomes the
        /// caller's own list object, not a copy. The caller's parent lists are reversed in place,
        /// so after the call they are in reverse order.
        /// </summary>
        public static void SetMemberObjectIds(List<ObjectId> MemberIds, List<ObjectId> Member01ParentIds, List<ObjectId> Member02ParentIds)
        {
            Document Doc = default(Document);
            Database Db = default(Database);
            Editor Ed = default(Editor);
            try
            {
                Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Db = Doc.Database;
                Ed = Doc.Editor;
                // These lists are cleared before the new ones are assigned. If a caller passes the
                // list the overrule already holds as MemberIDs, that list is emptied first.
                MyCommands.ClashTagger.DimmingOverrule.MemberIDs.Clear();
                MyCommands.ClashTagger.DimmingOverrule.Member01ParentIDs.Clear();
                MyCommands.ClashTagger.DimmingOverrule.Member02ParentIDs.Clear();
                MyCommands.ClashTagger.DimmingOverrule.MemberIDs = MemberIds;
                if (Member01ParentIds.Count > 0)
                {
                    // List.Reverse works in place. For example, parents [A, B, C] become [C, B, A]
                    // both here and in the caller's list.
                    Member01ParentIds.Reverse();
                    foreach (var objectId in Member01ParentIds)
                    {
                        ObjectId valueInstance = objectId;
                        MyCommands.ClashTagger.DimmingOverrule.Member01ParentIDs.Add(valueInstance);
                    }
                }

                if (Member02ParentIds.Count > 0)
                {
                    Member02ParentIds.Reverse();
                    foreach (var objectId in Member02ParentIds)
                    {
                        ObjectId valueInstance = objectId;
                        // Second-member parents go to _Member02ParentIds, while first-member
                        // parents go through the Member01ParentIDs property.
                        MyCommands.ClashTagger.DimmingOverrule._Member02ParentIds.Add(valueInstance);
                    }
                }

                // After the loops, both parent properties are replaced by the caller's reversed
                // lists themselves.
                MyCommands.ClashTagger.DimmingOverrule.Member01ParentIDs = Member01ParentIds;
                MyCommands.ClashTagger.DimmingOverrule.Member02ParentIDs = Member02ParentIds;
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, MemberIds, Member01ParentIds, Member02ParentIds, Doc, Db, Ed);
                throw;
            }
        }

        /// <summary>
        /// On an eligible drawing, creates each missing record with a default, and leaves existing
        /// records unchanged. On any other drawing, prompts for a configuration file only when the
        /// user Settings hold none; otherwise it does nothing.
        /// </summary>
        internal static void InitializeDefaultSettings()
        {
            try
            {
                if (IsCurrentFileEligible)
                {
                    if (NamedObjectStorage.GetRecord("ViewpointWidth") == null)
                    {
                        // Width and height come from the user's Settings. The three flags below
                        // default to true.
                        NamedObjectStorage.SetRecord("ViewpointWidth", Settings.Default.ViewpointWidth, 40);
                    }

                    if (NamedObjectStorage.GetRecord("ViewpointHeight") == null)
                    {
                        NamedObjectStorage.SetRecord("ViewpointHeight", Settings.Default.ViewpointHeight, 40);
                    }

                    if (NamedObjectStorage.GetRecord("IsolateClash") == null)
                    {
                        NamedObjectStorage.SetRecord("IsolateClash", true, 290);
                    }

                    if (NamedObjectStorage.GetRecord("SingleViewport") == null)
                    {
                        NamedObjectStorage.SetRecord("SingleViewport", true, 290);
                    }

                    if (NamedObjectStorage.GetRecord("ViewpointFlip") == null)
                    {
                        NamedObjectStorage.SetRecord("ViewpointFlip", true, 290);
                    }

                    if (NamedObjectStorage.GetRecord("XRefHandleOffset") == null)
                    {
                        // New drawings start with handle offset 0 and processing index -1. The
                        // export handlers below read a missing record as 0 instead.
                        NamedObjectStorage.SetRecord("XRefHandleOffset", 0, 90);
                    }

                    if (NamedObjectStorage.GetRecord("XRefProcessingX") == null)
                    {
                        NamedObjectStorage.SetRecord("XRefProcessingX", -1, 90);
                    }

                    return;
                }
                else if (String.IsNullOrEmpty(Settings.Default.ConfigurationFile))
                {
                    // AllowPreset is true, so the chosen file is also written as this drawing's
                    // "Configuration" record.
                    ShowConfigurationFileDialog(true);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Reads the xref handle offset and processing index from the drawing, then asks the
        /// palette to refresh data for the active document's file name, with both flags true. A
        /// missing record converts to 0, so a drawing never seeded gets processing index 0 rather
        /// than the seeded -1.
        /// </summary>
        private static void HomeController_OnOpenedClashesExported(object sender, ClashConfigEventArgs e)
        {
            int handleOffset = default(int), processingX = default(int);
            try
            {
                handleOffset = Convert.ToInt32(NamedObjectStorage.GetRecord("XRefHandleOffset"));
                processingX = Convert.ToInt32(NamedObjectStorage.GetRecord("XRefProcessingX"));
                solteFen_plugin.ClashPalette.RefreshData(Path.GetFileName(MyCommands.ActiveDocument.Name), handleOffset, processingX, true, true);
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e, handleOffset, processingX);
                throw;
            }
        }

        /// <summary>
        /// Performs exactly the same refresh as the clashes-exported handler, for a single exported
        /// clash set.
        /// </summary>
        private static void HomeController_OnOpenedClashSetExported(object sender, ClashConfigEventArgs e)
        {
            int handleOffset = default(int), processingX = default(int);
            try
            {
                handleOffset = Convert.ToInt32(NamedObjectStorage.GetRecord("XRefHandleOffset"));
                processingX = Convert.ToInt32(NamedObjectStorage.GetRecord("XRefProcessingX"));
                solteFen_plugin.ClashPalette.RefreshData(Path.GetFileName(MyCommands.ActiveDocument.Name), handleOffset, processingX, true, true);
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e, handleOffset, processingX);
                throw;
            }
        }

        /// <summary>
        /// Performs the same record read and palette refresh as the other export handlers.
        /// </summary>
        private static void HomeController_OpenedFileExported(object sender, ClashConfigEventArgs e)
        {
            int handleOffset = default(int), processingX = default(int);
            try
            {
                handleOffset = Convert.ToInt32(NamedObjectStorage.GetRecord("XRefHandleOffset"));
                processingX = Convert.ToInt32(NamedObjectStorage.GetRecord("XRefProcessingX"));
                solteFen_plugin.ClashPalette.RefreshData(Path.GetFileName(MyCommands.ActiveDocument.Name), handleOffset, processingX, true, true);
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e, handleOffset, processingX);
                throw;
            }
        }

        /// <summary>
        /// Imported results trigger the same record-driven palette refresh as the export handlers.
        /// </summary>
        private static void HomeController_OnClashResultsImported(object sender, ClashConfigEventArgs e)
        {
            int handleOffset = default(int), processingX = default(int);
            try
            {
                handleOffset = Convert.ToInt32(NamedObjectStorage.GetRecord("XRefHandleOffset"));
                processingX = Convert.ToInt32(NamedObjectStorage.GetRecord("XRefProcessingX"));
                solteFen_plugin.ClashPalette.RefreshData(Path.GetFileName(MyCommands.ActiveDocument.Name), handleOffset, processingX, true, true);
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e, handleOffset, processingX);
                throw;
            }
        }

        /// <summary>
        /// Resolves the two members of the newly selected clash to ObjectIds and gives them to the
        /// dimming overrule. It then saves the clash location and moves the view there. Any failure
        /// in resolving the members is swallowed, and the finally block still stores the centroid
        /// and handles the view. Failures there are swallowed too.
        /// </summary>
        internal static void OnClashSelectionChanged(object sender, ClashPropertyEventArgs e)
        {
            ObjectId attachedId2 = default(ObjectId), attachedId = default(ObjectId), idObject1 = default(ObjectId), idObject2 = default(ObjectId);
            List<ObjectId> objectIds = default(List<ObjectId>), attachedIds1 = default(List<ObjectId>), attachedIds2 = default(List<ObjectId>);
            bool xrefIsLoaded = default(bool), xrefIsNotFound = default(bool);
            Point3d targetLocation = default(Point3d);
            Point3D P = default(Point3D);
            try
            {
                // A null XRefFile is replaced with an empty string on the event args object, so
                // code that sees the same args afterwards gets "" instead of null.
                if (e.XRefFile == null) { e.XRefFile = ""; }
                // Removing before adding keeps each license handler attached only once, however
                // many selections occur. Removing a handler that is not attached does nothing.
                solteFen_plugin.ClashPalette.OnClashMemberSelected -= CheckLicenseOnSelect;
                solteFen_plugin.ClashPalette.OnClashMemberUnselected -= CheckLicenseOnUnselect;
                try
                {
                    solteFen_plugin.ClashPalette.OnClashMemberSelected += CheckLicenseOnSelect;
                    solteFen_plugin.ClashPalette.OnClashMemberUnselected += CheckLicenseOnUnselect;
                    attachedId2 = ObjectId.Null;
                    attachedId = ObjectId.Null;
                    idObject1 = ObjectId.Null;
                    idObject2 = ObjectId.Null;
                    objectIds = new List<ObjectId>();
                    attachedIds1 = new List<ObjectId>();
                    attachedIds2 = new List<ObjectId>();
                    xrefIsLoaded = false;
                    xrefIsNotFound = false;

                    // The clash is expected to have at least two ClashObjects. If it has fewer,
                    // the index throws, the empty catch absorbs it, and the overrule is not
                    // updated.
                    if (solteFen_plugin.ClashPalette.SelectedClash.ClashObjects[0].IsXref)
                    {
                        // For an xref member, this returns the xref attachment's id and the
                        // member's id inside the xref, looked up from its entity handle.
                        Interface.Xrefs.CheckXrefExists(solteFen_plugin.ClashPalette.SelectedClash.Name, solteFen_plugin.ClashPalette.SelectedClash.ClashObjects[0].Name, Interface.Entities.GetObjectHandle(solteFen_plugin.ClashPalette.SelectedClash.ClashObjects[0].EntityHandle), out attachedId, out idObject1, out xrefIsLoaded, out xrefIsNotFound);
                        attachedIds1.Add(attachedId);
                    }

                    if (solteFen_plugin.ClashPalette.SelectedClash.ClashObjects[1].IsXref)
                    {
                        // xrefIsLoaded and xrefIsNotFound are overwritten by this second call, so
                        // after both checks they hold the result for the second object.
                        Interface.Xrefs.CheckXrefExists(solteFen_plugin.ClashPalette.SelectedClash.Name, solteFen_plugin.ClashPalette.SelectedClash.ClashObjects[1].Name, Interface.Entities.GetObjectHandle(solteFen_plugin.ClashPalette.SelectedClash.ClashObjects[1].EntityHandle), out attachedId2, out idObject2, out xrefIsLoaded, out xrefIsNotFound);
                        attachedIds2.Add(attachedId2);
                    }

                    // idObject1 stays Null when the member is not in an xref or the xref lookup
                    // found nothing. The id is then taken from the handle in the current drawing.
                    if (idObject1 == ObjectId.Null)
                    {
                        objectIds.Add(Interface.Entities.GetObjectID(solteFen_plugin.ClashPalette.SelectedClash.ClashObjects[0].EntityHandle));
                    }
                    else
                    {
                        objectIds.Add(idObject1);
                    }

                    if (idObject2 == ObjectId.Null)
                    {
                        objectIds.Add(Interface.Entities.GetObjectID(solteFen_plugin.ClashPalette.SelectedClash.ClashObjects[1].EntityHandle));
                    }
                    else
                    {
                        objectIds.Add(idObject2);
                    }

                    // Each parent list holds at most one attachment id, and it is empty for a
                    // member that is not in an xref.
                    SetMemberObjectIds(objectIds, attachedIds1, attachedIds2);
                }
                catch
                {
                }
                finally
                {
                    try
                    {
                        P = e.Point;
                        // Copies the palette's Point3D into an AutoCAD Point3d. It is written with
                        // invariant culture, so (1.5, 2, 0) is stored as "1.5,2,0" whatever the
                        // user's locale.
                        targetLocation = new Point3d(P.X, P.Y, P.Z);
                        // The selection's centre, which View.ZoomToLocation() zooms to.
                        NamedObjectStorage.SetRecord("vSelCentroid", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", targetLocation.X, targetLocation.Y, targetLocation.Z), 1);
                        try
                        {
                            // Before leaving a clash, the current view is stored on the previous
                            // clash's result, so returning to it restores that view instead of
                            // zooming again.
                            if (!string.IsNullOrEmpty(e.PreviousClashName))
                            {
                                if (Interface.View.CurrentView() != null)
                                {
                                    solteFen_plugin.ClashPalette.CurrentResults[e.PreviousClashName].View = Interface.View.CurrentView();
                                }
                            }

                            // On the first visit to a clash, this zooms to its location and keeps
                            // the returned view on the clash. Later visits restore that stored
                            // view.
                            if (solteFen_plugin.ClashPalette.SelectedClash.View == null)
                            {
                                solteFen_plugin.ClashPalette.SelectedClash.View = Interface.View.ZoomToLocation(targetLocation, ZoomOnFirstLocate);
                                ZoomOnFirstLocate = false;
                            }
                            else
                            {
                                Interface.View.RestoreView((ViewTableRecord)solteFen_plugin.ClashPalette.SelectedClash.View);
                            }
                        }
                        catch
                        {
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception)
                    {
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e, idObject1, attachedId, idObject2, attachedId2, objectIds, attachedIds1, attachedIds2, xrefIsLoaded, xrefIsNotFound, targetLocation, P);
                throw;
            }
        }

        /// <summary>
        /// Only reports status: when the license is not valid, the args' license status is printed
        /// on the command line. Any failure is swallowed, so unselection carries on either way.
        /// </summary>
        internal static void CheckLicenseOnUnselect(object sender, ClashPropertyEventArgs e)
        {
            try
            {
                try
                {
                    if (!Brasatro.Talsavio.Licensing.CMSClashlicensing.InitializeLicense.IsLicenseValid)
                    {
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("License Status:" + Environment.NewLine + e.LicenseStatus);
                    }
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Behaves the same as CheckLicenseOnUnselect, but for member selection.
        /// OnClashSelectionChanged keeps both handlers subscribed.
        /// </summary>
        internal static void CheckLicenseOnSelect(object sender, ClashPropertyEventArgs e)
        {
            try
            {
                try
                {
                    if (!Brasatro.Talsavio.Licensing.CMSClashlicensing.InitializeLicense.IsLicenseValid)
                    {
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("License Status:" + Environment.NewLine + e.LicenseStatus);
                    }
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }

        private static void Viewpoint_HeightChanged(object sender, ClashPropertyEventArgs e)
        {
            Point3D P = default(Point3D);
            try
            {
                P = e.Point;
                var ViewLocation = new Point3d(P.X, P.Y, P.Z);
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e, P);
                throw;
            }
        }

        /// <summary>
        /// Saves the loaded file and its folder into the user Settings, then reloads.
        /// LoadConfiguration prefers the drawing's existing "Configuration" record, so the new user
        /// setting only reaches drawings that have no record yet. Failures are printed to the
        /// console.
        /// </summary>
        private static void HomeController_OnConfigurationLoaded(object sender, ClashConfigEventArgs e)
        {
            FileInfo FI = default(FileInfo);
            try
            {
                try
                {
                    FI = new FileInfo(e.ConfigurationFile);
                    Settings.Default.ConfigurationFile = e.ConfigurationFile;
                    Settings.Default.ConfigurationFolder = FI.DirectoryName;
                    Settings.Default.Save();
                    LoadConfiguration(false);
                }
                catch (System.Exception ex1)
                {
                    Console.WriteLine(ex1.Message);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e, FI);
                throw;
            }
        }

        /// <summary>
        /// Overwritten at every command start. The test is case-insensitive but needs the
        /// underscore, so "CMS_OPEN" gives true and plain "OPEN" gives false.
        /// </summary>
        private static void acDocManager_CommandWillStart(object sender, CommandEventArgs e)
        {
            try
            {
                IsOpening = e.GlobalCommandName.ToLower().EndsWith("_open");
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Reloads the configuration from the drawing's record after a save. No records are written
        /// here.
        /// </summary>
        private static void HomeController_OnSaveClicked(object sender, ClashViewerEventArgs e)
        {
            try
            {
                LoadConfiguration(false);
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Before a member changes, this switches to single-viewport mode and records it, unless
        /// clash view is enabled. Failures are ignored.
        /// </summary>
        private static void MyCommands_OnClashMemberChanging(object sender, ClashPropertyEventArgs e)
        {
            try
            {
                if (IsClashViewEnabled)
                {
                    return;
                }

                try
                {
                    SetViewportMode(true, false);
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }

        /// <summary>
        /// After the change, this returns to multiple viewports and records that mode, unless clash
        /// view is enabled. Failures are ignored.
        /// </summary>
        private static void MyCommands_OnClashMemberChanged(object sender, ClashPropertyEventArgs e)
        {
            try
            {
                if (IsClashViewEnabled)
                {
                    return;
                }

                try
                {
                    SetViewportMode(false, false);
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }

        /// <summary>
        /// When the args report xrefs and automatic loading is on, each listed xref that does not
        /// yet exist is attached. Per-xref errors go to a log file and the loop continues. The
        /// palette is marked loaded afterwards, even when there were no xrefs. If something outside
        /// the loop fails, such as creating the log file, the empty catch absorbs it and IsLoaded
        /// is not set.
        /// </summary>
        internal static void LoadXrefsForClash(object sender, ClashViewerEventArgs e)
        {
            StreamWriter LogFile = default(StreamWriter);
            ObjectId attachedId = default(ObjectId);
            bool xrefIsLoaded = default(bool), xrefIsNotFound = default(bool);
            string LogName = default(string), Xref = default(string);
            Autodesk.AutoCAD.Runtime.Exception AutoCadEx = default(Autodesk.AutoCAD.Runtime.Exception);
            System.Exception NormalEx = default(System.Exception);
            try
            {
                try
                {
                    if (e.HasXrefs)
                    {
                        // The log is overwritten on each call. If "tmp" is not set, the path
                        // becomes "\LoadXrefs.txt" at the root of the current drive.
                        LogName = $"{Environment.GetEnvironmentVariable("tmp")}\\LoadXrefs.txt";
                        LogFile = new StreamWriter(LogName);
                        try
                        {
                            attachedId = ObjectId.Null;
                            xrefIsLoaded = false;
                            xrefIsNotFound = false;
                            if (Interface.Xrefs.AutoLoadXrefs)
                            {
                                foreach (string Xref_loopVariable in e.XrefList)
                                {
                                    Xref = Xref_loopVariable;
                                    try
                                    {
                                        // The loaded flag and attachment id from the check are
                                        // passed on to AttachXref for xrefs that are not present
                                        // yet.
                                        if (!Interface.Xrefs.CheckXrefExists(Xref, out attachedId, out xrefIsLoaded, out xrefIsNotFound))
                                        {
                                            if (AttachedXrefs == null)
                                            {
                                                // The collection is created only once, before the
                                                // first attach, and reused for later xrefs and later
                                                // calls.
                                                AttachedXrefs = new Interface.Objects.XrefCollection(Interface.Xrefs.Document.Name);
                                            }

                                            Interface.Xrefs.AttachXref(Xref, xrefIsLoaded, attachedId);
                                        }
                                    }
                                    catch (Autodesk.AutoCAD.Runtime.Exception ex)
                                    {
                                        AutoCadEx = ex;
                                        LogFile.WriteLine("Autocad Error:" + AutoCadEx.Message);
                                    }
                                    catch (Exception ex)
                                    {
                                        NormalEx = ex;
                                        // Non-AutoCAD exceptions are logged with the same "Autocad
                                        // Error:" prefix.
                                        LogFile.WriteLine("Autocad Error:" + NormalEx.Message);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // The finally block closes the log even if the loop is left by an
                            // exception.
                            if (LogFile != null)
                            {
                                LogFile.Dispose();
                            }
                        }
                    }

                    solteFen_plugin.ClashPalette.IsLoaded = true;
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e, LogFile, attachedId, xrefIsLoaded, xrefIsNotFound, Xref, AutoCadEx, NormalEx);
                throw;
            }
        }

        private static void HomeController_ClashXrefAttached(object sender, ClashViewerEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }

        private static void HomeController_OnDatabaseOpenEnd(object sender, DrawingOpenEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }

        /// <summary>
        /// When a drawing opens, this turns off the clash isolation view and zooms to the drawing's
        /// extents. The returned view is not kept.
        /// </summary>
        private static void HomeController_OnDatabaseOpen(object sender, DrawingOpenEventArgs e)
        {
            try
            {
                Interface.View.SetClashIsoView(false, true);
                ViewTableRecord currView = Interface.View.ZoomToExtents();
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }

        private static void HomeController_OnCrossDocumentChanged(object sender, ClashConfigEventArgs e)
        {
            try
            {
                // Passes the palette set's cross-document flag to the overrule's highlighting.
                MyCommands.ClashTagger.DimmingOverrule.Highlight(ClashManagementPaletteSet.isCrossDocumentEnabled);
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }

        internal static void HomeController_ViewpointWidthChanged(object sender, ClashViewerEventArgs e)
        {
            try
            {
                // The new width goes into both the drawing record and the user Settings. The zoom
                // is then redone so the new width applies at the current selection.
                NamedObjectStorage.SetRecord("ViewpointWidth", (decimal)e.Value, 40);
                Settings.Default.ViewpointWidth = (decimal)e.Value;
                Settings.Default.Save();
                ViewTableRecord currView = Interface.View.ZoomToLocation();
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }

        internal static void HomeController_ViewpointHeightChanged(object sender, ClashViewerEventArgs e)
        {
            try
            {
                // Mirrors the width handler: the height is saved in both places and the view is
                // zoomed again.
                NamedObjectStorage.SetRecord("ViewpointHeight", (decimal)e.Value, 40);
                Settings.Default.ViewpointHeight = (decimal)e.Value;
                Settings.Default.Save();
                ViewTableRecord currView = Interface.View.ZoomToLocation();
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }

        internal static void OnClashViewerClosing(object sender, ClashViewerEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Comment edits, ratings, clearing comments and status changes each only mark the clash
        /// results as needing a save.
        /// </summary>
        private static void HomeController_OnCommentChanged(Comments sender, ClashCommentsEventArgs e)
        {
            try
            {
                ClashResultsBase.SaveRequired = true;
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }

        private static void HomeController_CommentRated(Comments sender, ClashCommentsEventArgs e)
        {
            try
            {
                ClashResultsBase.SaveRequired = true;
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }

        private static void HomeController_ClashCommentsCleared(Comments sender, ClashCommentsEventArgs e)
        {
            try
            {
                ClashResultsBase.SaveRequired = true;
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }

        private static void HomeController_ResultStatusChanged(object sender, ClashViewerEventArgs e)
        {
            try
            {
                ClashResultsBase.SaveRequired = true;
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }

        /// <summary>
        /// The viewer is refreshed before the results are marked as needing a save.
        /// </summary>
        private static void HomeController_AllResultsDeleted(object sender, ClashViewerEventArgs e)
        {
            try
            {
                solteFen_plugin.ClashPalette.ClashViewer.Refresh();
                ClashResultsBase.SaveRequired = true;
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }

        /// <summary>
        /// First clears the named view built from the type and name, e.g. "Hard_Clash5", then zooms
        /// south-east isometric on the first member's entity. If that fails, it tries the second
        /// member. A failure there is logged and rethrown.
        /// </summary>
        private static void HomeController_ZoomToClash(object sender, ClashPropertyEventArgs e)
        {
            Point3d targetLocation = default(Point3d);
            Point3D p = default(Point3D);
            try
            {
                Interface.View.ClearView($"{e.ClashType}_{e.ClashName}");
                p = e.Point;
                targetLocation = new Point3d(p.X, p.Y, p.Z);
                try
                {
                    Interface.View.ZoomToLocation(solteFen_plugin.ClashPalette.SelectedClash.Member01.EntityHandle, targetLocation, Interface.ViewDirection.SeIso);
                }
                catch
                {
                    Interface.View.ZoomToLocation(solteFen_plugin.ClashPalette.SelectedClash.Member02.EntityHandle, targetLocation, Interface.ViewDirection.SeIso);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e, targetLocation, p);
                throw;
            }
        }

        /// <summary>
        /// Opens the configuration dialog with preset allowed, so a chosen file also becomes this
        /// drawing's record.
        /// </summary>
        private static void HomeController_OnGetSource(object sender, ClashViewerEventArgs e)
        {
            try
            {
                ShowConfigurationFileDialog(true);
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogError(ex, sender, e);
                throw;
            }
        }
        #endregion
    }
}
