/*
 * Checks that NWClashReports writes a reviewed clash from an XML report back into the in-memory
 * COM clash tests. Each test builds a fresh COM state holding one test "ME-ST" with one result
 * "Clash1", opens a document, copies the sample report to a file of its own and takes the single
 * row the review lists as updated. The first test follows status, comments and ids through a save
 * and reload; the second adds a document comment first.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Navisworks.Api.ComApi;
using Autodesk.Navisworks.Api.Interop.ComApi;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.Navisworks.Plugins.ClashManagement;
using Xunit;
using Application = Autodesk.Navisworks.Api.Application;

namespace Brasatro.Tests.Navisworks
{
    public class NWClashReportsTests
    {
        [Fact]
        public void ReviewedClash_IsWrittenBackWithStatusAndNewComments_WhoseIdsAreFound()
        {
            TestEnvironment.Ensure();
            // State is static, so a new one per test restarts the comment numbering and empties
            // the clash tests.
            ComApiBridge.State = new InwOpState10();
            var clashTest = new InwOclClashTest { name = "ME-ST" };
            var result = new InwOclTestResult { name = "Clash1", status = nwETestResultStatus.nwETestResultNew };
            clashTest.results().Add(result);
            ((InwOpClashElement)ComApiBridge.State.Plugins()[1]).Tests().Add(clashTest);
            Application.OpenDocument("Site.nwd");
            string file = Path.Combine(TestEnvironment.Root, "ME-ST.xml");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Navisworks", "ME-ST.xml"), file, true);
            // The Review pane's row of the clash (its view model, WPF, saves the report when the row's clash changes).
            var review = new ClashResultReviewObject("ME-ST", file, File.GetLastWriteTime(file), null);
            ClashResult row = review.UpdatedClashResults.Single();
            bool saveRequested = false;
            // The flag is set only by a ClashComments change raised while
            // ClashResultsBase.SaveRequired is true.
            row.PropertyChanged += (sender, e) => saveRequested |= e.PropertyName == "ClashComments" && ClashResultsBase.SaveRequired;

            NWClashReports.UpdateClashResults("ME-ST", row);

            Assert.Equal(nwETestResultStatus.nwETestResultReviewed, result.status);
            Assert.Equal(new[] { "carol: Pipe lowered", "carol: Checked on site" }, result.Comments().Select(c => c.User + ": " + c.Body));
            // The ids come back as strings; the fresh state's counter starts at zero, so 1 and 2
            // are the first two ids its factory can give.
            Assert.Equal(new[] { "1", "2" }, NWClashReports.GetCommentID("ME-ST", "Clash1").Cast<string>());
            // The review's save keeps the applied comments' ids, so the next review lists no new comments.
            Assert.True(saveRequested);
            review.ClashResults.Save(true, false);
            var report = new ClashResultReviewObject("ME-ST", file, File.GetLastWriteTime(file), null);
            // The reloaded report lists three comments for Clash1 with ids 1, 1 and 2, the last
            // two matching the ids read above.
            Assert.Equal(new[] { 1d, 1d, 2d }, report.ClashResults["Clash1"].Comments.Select(c => c.ID));
            // Null, not an empty list, stands for a report with nothing left to apply.
            Assert.Null(report.UpdatedClashResults);
        }

        [Fact]
        public void ReviewedClash_GetsItsNewComments_WhenTheDocumentHoldsMoreCommentsThanTheClash()
        {
            TestEnvironment.Ensure();
            ComApiBridge.State = new InwOpState10();
            var clashTest = new InwOclClashTest { name = "ME-ST" };
            // status is left at its default, the first member nwETestResultNew.
            var result = new InwOclTestResult { name = "Clash1" };
            clashTest.results().Add(result);
            ((InwOpClashElement)ComApiBridge.State.Plugins()[1]).Tests().Add(clashTest);
            Application.OpenDocument("Site.nwd");
            // This comment goes to the document, not to Clash1, so the document holds one comment
            // more than the clash.
            Application.ActiveDocument.CurrentComments.Value.Add("Comment on another clash");
            string file = Path.Combine(TestEnvironment.Root, "ME-ST-2.xml");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Navisworks", "ME-ST.xml"), file, true);
            ClashResult row = new ClashResultReviewObject("ME-ST", file, File.GetLastWriteTime(file), null).UpdatedClashResults.Single();

            NWClashReports.UpdateClashResults("ME-ST", row);

            Assert.Equal(new[] { "Pipe lowered", "Checked on site" }, result.Comments().Select(c => c.Body));
            // Here the row's three comments are expected to carry ids 1, 2 and 3.
            Assert.Equal(new[] { 1d, 2d, 3d }, row.Comments.Select(c => c.ID));
        }
    }
}
