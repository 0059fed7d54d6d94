/*
 * Drives the clash-management plug-in's AutoCAD commands and helpers, and checks what they leave
 * behind: plug-in settings, drawing records, symbol tables, the editor's history, InfoCenter
 * balloons and menu files. Most tests first open a new drawing, which becomes the active document
 * that the static helpers work on. Commands are then run through the document, looked up by the
 * global name in their CommandMethod attribute and invoked on a new MyCommands. The static
 * constructor runs once, before the first test of the class. Plug-in settings, system variables,
 * the balloon list and the xref helpers are process-wide, so a test sees what earlier tests left
 * there unless it resets it, as the update-check test does with the balloons.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Internal.InfoCenter;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface.Objects;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Tests.SharedLibrary;
using ClashEditor;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using PluginSettings = Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings;

namespace Brasatro.Tests.AutoCAD
{
    /// <summary>
    /// The AutoCAD plug-in's jobs whose path is free of WPF, run in the AutoCAD stand-in as the host example runs them.
    /// </summary>
    public class AutoCADPluginTests
    {
        // The palette set (WPF-typed fields) cannot load under Mono: the first method compiled that calls one of its
        // members fails, later ones run up to the (here null) palette. As in the host example, the palette's command
        // meets it first; the jobs below only pass it by.
        static AutoCADPluginTests()
        {
            TestEnvironment.Ensure();
            // Only TypeLoadException is caught here. Any other exception escapes the type
            // initializer, and every test in the class then fails with
            // TypeInitializationException.
            try
            {
                new MyCommands().command_ShowClashViewerPalette();
            }
            catch (TypeLoadException)
            {
            }
        }

        // A drawing in a folder of its own, opened and made active.
        private static Document Open(string name = "Model.dwg")
        {
            // Files that a test writes beside the drawing (xrefs, reports, customization files)
            // are found through doc.Name, so a new GUID-named folder keeps one test's files apart
            // from another's. FullName gives the absolute path of the folder just created.
            string folder = Directory.CreateDirectory(Path.Combine(TestEnvironment.Root, "dwg", Guid.NewGuid().ToString("N"))).FullName;
            return Application.DocumentManager.Add(Path.Combine(folder, name));
        }

        /// <summary>
        /// Reflection collects the public methods of MyCommands that carry CommandMethodAttribute
        /// themselves (inherit is false). The list is built again on each access.
        /// </summary>
        private static MethodInfo[] Commands => typeof(MyCommands).GetMethods().Where(m => m.IsDefined(typeof(CommandMethodAttribute), false)).ToArray();

        /// <summary>
        /// Reads only the first CommandMethodAttribute, so a method that has several is known by
        /// that one's global name.
        /// </summary>
        private static string GlobalName(MethodInfo m) => ((CommandMethodAttribute)m.GetCustomAttributes(typeof(CommandMethodAttribute), false)[0]).GlobalName;

        // Runs a command by its global name, as the host does.
        private static void Run(Document doc, string name)
        {
            // Single throws when no command, or more than one, has this global name, so a renamed
            // or duplicated command fails the test here.
            MethodInfo method = Commands.Single(m => GlobalName(m) == name);
            // A new MyCommands is made for each run and invoked with no arguments, since command
            // methods take none.
            doc.RunCommand(name, () => method.Invoke(new MyCommands(), null));
        }

        [Fact]
        public void ResetPalette_GivesEveryLicenceStateANewPaletteId()
        {
            // The three ids are captured before the command runs, in a fixed order (viewer, BIM,
            // licence-invalid), so that Zip can pair each with its new value.
            var before = new[] { PluginSettings.Default.IDViewer, PluginSettings.Default.IDBIM, PluginSettings.Default.IDLicenseInvalid };

            Run(Open(), "CMSA_TLCL_RESETPALETTE");

            var after = new[] { PluginSettings.Default.IDViewer, PluginSettings.Default.IDBIM, PluginSettings.Default.IDLicenseInvalid };
            // Each new id must differ from the id it replaces and must not be Guid.Empty.
            Assert.All(after.Zip(before, (a, b) => a != b && a != Guid.Empty), Assert.True);
            // Three distinct values means no two licence states were given the same new id.
            Assert.Equal(3, after.Distinct().Count());
        }

        [Fact]
        public void XrefAutoLoad_TogglesTheDrawingRecordAndPrintsTheNewState()
        {
            Document doc = Open();

            Run(doc, "CMSA_TLCL_XREFAUTOLOAD");
            // After the first toggle from a new drawing, the drawing's record holds 1 and the
            // static flag reads true.
            Assert.Equal(1, NamedObjectStorage.GetRecord(cms.BNM.CMS._CMS_AutoLoadXrefs));
            Assert.True(Xrefs.AutoLoadXrefs);
            Run(doc, "CMSA_TLCL_XREFAUTOLOAD");

            Assert.False(Xrefs.AutoLoadXrefs);
            // Each run prints the new state, so the trimmed history is exactly 1 and then 0.
            Assert.Equal(new[] { "1", "0" }, doc.Editor.History.Select(l => l.Trim()));
        }

        [Fact]
        public void CheckUpdate_ShowsOneUpToDateBalloonForTheFeedsVersion()
        {
            string feed = Path.Combine(TestEnvironment.Root, "acad-feed.xml");
            File.WriteAllText(feed, "<item><version>0.0.0.0</version></item>");
            var library = Brasatro.Talsavio.CMSGlobal.Properties.Settings.Default;
            // Both the regular and the free feed settings point at the feed file as a file URI, so
            // either path the check takes reads the same feed.
            library.UpdateFeedUrl = library.FreeUpdateFeedUrl = new Uri(feed).AbsoluteUri;
            // Balloons is a shared static list, so clearing it keeps earlier tests' balloons out
            // of the count.
            InfoCenterPaletteManager.Balloons.Clear();
            Document doc = Open();

            Run(doc, "CMSA_TLCL_CHECKUPDATE");
            Run(doc, "CMSA_TLCL_CHECKUPDATE");

            // Two runs give two balloons, that is, one up-to-date balloon per check.
            Assert.Equal(2, InfoCenterPaletteManager.Balloons.Count);
            Assert.All(InfoCenterPaletteManager.Balloons, b => Assert.Equal("http://brasatro.com/plugin-ad/", b.Uri.ToString()));
        }

        [Fact]
        public void CmsEnabled_InstallsThePartialMenuWithRegisteredCommandsAndLoadsIt()
        {
            Document doc = Open();
            // The main customization file sits beside the drawing. cui is its path without the
            // suffix, which comes from resource string 5132.
            string cui = Path.Combine(Path.GetDirectoryName(doc.Name), "acad");
            File.WriteAllText(cui + ResourceStrings.GetString(5132), "<CustomizationSection MenuGroup=\"ACAD\"><Workspace ElementID=\"WS1\" Name=\"Drafting\" /></CustomizationSection>");
            // The system variables named by resource strings 5115 and 5593 are set to that path
            // and to the Drafting workspace that the file defines, so the menu install finds both.
            Application.SetSystemVariable(ResourceStrings.GetString(5115), cui);
            Application.SetSystemVariable(ResourceStrings.GetString(5593), "Drafting");
            // The plug-in's Initialize (WPF) subscribes this handler.
            var handler = (SystemVariableChangedEventHandler)Delegate.CreateDelegate(typeof(SystemVariableChangedEventHandler), new solteFen_plugin(), "OnSystemVariableChanged");
            // The delegate is bound by name to a new plug-in object's handler, so none of that
            // object's own setup runs. The handler is removed right after the change, so later
            // tests that set system variables do not set it off again.
            Application.SystemVariableChanged += handler;

            // Setting CMSENABLED raises SystemVariableChanged, and the partial menu is installed
            // and loaded during this call, before the assertions below.
            Application.SetSystemVariable("CMSENABLED", 1);
            Application.SystemVariableChanged -= handler;

            // The partial menu's path is the menu folder, a part taken from resource string 5174,
            // and the menu file name, joined without separators.
            string partial = CuiMenuManager.MenuFileDirectory + ResourceStrings.GetString(5174) + CuiMenuManager.MenuFile;
            Assert.Contains(partial, Application.PartialMenus);
            var menu = XElement.Load(partial);
            // A macro ends in a blank, which AutoCAD reads as Enter; the rest is the command it runs.
            var macros = menu.Descendants("MenuMacro").Select(m => ((string)m.Attribute("Command")).Substring(0, ((string)m.Attribute("Command")).Length - 1)).ToList();
            // There are 13 macros, and Except leaves nothing only if each of them is a global name
            // that MyCommands registers.
            Assert.Equal(13, macros.Count);
            Assert.Empty(macros.Except(Commands.Select(GlobalName)));
            Assert.Contains("CMSA_TLCL_ABOUT", macros);
            // Exactly one pop menu may carry the alias from resource string 5053.
            Assert.Single(menu.Elements("PopMenu"), p => p.Elements("Alias").Any(a => a.Value == ResourceStrings.GetString(5053)));
            Assert.Equal(2, menu.Elements("Toolbar").Count());
            // The workspace shows both toolbars, saved in the main customization file.
            Assert.Equal(2, XElement.Load(cui + ResourceStrings.GetString(5132)).Descendants("WorkspaceToolbar").Count());
            Assert.True(CuiMenuManager.IsClashMenuReady);
        }

        [Fact]
        public void NamedObjectStorage_SetsReadsAndRemovesDrawingRecords()
        {
            Open();

            // Setting SingleViewport a second time replaces the first value, so the read gives 0,
            // not 1.
            NamedObjectStorage.SetRecord("Configuration", "C:/Project/Project.config", 1);
            NamedObjectStorage.SetRecord("SingleViewport", 1, 90);
            NamedObjectStorage.SetRecord("SingleViewport", 0, 90);

            Assert.Equal("C:/Project/Project.config", NamedObjectStorage.GetRecord("Configuration"));
            Assert.Equal(0, NamedObjectStorage.GetRecord("SingleViewport"));
            // Naming Missing, which has no record, does not stop the other two records from being
            // removed.
            NamedObjectStorage.RemoveRecords(new StringCollection { "Configuration", "SingleViewport", "Missing" });
            Assert.Null(NamedObjectStorage.GetRecord("Configuration"));
            Assert.Null(NamedObjectStorage.GetRecord("SingleViewport"));
        }

        [Fact]
        public void Xrefs_AttachReloadDetachAndUnload()
        {
            Document doc = Open("Host.dwg");
            string folder = Path.GetDirectoryName(doc.Name);
            string pipe = Path.Combine(folder, "Pipe.dwg"), duct = Path.Combine(folder, "Duct.dwg");
            // Empty files are enough here, since the calls only need the paths to exist.
            File.WriteAllText(pipe, "");
            File.WriteAllText(duct, "");
            // The drawing holds one xref of its own, unloaded.
            ObjectId ductId = doc.Database.OverlayXref(duct, "Duct");
            doc.Database.UnloadXrefs(new ObjectIdCollection(new[] { ductId }));
            // The collection is built from the host's file name after the duct has been overlaid
            // and unloaded.
            ClashPluginHelper.AttachedXrefs = new XrefCollection(doc.Name);

            // The pipe is not attached yet, so the check returns false. The loaded flag it gives
            // back is then passed straight to AttachXref.
            Assert.False(Xrefs.CheckXrefExists(pipe, out ObjectId id, out bool loaded, out bool notFound));
            Xrefs.AttachXref(pipe, loaded, id);
            Assert.True(Xrefs.CheckXrefExists(pipe, out id, out loaded, out notFound) && loaded && !notFound);
            Assert.True(Xrefs.CheckXrefExists(duct, out id, out loaded, out notFound) && !loaded);
            // Passing the duct's existing id attaches it loaded, as the next check confirms.
            Xrefs.AttachXref(duct, loaded, ductId);
            Assert.True(Xrefs.CheckXrefExists(duct, out id, out loaded, out notFound) && loaded);

            // DetachTemporaryXrefs removes the pipe attached during the test. UnloadXrefs then
            // leaves the drawing's own duct xref in place but unloaded.
            Xrefs.DetachTemporaryXrefs();
            Xrefs.UnloadXrefs();

            Assert.False(Xrefs.CheckXrefExists(pipe));
            Assert.True(Xrefs.CheckXrefExists(duct, out id, out loaded, out notFound) && !loaded);
        }

        [Fact]
        public void Viewports_SingleViewportCommandParksAndRestoresTheUsersViewport()
        {
            Document doc = Open();
            // Lists the viewport records' names in table order, or null if the table is not a
            // ViewportTable.
            string[] Names() => doc.Database.ViewportTableId.GetObject(OpenMode.ForRead) is ViewportTable t
                ? t.Cast<ObjectId>().Select(v => ((ViewportTableRecord)v.GetObject(OpenMode.ForRead)).Name).ToArray() : null;
            // The user's viewport is held by id, so its record can be followed through both
            // renames.
            ObjectId user = ((ViewportTable)doc.Database.ViewportTableId.GetObject(OpenMode.ForRead))["*Active"];

            // The first run renames the user's record to ActiveX00000, adds a new *Active after it
            // and stores 1 in the SingleViewport record.
            Run(doc, "CMSA_TLCL_SINGLEVIEWPORT");
            Assert.Equal(new[] { "ActiveX00000", "*Active" }, Names());
            Assert.Equal("ActiveX00000", ((ViewportTableRecord)user.GetObject(OpenMode.ForRead)).Name);
            Assert.Equal(1, NamedObjectStorage.GetRecord("SingleViewport"));

            // The second run removes the added viewport, gives the user's record its old name back
            // and stores 0.
            Run(doc, "CMSA_TLCL_SINGLEVIEWPORT");
            Assert.Equal(new[] { "*Active" }, Names());
            Assert.Equal("*Active", ((ViewportTableRecord)user.GetObject(OpenMode.ForRead)).Name);
            Assert.Equal(0, NamedObjectStorage.GetRecord("SingleViewport"));
        }

        [Fact]
        public void Views_ClearViewsErasesTaggedViewsAndZoomToAMemberSendsTheCenterCommand()
        {
            Document doc = Open();
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var views = (ViewTable)tr.GetObject(doc.Database.ViewTableId, OpenMode.ForWrite);
                // Only the tagged name is erased by ClearViews, and Plan must remain afterwards.
                views.Add(new ViewTableRecord { Name = "C1_VIEW_NAME_TAG" });
                views.Add(new ViewTableRecord { Name = "Plan" });
                tr.Commit();
            }

            Assert.True(View.ClearViews());
            // The zoom is checked at the end, through the last line of the history.
            View.ZoomToLocation("1A", new Point3d(4, 2.5, 6), ViewDirection.SeIso);

            var table = (ViewTable)doc.Database.ViewTableId.GetObject(OpenMode.ForRead);
            Assert.False(table.Has("C1_VIEW_NAME_TAG"));
            Assert.True(table.Has("Plan"));

            // A named view keeps the view it was saved from, and ClearView erases tagged views.
            doc.Editor.SetCurrentView(new ViewTableRecord { Width = 40, Height = 20 });
            Assert.True(View.SaveView("C2_VIEW_NAME_TAG"));
            doc.Editor.SetCurrentView(new ViewTableRecord());
            Assert.True(View.RestoreView("C2_VIEW_NAME_TAG"));
            Assert.Equal(40, doc.Editor.GetCurrentView().Width);
            Assert.True(View.ClearView("Plan"));
            Assert.False(table.Has("C2_VIEW_NAME_TAG"));

            // In a layout's paper space (CVPORT 1), zooming to the extents takes the paper's extents.
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead);
                ((BlockTableRecord)tr.GetObject(blocks["*Paper_Space"], OpenMode.ForWrite)).AppendEntity(new Line(Point3d.Origin, new Point3d(400, 300, 0)));
                tr.Commit();
            }
            // TILEMODE 0 switches to a layout and CVPORT 1 picks its paper-space viewport, so the
            // next zoom uses the paper's extents.
            Application.SetSystemVariable("TILEMODE", (short)0);
            Application.SetSystemVariable("CVPORT", (short)1);
            // With empty points and factor 1, ScaleView zooms to the extents, centring on 200,150,
            // halfway along 0..400 and 0..300.
            View.ScaleView(new Point3d(), new Point3d(), new Point3d(), 1);
            Assert.Equal(new Point2d(200, 150), doc.Editor.GetCurrentView().CenterPoint);
            View.SetViewDirection(ViewDirection.Top, new Point3d(), new Point3d());
            Application.SetSystemVariable("TILEMODE", (short)1);
            Assert.Equal(500, doc.Editor.GetCurrentView().Width);
            // ZoomToLocation sent a center zoom at 4,2.5,6 with 1.5 after it, ending in a blank
            // that acts as Enter. It is still the last history line, so no view call since then
            // wrote any history.
            Assert.Equal("> _.ZOOM C 4,2.5,6 1.5 ", doc.Editor.History.Last());
        }

        [Fact]
        public void Tagger_ShowsAndClearsMarkersAndHighlightsAClashsMembers()
        {
            Document doc = Open("P1-ME-A1.dwg");
            string folder = Path.GetDirectoryName(doc.Name), file = Path.Combine(folder, "ME-ST.xml");
            ObjectId pipe, beam;
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite);
                pipe = space.AppendEntity(new Line(Point3d.Origin, new Point3d(10, 0, 0)));
                beam = space.AppendEntity(new Line(Point3d.Origin, new Point3d(0, 10, 0)));
                tr.Commit();
            }
            // The report's sample handles 4C and 5D are swapped for the handles of the two new
            // lines, so the clash members point at real entities in this drawing. The pipe takes
            // 4C and the beam takes 5D.
            File.WriteAllText(file, File.ReadAllText(ClashReportTests.Data("Clashes.xml")).Replace(">4C<", ">" + pipe.Handle + "<").Replace(">5D<", ">" + beam.Handle + "<"));
            File.WriteAllText(Path.Combine(folder, "P1-ST-A1.dwg"), "");
            // The structural drawing is overlaid under the file name that the clash's second
            // member uses.
            doc.Database.OverlayXref(Path.Combine(folder, "P1-ST-A1.dwg"), "P1-ST-A1");
            var clashes = new ClashResults { ClashName = "ME-ST" };
            clashes.Open(file);
            // The tagger's constructor sets up its overrules (WPF colours, not loadable here), so it is built without it.
            var tagger = (TagClashes)FormatterServices.GetUninitializedObject(typeof(TagClashes));
            // Because the object is built without its constructor, only the fields set here hold
            // values, and all the others are null or default.
            tagger.CurrentDatabase = doc.Database;
            tagger.IsClashViewerOn = true;

            // While markers are shown, the regen's last history line is something other than REGEN
            // 2. Once ClearMarkers has erased them, REGEN 2 is last again.
            tagger.ShowClashes(clashes);
            doc.Editor.Regen();
            Assert.NotEqual("REGEN 2", doc.Editor.History.Last());
            tagger.ClearMarkers();
            doc.Editor.Regen();
            Assert.Equal("REGEN 2", doc.Editor.History.Last());

            // After a clash whose second member is in the attached xref, both members of a host clash are highlighted.
            clashes["Clash1"].Member02.IsXref = true;
            tagger.HighlightClash(clashes["Clash1"]);
            tagger.HighlightClash(clashes["Clash2"]);
            // The beam carries handle 5D, which belongs to Clash2, so highlighting Clash2 leaves
            // it in the standard highlight state.
            Assert.Equal(HighlightStyle.Standard, ((Entity)beam.GetObject(OpenMode.ForRead)).HighlightState(FullSubentityPath.Null));
        }

        [Fact]
        public void Entities_HandlesTurnIntoTheDrawingsObjectIds()
        {
            Document doc = Open();
            ObjectId line;
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite);
                line = space.AppendEntity(new Line(Point3d.Origin, new Point3d(10, 0, 0)));
                tr.Commit();
            }
            // The hex text of the handle is the form that the handle lookups take.
            string hex = line.Handle.ToString();

            Assert.Equal(line.Handle, Entities.GetObjectHandle(hex));
            Assert.Equal(line, Entities.GetObjectID(hex));
            // FFFF matches no entity, so the lookup gives ObjectId.Null instead of throwing.
            Assert.True(Entities.GetObjectID("FFFF").IsNull);

            // A model-space entity's containers are the space itself; a missing handle gives none.
            Assert.Equal(new[] { doc.Database.CurrentSpaceId, ObjectId.Null }, Xrefs.GetContainers(doc.Database.CurrentSpaceId, hex, out ObjectId child));
            Assert.Equal(line, child);
            // The missing-handle lookup runs on another task with a five-second limit, so a lookup
            // that never returns fails the test instead of hanging it.
            Assert.True(System.Threading.Tasks.Task.Run(() => Xrefs.GetContainers(doc.Database.CurrentSpaceId, "FFFF", out _)).Wait(5000));
        }
    }
}
