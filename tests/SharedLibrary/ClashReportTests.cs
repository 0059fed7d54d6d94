/*
 * Tests the shared clash-report classes: reading one clash test of an XML report into
 * ClashResults, counting, filtering and finding clashes by drawing or entity handle, adding and
 * saving comments, finding a model's clash-test files in a report folder, and model-change events.
 * Tests that change a report work on a new GUID-named copy of the sample under the test root, so
 * the bundled data file stays as it is. xUnit makes a new instance for each test, so the
 * constructor's environment setup runs before every one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.CMSGlobal.Configuration;
using Xunit;

namespace Brasatro.Tests.SharedLibrary
{
    public class ClashReportTests
    {
        public ClashReportTests()
        {
            TestEnvironment.Ensure();
        }

        internal static string Data(string name)
        {
            // Sample files are read from Data/SharedLibrary under the test binaries' base
            // directory; the AutoCAD tests load their report from here too.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "SharedLibrary", name);
        }

        private static ClashResults OpenCopy(out string file)
        {
            file = Path.Combine(TestEnvironment.Root, Guid.NewGuid().ToString("N") + ".xml");
            File.Copy(Data("Clashes.xml"), file);
            // The clash-test name picks which test in the report file is loaded.
            var results = new ClashResults { ClashName = "ME-ST" };
            results.Open(file);
            return results;
        }

        [Fact]
        public void OpenReport_GivesResultsObjectsPointsCommentsCounts_FiltersAndLooksUpByHandle()
        {
            ClashResults results = OpenCopy(out string file);

            Assert.Equal(new[] { "Clash1", "Clash2" }, results.Select(r => r.Name));
            ClashResult clash = results["Clash1"];
            Assert.Equal(Status.Active, clash.ResultStatus);
            Assert.Equal("Pipe runs through the beam", clash.Comments.Single().Body);
            Assert.Equal("alice", clash.Comments.Single().User);
            Assert.Equal(new[] { "2A", "3B" }, clash.ClashObjects.Select(o => o.EntityHandle));
            Assert.Equal("P1-ST-A1.dwg", clash.Member02.Name);
            // A descriptor for clash object index 1 is named #1 and gives back that object from
            // the clash.
            var second = new Brasatro.Talsavio.CMSGlobal.ClashReports.Converters.ClashMemberDescriptor(clash.ClashObjects, 1);
            Assert.Equal("#1", second.Name);
            Assert.Same(clash.ClashObjects[1], second.GetValue(clash));
            Assert.Equal(1.5, clash.Location.ClashPointLocation.X);
            // The clash matches its node however the status text is cased (the setter writes FalsePositive as "Falsepositive").
            XmlNode node = ClashResultsBase.XmlClashDocument.SelectSingleNode(string.Format(ClashResultsBase.S_SCLASHRESULT, "Clash1"));
            node["status"].InnerText = "active";
            Assert.True(clash.Equals(node));
            Assert.Null(new Comments().LastModifiedBy);
            Assert.Equal(DateTime.MinValue, new Comments().LastModifiedDate);
            // For the mechanical drawing, both clashes count with no filter and one of them is
            // approved. A drawing that appears in no clash counts 0.
            Assert.Equal(2, results.ClashesByDrawingStatusCount("P1-ME-A1.dwg", FilterStatus.None));
            Assert.Equal(1, results.ClashesByDrawingStatusCount("P1-ME-A1.dwg", FilterStatus.Approved));
            Assert.Equal(0, results.ClashesByDrawingStatusCount("P1-EL-A1.dwg", FilterStatus.None));

            // Setting FilterStatus limits the lookups below to approved clashes.
            results.FilterStatus = FilterStatus.Approved;
            ClashResult approved = results.ClashesByDrawing("P1-ST-A1.dwg").Single();
            Assert.Equal("Clash2", approved.Name);
            Assert.True(approved.Member01.IsXref);
            Assert.False(approved.Member02.IsXref);
            Assert.Equal("Clash2", results.ClashesByEntityHandle("5D").Single().Name);
            // With both handles and false, the lookup finds the clash that holds both. A handle
            // that is in no clash gives null rather than an empty result.
            Assert.Equal("Clash1", results.ClashesByEntityHandle("2A", "3B", false).Single().Name);
            Assert.Null(results.ClashesByEntityHandle("7F"));
        }

        [Fact]
        public void AddedComment_IsSavedWithIdUserAndDate_ApprovedClashCommentsReadOnly()
        {
            ClashResults results = OpenCopy(out string file);
            ClashResult clash = results["Clash1"];
            int added = 0;
            clash.OnClashCommentAdded += delegate { added++; };

            // The new comment goes in at index 1, after the report's existing one, and the handler
            // counts the event it raises.
            clash.Comments.Add(Status.Active);
            Comment comment = clash.Comments[1];
            comment.Body = "Pipe lowered";
            results.Save(true, false);

            Assert.Equal(1, added);
            var saved = new XmlDocument();
            saved.Load(file);
            XmlNode node = saved.SelectSingleNode("//clashtest[@name='ME-ST']//clashresult[@name='Clash1']/comments/comment[body='Pipe lowered']");
            // The saved id attribute is read as a double with XmlConvert and must equal the
            // comment's ID.
            Assert.Equal(comment.ID, XmlConvert.ToDouble(node.Attributes["id"].Value));
            Assert.Equal(Environment.UserName, node["user"].InnerText);
            // Only the year of the created date is compared, not the full save time.
            Assert.Equal(DateTime.Now.Year.ToString(), node.SelectSingleNode("createddate/date/@year").Value);
            Assert.Equal("1", saved.SelectSingleNode("//clashtest[@name='ME-ST']/summary/@active").Value);
            // The other clash test in the same file keeps its single comment, so saving ME-ST
            // leaves it alone.
            Assert.Single(saved.SelectNodes("//clashtest[@name='ME-EL']//comment"));
            Assert.False(clash.Comments.IsReadOnly);
            // Clash2, the approved clash, has read-only comments, while the active Clash1 does
            // not.
            Assert.True(results["Clash2"].Comments.IsReadOnly);
        }

        [Fact]
        public void ClashTestCollection_FindsTheModelsTestsInTheReportFolder()
        {
            string folder = Path.Combine(TestEnvironment.Root, "Reports");
            Directory.CreateDirectory(folder);
            // Of the four copies, only the two CT_ files that name ME are expected for the ME
            // model; CT_EL-ST names no ME and ME-notes has no CT_ prefix.
            foreach (string name in new[] { "CT_ME-ST", "CT_ME-EL", "CT_EL-ST", "ME-notes" })
            {
                // Overwrite is true, so the copy also succeeds when the folder already holds these
                // files from an earlier run.
                File.Copy(Data("Clashes.xml"), Path.Combine(folder, name + ".xml"), true);
            }
            var configuration = new ConfigurationSettings(Data("Project.config")) { ClashReportFolder = folder, ProjectFolder = TestEnvironment.Root };
            var tests = new ClashTestCollection(configuration) { ActiveModelName = "P1-ME-A1.dwg" };

            Assert.True(tests.CheckForClashTests());
            Assert.Equal(new[] { "CT_ME-EL", "CT_ME-ST" }, tests.Select(t => t.ClashTestName).OrderBy(n => n));
            // A test's working copy lives under Reports in the TEMP folder, not in the report
            // folder.
            Assert.Equal(Path.Combine(Environment.GetEnvironmentVariable("TEMP"), "Reports", "CT_ME-ST.xml"), tests["CT_ME-ST"].WorkingFileName);
        }

        [Fact]
        public void ModelCollection_AnotherActiveModelRaisesModelLoadedOnce_TheSameOneDoesNot()
        {
            // The first model is set in the initializer, before the handler is attached, so that
            // change is not recorded.
            var models = new ModelCollection { ActiveModelName = "P1-ME-A1.dwg" };
            var previous = new List<string>();
            models.OnModelLoaded += (sender, e) => previous.Add(e.PreviousModel);

            // Setting the same name again raises nothing. Switching to another model raises one
            // event whose PreviousModel is the old name.
            models.ActiveModelName = "P1-ME-A1.dwg";
            models.ActiveModelName = "P1-ST-A1.dwg";

            Assert.Equal(new[] { "P1-ME-A1.dwg" }, previous);
        }
    }
}
