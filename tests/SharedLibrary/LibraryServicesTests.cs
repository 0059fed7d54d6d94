/*
 * Tests for three shared-library services, each against real files under the temporary test root.
 * One test reads a project configuration, checks how model names are split into fields, then saves
 * and reloads it. Another points the update feed at a local file and checks the update events. The
 * third saves the enable flags of a folder's plug-ins and loads them back. The tests change static
 * settings, so they rely on the assembly's setting that stops tests running in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brasatro.Talsavio.CMSGlobal.Configuration;
using Brasatro.Talsavio.CMSGlobal.Interface.Plugins;
using Brasatro.Talsavio.CMSGlobal.Properties;
using Brasatro.Talsavio.Licensing.CMSClashlicensing;
using Xunit;
using static Brasatro.Talsavio.CMSGlobal.Clash.UpdateManagement.AddinUpdate;

namespace Brasatro.Tests.SharedLibrary
{
    public class LibraryServicesTests
    {
        public LibraryServicesTests()
        {
            // Calling the empty Ensure runs TestEnvironment's static constructor first, so
            // PROGRAMDATA, USERPROFILE and TEMP point into the test root before any service reads
            // them.
            TestEnvironment.Ensure();
        }

        [Fact]
        public void Configuration_ModelNameRules_AndSaveReload()
        {
            var configuration = new ConfigurationSettings(ClashReportTests.Data("Project.config"));

            // "P1-ME-A1.dwg" is split by the configuration's naming rules, giving the Discipline
            // field "ME" and the area "A1", and "ME" maps to the name "Mechanical".
            Assert.Equal("ME", configuration.GetFields("P1-ME-A1.dwg")["Discipline"]);
            Assert.Equal("A1", configuration.GetArea("P1-ME-A1.dwg"));
            Assert.Equal("Mechanical", configuration.Discipline("P1-ME-A1.dwg", DisciplineReturnType.Name));
            Assert.Equal("ST", configuration.Discipline("P1-ST-A2.nwd", DisciplineReturnType.Code));
            // "XX" is not a discipline this configuration knows, so the lookup yields null rather
            // than a code or a name.
            Assert.Null(configuration.Discipline("P1-XX-A1.dwg", DisciplineReturnType.Name));

            // The file name is moved into the test root, so Save writes a new file and leaves the
            // shared test data unchanged.
            configuration.FileName = Path.Combine(TestEnvironment.Root, "Saved.config");
            configuration.ClashTestSuffix = "_R";
            configuration.Save(false);
            var reloaded = new ConfigurationSettings(configuration.FileName);

            Assert.Equal("_R", reloaded.GetClashTestSuffix());
            // These values were never set in the test, so they show that untouched settings
            // survive the save and reload.
            Assert.Equal("C:/Project/Reports", reloaded.GetClashReportFolder());
            Assert.Equal("#FF0000FF", reloaded.ColorObject01Value);
            Assert.Equal("Structural", reloaded.Discipline("P1-ST-A2.dwg", DisciplineReturnType.Name));
            Assert.Equal("A2", reloaded.GetArea("P1-ST-A2.dwg"));
        }

        [Fact]
        public void CheckForUpdate_ReportsANewerFeedVersionOnceOtherwiseUpToDate()
        {
            string feed = Path.Combine(TestEnvironment.Root, "feed.xml");
            // Both feed settings get the same local file URI, so the check reads the test's file
            // and never a remote feed.
            Settings.Default.UpdateFeedUrl = Settings.Default.FreeUpdateFeedUrl = new Uri(feed).AbsoluteUri;
            var heard = new List<string>();
            UpdateNotify.OnUpdateAvailable += (sender, e) => heard.Add("update " + e.CurrentVersion);
            UpdateNotify.OnSoftwareUpToDate += (sender, e) => heard.Add("up to date " + e.CurrentVersion);

            File.WriteAllText(feed, "<item><version>1.2.3.4</version><url>file:///setup.exe</url></item>");
            // As the plug-ins do, the licence host's version is the installed one (the tests' own, 0.0.0.0).
            UpdateNotify.CheckForUpdate(false, InitializeLicense.HostAssembly);
            File.WriteAllText(feed, "<item><version>0.0.0.0</version></item>");
            UpdateNotify.CheckForUpdate(false, InitializeLicense.HostAssembly);

            // Exactly one event per check, in call order.
            Assert.Equal(new[] { "update 1.2.3.4", "up to date 0.0.0.0" }, heard);
        }

        [Fact]
        public void ClashPluginObjects_SavesThePluginsOfTheFolderAndLoadsThemBack()
        {
            string folder = Path.Combine(TestEnvironment.Root, "Plugins");
            Directory.CreateDirectory(folder);
            // The plug-in files are empty, so only their names in the folder matter here.
            File.WriteAllText(Path.Combine(folder, "Alpha.dll"), string.Empty);
            File.WriteAllText(Path.Combine(folder, "Beta.dll"), string.Empty);
            // SupportFolder is static and is where Save writes ClashPluginObjects.xml, as the last
            // assertion checks.
            ClashPluginObjects.SupportFolder = Path.Combine(TestEnvironment.Root, "Support");

            var installed = new ClashPluginObjects { PluginFolder = folder };
            installed.Load(false);
            installed.Find(p => p.Name == "Beta").IsEnabled = false;
            installed.Save(false);
            var reloaded = new ClashPluginObjects { PluginFolder = folder };
            reloaded.Load(false);

            // The names are sorted because the test does not rely on the load order.
            Assert.Equal(new[] { "Alpha True", "Beta False" }, reloaded.Select(p => p.Name + " " + p.IsEnabled).OrderBy(s => s));
            Assert.True(File.Exists(Path.Combine(ClashPluginObjects.SupportFolder, "ClashPluginObjects.xml")));
        }
    }
}
