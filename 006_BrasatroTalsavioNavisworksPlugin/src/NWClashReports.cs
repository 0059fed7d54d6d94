/*
 * Pushes review data from clash report XML files back into Navisworks clash tests through the COM
 * API, and reads comment IDs back out. GetClashTests finds the clash plugin among the COM state's
 * plugins, and every other method starts from it. ClashTestsToUpdate picks the XML files whose
 * content matches a comment-ID pattern and whose name equals a clash test. UpdateClashResults
 * opens one such file through a ClashResults object whose events drive a Progress bar and, on
 * completion, apply each result's status and new comments to Navisworks. The test name and
 * ClashResults are held in static fields read by the event handlers, so they are set before Open
 * is called.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.ComApi;
using Autodesk.Navisworks.Api.Interop.ComApi;
using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using System.IO;
using System.Text.RegularExpressions;
using Diag = Brasatro.Talsavio.CMSGlobal.Diagram;
using IO = Brasatro.Talsavio.CMSGlobal.IO;
using NW = Autodesk.Navisworks.Api.Interop.ComApi;

namespace Brasatro.Talsavio.Navisworks.Plugins.ClashManagement
{
    /// <summary>
    /// All members are static, so the fields below are shared by every call and by the event
    /// handlers.
    /// </summary>
    public class NWClashReports
    {
        /// <summary>
        /// object used in plugin framework to display progress
        /// bar for long running events.
        /// </summary>
        public static Progress UpdateClashReportProgress;
        /// <summary>
        /// Set by UpdateClashResults before Open, and read by OnOpenComplete to walk the results
        /// and save them.
        /// </summary>
        private static ClashResults ClashList;
        /// <summary>
        /// Test name used to match the Navisworks clash test and to label the progress
        /// sub-operations; it is set before Open so the handlers see it.
        /// </summary>
        private static string sClashTestName;
        /// <summary>
        /// Set to true at the end of OnOpenComplete, after all results are processed and any save
        /// is done.
        /// </summary>
        public static bool IsUpdateComplete = true;
        /// <summary>
        /// Creates a comma delinated list of required Navisworks items 
        /// to be stored in the Clash Report.
        /// </summary>
        /// <param Name="sClashTestName"></param>
        /// <param Name="sClashName"></param>
        /// <returns></returns>
        public static StringCollection GetCommentID(
            string sClashTestName,
            string sClashName)
        {
            // Returns an empty collection when the clash plugin is missing or no test and result
            // pair matches; names are compared case-sensitively here, unlike in
            // _UpdateClashResults.
            System.Collections.Specialized.StringCollection selectionList =
                new System.Collections.Specialized.StringCollection();
            NW.InwOpClashElement oCTests = GetClashTests();
            if (oCTests != null)
            {
                // Every test with the given name is searched, not just the first, so tests sharing
                // a name each contribute comment IDs.
                foreach (NW.InwOclClashTest test in oCTests.Tests())
                {
                    if (test.name == sClashTestName)
                    {
                        foreach (NW.InwOclTestResult oResult 
                            in test.results())
                        {
                            if (oResult.name == sClashName)
                            {
                                NW.InwCommentsColl ioCommentsColl =
                                    oResult.Comments();
                                // The COM comments collection is indexed from 1, so j runs from 1
                                // through Count inclusive.
                                for (int j = 1; j <= ioCommentsColl.Count; j++)
                                {
                                    // A comment that fails to cast or read is skipped silently,
                                    // and the remaining comments are still collected.
                                    try
                                    {
                                        NW.InwOpComment ioComment = 
                                            (NW.InwOpComment)ioCommentsColl[j];
                                        selectionList.Add(
                                            ioComment.nwID.ToString());
                                    }
                                    catch { }
                                } // for j...
                            } // if Result...
                        } // foreach Result...
                    } // if Test...
                }// for i...
            }
            return selectionList;
        }
        /// <summary>
        /// Scans the COM state's plugins and returns the first one whose ObjectName is
        /// nwOpClashElement, or null if none is loaded; every caller checks for null before using
        /// it.
        /// </summary>
        internal static NW.InwOpClashElement GetClashTests()
        {
            NW.InwOpClashElement oCTests = null;
            NW.InwOpState10 oState = ComApiBridge.State;
            foreach (NW.InwBase oPlugin in oState.Plugins())
            {
                if (oPlugin.ObjectName == "nwOpClashElement")
                {
                    oCTests = (NW.InwOpClashElement)oPlugin;
                    break;
                }
            }
            return oCTests;
        }
        
        /// <summary>
        /// For each clash report results file in the folder, 
        /// check to see if a comment has been added 
        /// that requires writing to a clash report,  
        /// </summary>

        public static bool ClashTestsToUpdate(
            out ClashResultReviewObjects _TestsToUpdate)
        {
            // The out collection is created first, so callers get an empty list rather than null
            // on every early return.
            _TestsToUpdate = new ClashResultReviewObjects();
            if (string.IsNullOrEmpty(
                cmsNWRibbon.ModelClashSettings.ClashResultsFolder))
            {
                // With no results folder configured there is nothing to check, and true means no
                // tests need updating.
                return true;
            }
            string[] files = Directory.GetFiles(
                cmsNWRibbon.ModelClashSettings.ClashResultsFolder,
                "*.xml");
            // The alternation sits at the top level, so a file matches either on a comment tag
            // whose id attribute starts with a five-digit number from 10000 to 19999, such as
            // <comment id="10042", or on such a number followed by a decimal part and a quote
            // anywhere in the file, such as 12345.6". The 10000 floor lines up with the ID check
            // in _UpdateClashResults.
            Regex regx = new Regex(
                "<comment(( .* )|( ))id=\"(1\\d{4})|((1\\d{4}\\.\\d{1,})\")",
                RegexOptions.None);
            // If the clash plugin is missing, no file is read and the method returns true.
            NW.InwOpClashElement oCTests = GetClashTests();
            if (oCTests != null)
            {
                foreach (string sFile in files)
                {
                    bool bContainsNewComments = false;
                    FileInfo fileInfo = new FileInfo(sFile);
                    // Each file is read whole into memory only to test it against the pattern.
                    using (StreamReader sr = new StreamReader(sFile))
                    {
                        String Content = sr.ReadToEnd();
                        bContainsNewComments =
                            regx.IsMatch(Content);
                    }
                    if (bContainsNewComments == true)
                    {
                        foreach (NW.InwOclClashTest test in oCTests.Tests())
                        {
                            // A file is tied to a test only by its name without extension,
                            // compared case-sensitively, so Results.xml matches a test named
                            // Results.
                            if (test.name == Path.GetFileNameWithoutExtension(
                                sFile))
                            {
                                try
                                {
                                    // Reading the first result acts as a check; if it throws, the
                                    // exception is logged and the test is not added.
                                    var result = 
                                        (NW.InwOclTestResult)test.results()[1];
                                    _TestsToUpdate.Add(
                                        new ClashResultReviewObject(
                                            Path.GetFileNameWithoutExtension(
                                                sFile), 
                                            sFile, 
                                            fileInfo.LastWriteTime,
                                            cmsNWRibbon.ClashConfiguration));
                                    // Stops after the first test with the file's name, so each
                                    // file adds at most one review object.
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex.Message);
                                }
                            }// if Test Name...
                        } // Foreach test
                    } // if New Comments
                } // foreach test result File
            }
            // Returns true when nothing needs updating; for example, two qualifying files give
            // Count 2 and a result of false.
            return _TestsToUpdate.Count == 0;
        }

        /// <summary>
        /// Saves a test result whether it passed or failed.
        /// </summary>

        private static void _UpdateClashResults(
            string sClashTestName, 
            ClashResult _clashData)
        {
            NW.InwOpClashElement oCTests = null;
            // This counts the active document's CurrentComments, not this result's comments. It is
            // read once per call and then serves as the running ID for every matched result.
            int _comments = Autodesk.Navisworks.Api.Application
                .ActiveDocument.CurrentComments.Value.Count;
            // A failure locating the plugin is logged and treated like a missing plugin, which
            // ends the call.
            try
            {
                oCTests = GetClashTests();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            if (oCTests == null)
            {
                return;
            }
            // Only the first test whose name matches exactly is processed; TestCaseSatisfied then
            // stops the outer loop.
            bool TestCaseSatisfied = false;
            foreach (NW.InwOclClashTest test in oCTests.Tests())
            {
                if (TestCaseSatisfied)
                {
                    break;
                }
                if (sClashTestName == test.name)
                {
                    foreach (NW.InwOclTestResult result in test.results())
                    {
                        bool bApproved = false;
                        bool bResolved = false;
                        // Result names are compared case-insensitively, so CLASH1 in the report
                        // matches Clash1 in Navisworks, and every matching result in the test is
                        // updated.
                        if (result.name.ToLower() 
                            != _clashData.Name.ToLower())
                        {
                            continue;
                        }
                        //This block passes the status to Clash UI. 
                        //The Clash Manager will need to edit the report
                        //to approve or resolve results 
                        //There is no SDK function to do this.
                        if (_clashData.ResultStatus == 
                            Brasatro.Talsavio.CMSGlobal.
                            ClashReports.Status.New)
                        {
                            result.status =
                                NW.nwETestResultStatus
                                .eTestResultStatus_ACTIVE;
                        }
                        else if (_clashData.ResultStatus == 
                            Brasatro.Talsavio.CMSGlobal.
                            ClashReports.Status.Approved)
                        {
                            result.status =
                                NW.nwETestResultStatus
                                .eTestResultStatus_APPROVED;
                        }
                        else if (
                            _clashData.ResultStatus == 
                                Brasatro.Talsavio.CMSGlobal.
                                ClashReports.Status.Reset)
                        {
                            // Reset maps back to the NEW status, while the report's New maps to
                            // ACTIVE.
                            result.status =
                                NW.nwETestResultStatus
                                .eTestResultStatus_NEW;
                        }
                        else if 
                            (_clashData.ResultStatus == 
                                Brasatro.Talsavio.CMSGlobal.
                                ClashReports.Status.Resolved)
                        {
                            result.status =
                                NW.nwETestResultStatus
                                .eTestResultStatus_RESOLVED;
                        }
                        else if (_clashData.ResultStatus == 
                            Brasatro.Talsavio.CMSGlobal.
                            ClashReports.Status.Reviewed)
                        {
                            // Any other report status leaves the Navisworks status as it was, and
                            // the comment scan below can still override whatever was set here.
                            result.status =
                                NW.nwETestResultStatus
                                .eTestResultStatus_REVIEWED;
                        }

                        /*First check to make sure we aren't just 
                         * over writing comments. 
                          */
                        try
                        {
                            // Only comments the report marks as new are pushed; if the cast to
                            // Comments yields null, no comments are written for this result.
                            Comments comments = _clashData.Comments.
                                GetNewComments() as Comments;
                            if (comments != null)
                            { 
                                for (int i = 0; i < comments.Count; i++) 
                                {
                                    Comment comment = comments[i] 
                                        as Comment;
                                    try
                                    {
                                        // A fresh COM comment object is created for each report
                                        // comment, and its User and Body are copied from that
                                        // comment.
                                        NW.InwOpState10 ons =
                                            ComApiBridge.State;
                                        NW.InwOpComment newcomment =
                                            ons.ObjectFactory(NW.nwEObjectType
                                                .eObjectType_nwOpComment, null,
                                                    null) as NW.InwOpComment;
                                        newcomment.User = comment.User;
                                        newcomment.Body = comment.Body;
                                        // When the result has no comments, the first new comment
                                        // is added without checks. Any later comments then go
                                        // through the scan branch. For example, three new
                                        // comments give one direct add and then two scans over
                                        // the result's comments.
                                        if (result.Comments().Count == 0)
                                        {
                                            // Triple newlines are stripped only on this
                                            // first-comment path; comments added in the scan
                                            // branch keep their body as written.
                                            newcomment.Body = 
                                                comment.Body.Replace(
                                                    "\n\n\n", "");
                                            result.Comments().Add(newcomment);
                                            try
                                            {
                                                // The report comment takes the next running ID, for
                                                // example 6 when the document had 5 current
                                                // comments; a failure while setting it is ignored.
                                                comment.ID = 
                                                    _comments =
                                                    _comments + 1;
                                            }
                                            catch { }
                                            
                                            // Setting the shared save flag makes the callers write
                                            // the report back after processing.
                                            ClashResultsBase.SaveRequired = true;
                                            continue;
                                        }
                                        else
                                        {
                                            // The result's comment count grows inside this loop and
                                            // is re-read on every pass, so each addition lengthens
                                            // the scan by one.
                                            for (int j = 1; 
                                                 j <= result.Comments().Count; 
                                                 j++)
                                            {
                                                // Each existing comment is checked in turn, and a
                                                // body containing Approved By: or Resolved By: sets
                                                // the status instead of adding the new comment on
                                                // that pass.
                                                NW.InwOpComment _comment
                                                    = result.Comments()[j]
                                                        as NW.InwOpComment;
                                                if (_comment.Body.Contains(
                                                    "Approved By:"))
                                                {
                                                    result.status =
                                                        NW.nwETestResultStatus
                                                        .eTestResultStatus_APPROVED;
                                                }
                                                else if (_comment.Body.Contains(
                                                    "Resolved By:"))
                                                {
                                                    result.status =
                                                        NW.nwETestResultStatus
                                                        .eTestResultStatus_RESOLVED;
                                                }
                                                else if (comment.ID >= 10000d)
                                                {
                                                    // The new comment is added only while the report
                                                    // comment's ID is at least 10000. Once it is added,
                                                    // the ID is replaced by the running counter, so with
                                                    // 5 document comments it becomes 6, and later passes
                                                    // of this scan no longer add it.
                                                    result.Comments().Add(
                                                            newcomment);
                                                    // Resolve is checked before Approve, so a body
                                                    // containing both words marks the result RESOLVED.
                                                    if (newcomment.Body.Contains(
                                                        "Resolve"))
                                                    {
                                                        result.status =
                                                            NW.nwETestResultStatus
                                                            .eTestResultStatus_RESOLVED;
                                                    }
                                                    else if (
                                                        newcomment.Body.Contains(
                                                            "Approve"))
                                                    {
                                                        result.status =
                                                            NW.nwETestResultStatus
                                                            .eTestResultStatus_APPROVED;
                                                    }
                                                    comment.ID = 
                                                        _comments = 
                                                        _comments + 1;
                                                    ClashResultsBase.SaveRequired = true;
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure on one comment is logged, and the next comment
                                        // is still processed.
                                        Console.WriteLine(ex.Message);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure while getting the new comments is logged, and processing
                            // moves on to the next result.
                            Console.WriteLine(ex.Message);
                        }
                    }
                    // Set after the first matching test is fully processed, even if none of its
                    // results matched, so later tests are never examined.
                    TestCaseSatisfied = true;
                }
            }
        }
        /// <summary>
        /// Batch process for auto updating clash reports.
        /// </summary>
        public static void UpdateClashResults(
            ClashResultReviewObject _croUpdate)
        {
            // The test name and results list are stored in static fields before the handlers are
            // attached and Open is called, because the handlers read them.
            sClashTestName = _croUpdate.ClashTestName;
            string sFilePath = _croUpdate.ClashTestFileName;
            ClashList = _croUpdate.ClashResults;
            ClashList.OnOpenComplete +=
                new ClashPropertiesEventhandler(
                    ClashList_OnOpenComplete);
            ClashList.OnOpenStarted +=
                new ClashPropertiesEventhandler(
                    ClashList_OnOpenStarted);
            ClashList.OnPercentCompleteChanged +=
                new ClashPropertiesEventhandler(
                    ClashList_OnPercentCompleteChanged);
            ClashList.ClashName = sClashTestName;
            // When ClashList raises its open events, they drive the handlers below: the start and
            // percent events update progress, and completion triggers the per-result update.
            ClashList.Open(sFilePath);
            // Saves the report when a comment write has set the shared flag.
            if (ClashResultsBase.SaveRequired)
            {
                ClashList.Save(false, false);
            }
        }

        private static void ClashList_OnPercentCompleteChanged(
            object sender, ClashPropertiesEventArgs e)
        {
            // Forwards the fraction complete to the progress bar; any failure, including an unset
            // UpdateClashReportProgress, is logged rather than thrown.
            try
            {
                UpdateClashReportProgress.Update(e.FractionComplete);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }

        private static void ClashList_OnOpenStarted(
            object sender, 
            ClashPropertiesEventArgs e)
        {
            try
            {
                // Starts a progress sub-operation labelled with the current test name, which must
                // already be stored in sClashTestName.
                UpdateClashReportProgress.BeginSubOperation(
                    e.FractionComplete, 
                    sClashTestName);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private static void ClashList_OnOpenComplete(object sender, ClashPropertiesEventArgs e)
        {
            try
            {
                // Ends the open's sub-operation and starts a second one at 0 for the per-result
                // updates.
                UpdateClashReportProgress.EndSubOperation() ;
                UpdateClashReportProgress.BeginSubOperation(
                    0, 
                    sClashTestName + " Details.");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            // Each result is processed separately, so a failure on one is logged and the loop
            // continues.
            for (int i = 0; i < ClashList.Count; i++)
            {
                ClashResult clashData = ClashList[i];
                try
                {

                    UpdateClashReportProgress.
                        WorkingFileName = clashData.Name;
                            _UpdateClashResults(
                                sClashTestName, 
                                clashData);
                    // Multiplying by 1.00 forces floating-point division; with 4 results the loop
                    // reports 0, 0.25, 0.5 and 0.75, each value being the finished result's index
                    // over Count.
                    UpdateClashReportProgress.Update(
                        ( i * 1.00)/( ClashList.Count));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            // Writes the report once, after all results, if any comment was added.
            if (ClashResultsBase.SaveRequired)
            {
                ClashList.Save(false, false);
            }
            try
            {
                UpdateClashReportProgress.EndSubOperation();
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            // Set last, after the save and the progress cleanup.
            IsUpdateComplete = true;
        }
        /// <summary>
        /// Saves a test result whether it passed or failed.
        /// </summary>
        public static void UpdateClashResults(
            string sClashTestName, 
            ClashResult _clashData)
        {
            // Public entry point that applies a single result to the named test without opening a
            // report or touching progress.
            _UpdateClashResults(sClashTestName, _clashData);
        }
    } // public class NWClashReports
}
