/*
 * Tests for the view models behind the shared views. Each test builds a view model over files in
 * the test root. The tests then drive it through its properties as a palette would and check what
 * it reads, filters, counts and writes. The clash test feeds three copies of one report. It
 * selects the model's own test and applies a status filter. Then it edits the report on disk and
 * reloads it. The configuration tests check that edits made through properties reach the file.
 * They also check that templates in a folder are listed by a short name.
 */
using System;
using System.IO;
using System.Linq;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.CMSGlobal.Configuration;
using Brasatro.Talsavio.CMSGlobal.Controls.ViewModels;
using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.CMSGlobal.Interface.Plugins;
using Brasatro.Talsavio.CMSGlobal.Library.Defaults;
using Brasatro.Tests.SharedLibrary;
using Xunit;

namespace Brasatro.Tests.SharedLibraryViews
{
    public class ViewModelTests
    {
        public ViewModelTests()
        {
            TestEnvironment.Ensure();
        }

        [Fact]
        public void ClashTestViewModel_LoadsTheModelsTestsAndTheSelectedOne_CountsFiltersAndReloadsAChangedReport()
        {
            string folder = Path.Combine(TestEnvironment.Root, "ViewReports");
            Directory.CreateDirectory(folder);
            // All three reports share the same content, and only the file names differ, so the
            // model's discipline decides which tests are listed.
            foreach (string name in new[] { "ME-ST", "ME-EL", "EL-ST" })
            {
                File.Copy(ClashReportTests.Data("Clashes.xml"), Path.Combine(folder, name + ".xml"), true);
            }
            // The prefix is emptied and the report folder is set to the copies, so the report file
            // names stand as the test names "ME-ST", "ME-EL" and "EL-ST".
            var configuration = new ConfigurationSettings(ClashReportTests.Data("Project.config")) { ClashReportFolder = folder, ClashTestPrefix = "", ProjectFolder = TestEnvironment.Root };
            // As the palette's InitializeData builds its data context.
            var model = new ClashTestViewModel(new ClashTestCollection(configuration) { ActiveModelName = "P1-ME-A1.dwg" }, "P1-ME-A1.dwg");
            ClashPropertiesEventArgs opened = null;
            model.OnOpenComplete += (sender, e) => opened = e;
            // As the palette's handler reads the selection it is told of.
            model.PropertyChanged += (sender, e) => { if (e.PropertyName == "SelectedClash") { _ = model.SelectedClash.Name; } };

            // With the model "P1-ME-A1.dwg" (discipline ME), only the tests starting with ME are
            // listed, so "EL-ST" is left out.
            Assert.Equal(new[] { "ME-EL", "ME-ST" }, model.DisciplineClashTests.Select(t => t.ClashTestName).OrderBy(n => n));
            // The index is looked up in DisciplineClashTests' own order, and setting it loads that
            // test's report.
            model.SelectedClashTestIndex = model.DisciplineClashTests.ToList().FindIndex(t => t.ClashTestName == "ME-ST");
            ClashResultsViewModel test = model.ClashResults;

            Assert.Equal(new[] { "Clash1", "Clash2" }, model.ClashesList.Select(c => c.Name));
            // The report holds two clashes: Clash1 is active and Clash2 is approved, so every
            // other count is zero.
            Assert.Equal(new[] { 2, 0, 1, 0, 1, 0 }, new[] { test.ClashCount, test.NewCount, test.ActiveCount, test.ReviewedCount, test.ApprovedCount, test.ResolvedCount });
            Assert.True(opened.HasData);
            Assert.Equal(new[] { "C:/Project/P1-ST-A1.dwg" }, opened.XrefList.Cast<string>());

            // The Approved filter narrows ClashesList to Clash2 alone.
            test.FilterStatus = FilterStatus.Approved;
            Assert.Equal("Clash2", model.ClashesList.Single().Name);

            string report = Path.Combine(folder, "ME-ST.xml");
            File.WriteAllText(report, File.ReadAllText(report).Replace("<status>Approved</status>", "<status>Resolved</status>"));
            // Setting the write time a minute ahead marks the edited report as changed for the
            // reload.
            File.SetLastWriteTime(report, DateTime.Now.AddMinutes(1));
            model.ReloadRefreshedClashTests();

            // The Approved filter still applies, and Clash2 is now resolved, so nothing is left in
            // the list.
            Assert.Empty(model.ClashesList);
            // The results object read before the reload now shows approved going from 1 to 0 and
            // resolved from 0 to 1.
            Assert.Equal(new[] { 0, 1 }, new[] { test.ApprovedCount, test.ResolvedCount });
        }

        [Fact]
        public void ConfigurationDefaultViewModel_WritesEachEditToTheFile_ChecksTheModelsName()
        {
            string file = Path.Combine(TestEnvironment.Root, "Edited.config");
            File.Copy(ClashReportTests.Data("Project.config"), file, true);
            // The model name here has no extension, and it still matches the naming format, as the
            // assertion on ModelMatchesFormat below shows.
            var model = new ConfigurationDefaultViewModel(new ConfigurationSettings(file), "P1-ME-A1");

            // No Save is called: each property set writes the file, which the fresh
            // ConfigurationSettings reads back.
            model.ClashTestSuffix = "_R";
            model.ClashReportFolder = "D:/Reports";
            var saved = new ConfigurationSettings(file);

            Assert.Equal("_R", saved.GetClashTestSuffix());
            Assert.Equal("D:/Reports", saved.GetClashReportFolder());
            Assert.True(model.ModelMatchesFormat);
            // "XX" is no known discipline, so this name fails the format check.
            Assert.False(new ConfigurationDefaultViewModel(saved, "P1-XX-A1").ModelMatchesFormat);
        }

        [Fact]
        public void ConfigurationDefaultsViewModel_ListsTheFoldersTemplatesByTheNameThatSelectsTheirFile()
        {
            string folder = Path.Combine(TestEnvironment.Root, "Templates");
            Directory.CreateDirectory(folder);
            // The template is listed by its file name without ".fm.xml", so "Pipe.fm.xml" appears
            // as "Pipe".
            File.Copy(ClashReportTests.Data("Project.config"), Path.Combine(folder, "Pipe.fm.xml"), true);
            // ConfigurationLocation is static, so this points every later reader at the test's
            // template folder.
            Settings.ConfigurationLocation = folder;
            var model = new ConfigurationDefaultsViewModel();

            Assert.Equal(new[] { "Pipe" }, model.ConfigurationDefaults);
            // Selecting the name loads that template's file as SelectedConfiguration.
            model.SelectedConfigurationName = model.ConfigurationDefaults.Single();
            Assert.Equal("C:/Project/Reports", model.SelectedConfiguration.ClashReportFolder);
        }

        [Fact]
        public void ClashPluginViewModel_ReadsThePluginsOfItsFolder()
        {
            string folder = Path.Combine(TestEnvironment.Root, "ViewPlugins");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Gamma.dll"), string.Empty);
            // "readme.txt" is not a .dll file, so only "Gamma" is listed.
            File.WriteAllText(Path.Combine(folder, "readme.txt"), string.Empty);
            // A separate support folder keeps this test's saved plug-in list apart from the other
            // plug-in test.
            ClashPluginObjects.SupportFolder = Path.Combine(TestEnvironment.Root, "ViewSupport");

            var model = new ClashPluginViewModel(folder);

            Assert.Equal(folder, model.PluginFolder);
            Assert.Equal(new[] { "Gamma" }, model.InstalledPlugins.Select(p => p.Name));
        }
    }
}
