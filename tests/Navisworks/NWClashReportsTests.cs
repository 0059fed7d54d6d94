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
            ComApiBridge.State = new InwOpState10();
            var clashTest = new InwOclClashTest { name = "ME-ST" };
            var result = new InwOclTestResult { name = "Clash1", status = nwETestResultStatus.nwETestResultNew };
            clashTest.results().Add(result);
            ((InwOpClashElement)ComApiBridge.State.Plugins()[1]).Tests().Add(clashTest);
            Application.OpenDocument("Site.nwd");
            var report = new ClashResults { ClashName = "ME-ST" };
            report.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Navisworks", "ME-ST.xml"));

            NWClashReports.UpdateClashResults("ME-ST", report["Clash1"]);

            Assert.Equal(nwETestResultStatus.nwETestResultReviewed, result.status);
            Assert.Equal(new[] { "carol: Pipe lowered", "carol: Checked on site" }, result.Comments().Select(c => c.User + ": " + c.Body));
            Assert.Equal(new[] { "1", "2" }, NWClashReports.GetCommentID("ME-ST", "Clash1").Cast<string>());
        }
    }
}
