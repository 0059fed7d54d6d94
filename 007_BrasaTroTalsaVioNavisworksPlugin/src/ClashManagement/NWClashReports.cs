/*
 * Carries clash review data from XML report files in a configured folder into the clash tests of
 * the open Navisworks document, through the COM API. ClashTestsToUpdate picks out report files
 * that hold comments with five-digit IDs and that match a clash test by name. UpdateClashResults
 * opens one report and hooks its events to a shared Progress object. When the open completes, each
 * clash in the report is pushed into the matching Navisworks result as a status change and new
 * comments, and the report is saved if a save was flagged. State passes between these steps
 * through static fields, so one update runs at a time and UpdateClashReportProgress must be
 * assigned first.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Interop.ComApi;

using Application = Autodesk.Navisworks.Api.Application;
using Comment = Brasatro.Talsavio.CMSGlobal.ClashReports.Comment;
using System.Collections.Specialized;
using Autodesk.Navisworks.Api.ComApi;

namespace Brasatro.Talsavio.Navisworks.Plugins.ClashManagement
{
    /// <summary>
    /// All members are static, so the fields below are shared by every caller and by the event
    /// handlers.
    /// </summary>
    public class NWClashReports
    {
        /// <summary>
        /// Set back to true when the open-complete handler finishes a report; it starts true and
        /// nothing in this class sets it false.
        /// </summary>
        public static bool IsUpdateComplete = true;
        /// <summary>
        /// The report being processed; set by UpdateClashResults and read by the open-complete
        /// handler.
        /// </summary>
        private static ClashResults ClashList;
        /// <summary>
        /// Clash test name of the report being processed, used to find the Navisworks test and to
        /// label progress sub-operations.
        /// </summary>
        private static String sClashTestName;

        /// <summary>
        /// Must be assigned by the caller before UpdateClashResults; if it is null, each handler's
        /// calls throw, and the exception is caught and written to the console.
        /// </summary>
        public static Progress UpdateClashReportProgress;

        /// <summary>
        /// Returns the COM nwID, as text, of every comment on each result named sClashName in tests
        /// named sClashTestName; both matches are exact and case-sensitive. The result is empty
        /// when the clash plugin is absent or nothing matches.
        /// </summary>
        public static StringCollection GetCommentID(String sClashTestName, String sClashName)
        {
            StringCollection scCommentID = new StringCollection();

            // The parameter sClashTestName hides the static field of the same name inside this
            // method.
            InwOpClashElement oClashElementPlugin = GetClashTests();
            if(oClashElementPlugin != null)
            {
                foreach (InwOclClashTest clashTest in oClashElementPlugin.Tests())
                {
                    if(clashTest.name == sClashTestName)
                    {
                        foreach(InwOclTestResult InwOclTestResult in clashTest.results())
                        {
                            if(InwOclTestResult.name == sClashName)
                            {
                                InwCommentsColl comments = InwOclTestResult.Comments();
                                // COM collections are 1-based.
                                for (int i = 1; i <= comments.Count; i++)
                                {
                                    // A comment that fails the cast or the ID read is skipped
                                    // silently, so the returned list can be shorter than the
                                    // collection.
                                    try
                                    {
                                        InwOpComment comment = (InwOpComment)comments[i];
                                        scCommentID.Add(comment.nwID.ToString());

                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            return scCommentID;
        }

        /// <summary>
        /// Scans the COM state's plugin records for the first one whose ObjectName is
        /// nwOpClashElement and returns it; returns null when there is none, and every caller
        /// checks for that.
        /// </summary>
        internal static InwOpClashElement GetClashTests()
        {
            InwOpState10 oState = Autodesk.Navisworks.Api.ComApi.ComApiBridge.State;
            InwOpClashElement oClashElementPlugin = null;
            // Get Clash Tests from Navisworks file.
            foreach (InwBase oPluginRecord in oState.Plugins())
            {
                if (oPluginRecord.ObjectName == "nwOpClashElement")
                {
                    oClashElementPlugin = (InwOpClashElement)oPluginRecord;
                    break;
                }
            }
            return oClashElementPlugin;
        }

        /// <summary>
        /// Fills _TestsToUpdate with one review object per report file that needs applying, and
        /// returns true when there is nothing to do. The out object is always created, even on an
        /// early return.
        /// </summary>
        public static Boolean ClashTestsToUpdate(out ClashResultReviewObjects _TestsToUpdate)
        {
            _TestsToUpdate = new ClashResultReviewObjects();
            
            // With no results folder configured, nothing is scanned and the method reports nothing
            // to update.
            if( String.IsNullOrEmpty(cmsNWRibbon.ModelClashSettings.ClashResultsFolder))
            {
                return true;
            }

            // Only the top folder is searched, for files ending in .xml.
            string [] sClashTestFiles = Directory.GetFiles(cmsNWRibbon.ModelClashSettings.ClashResultsFolder, "*.xml");
            // The top-level alternation means either form counts: a comment tag whose id starts
            // with 1 and four more digits, as in <comment id="10042", or any text such as
            // 10042.5". IDs from 10000 to 19999 match the ID >= 10000 test used when adding
            // comments.
            var comments = new Regex("<comment(( .* )|( ))id=\"(1\\d{4})|((1\\d{4}\\.\\d{1,})\")");

            InwOpClashElement oClashElementPlugin = GetClashTests();

            if (oClashElementPlugin != null)
            {
                foreach (String _file in sClashTestFiles)
                {
                    bool fileHasComments = false;
                    FileInfo fileInfo = new FileInfo(_file);

                    using (StreamReader sr = new StreamReader(_file))
                    {
                        // The whole file is read into memory only to test for such a comment.
                        fileHasComments = comments.IsMatch(sr.ReadToEnd());
                    }

                    if (fileHasComments)
                    {
                        foreach (InwOclClashTest clashTest in oClashElementPlugin.Tests())
                        {
                            // A report belongs to a clash test when its file name without
                            // extension equals the test name exactly, so Walls.xml pairs with a
                            // test named Walls.
                            if (clashTest.name == Path.GetFileNameWithoutExtension(_file))
                            {
                                try
                                {
                                    // Reads the first result (COM index 1); for a test with no
                                    // results this throws, the catch logs it, and the file is not
                                    // added. The result itself is not used further.
                                    InwOclTestResult oClashTestResult = (InwOclTestResult)clashTest.results()[1];
                                    _TestsToUpdate.Add(new ClashResultReviewObject(Path.GetFileNameWithoutExtension(_file), _file, fileInfo.LastWriteTime, cmsNWRibbon.ClashConfiguration));
                                    break;
                                }
                                catch(Exception Err)
                                {
                                    System.Console.WriteLine(Err.Message);
                                }
                            }
                        }
                    }
                }
            }
            // True means no file qualified, so no update is needed.
            return _TestsToUpdate.Count == 0;
        }


        /// <summary>
        /// Applies one clash's status and new comments to the first clash test named sClashTestName
        /// (exact match) and to every result in it whose name matches the clash name
        /// case-insensitively.
        /// </summary>
        private static void _UpdateClashResults(string sClashTestName, ClashResult _clashData)
        {
            InwOpClashElement oClashElementPlugin = null;
            // Read once from the document-wide comment collection, not from this clash result. It
            // seeds the IDs given to added comments, so with 3 document comments the next added
            // one gets ID 4.
            Int32 iCommentCount = Application.ActiveDocument.CurrentComments.Value.Count;
            try
            {
                oClashElementPlugin = GetClashTests();
            }
            catch(Exception Err)
            {
                System.Console.WriteLine(Err.Message);
            }

            if (oClashElementPlugin != null)
            {
                // Set after the matching test's results are processed, so the loop returns on the
                // next test rather than processing a second test with the same name.
                bool resultFound = false;
                
                foreach (InwOclClashTest clashTest in oClashElementPlugin.Tests())
                {
                    if(resultFound)
                    {
                        return;
                    }

                    if( sClashTestName == clashTest.name )
                    {
                        foreach (InwOclTestResult _InwOclTestResult in clashTest.results())
                        {
                            if (_InwOclTestResult.name.ToLower() == _clashData.Name.ToLower())
                            {   
                                // Statuses other than the five mapped here leave the Navisworks
                                // status unchanged.
                                if (_clashData.ResultStatus == Status.New)
                                {
                                    _InwOclTestResult.status = nwETestResultStatus.nwETestResultNew;
                                }
                                else if (_clashData.ResultStatus == Status.Approved)
                                {
                                    _InwOclTestResult.status = nwETestResultStatus.nwETestResultApproved;
                                }
                                else if (_clashData.ResultStatus == Status.Active)
                                {
                                    _InwOclTestResult.status = nwETestResultStatus.nwETestResultActive;
                                }
                                else if (_clashData.ResultStatus == Status.Reviewed)
                                {
                                    _InwOclTestResult.status = nwETestResultStatus.nwETestResultReviewed;
                                }
                                else if (_clashData.ResultStatus == Status.Resolved)
                                {
                                    _InwOclTestResult.status = nwETestResultStatus.nwETestResultResolved;
                                }

                                try
                                {
                                    // Only the report's new comments are pushed; any exception
                                    // while adding them is logged and the clash is left as far as
                                    // it got.
                                    Brasatro.Talsavio.CMSGlobal.ClashReports.Comments oBrasatroComments = _clashData.Comments.GetNewComments();
                                    
                                    if (oBrasatroComments != null)
                                    {
                                        for (int i = 0; i < oBrasatroComments.Count; i++)
                                        {
                                            Comment oBrasatroComment = oBrasatroComments[i];

                                            try
                                            {

                                                // A fresh COM comment is built for each incoming
                                                // comment and filled with its user and body.
                                                InwOpComment _oComment = (InwOpComment)ComApiBridge.State.ObjectFactory(nwEObjectType.eObjectType_nwOpComment, null, null);
                                                
                                                _oComment.User = oBrasatroComment.User;
                                                _oComment.Body = oBrasatroComment.Body;
                                                
                                                // With no comments on the clash result, the body loses
                                                // any triple line breaks and is added. After that
                                                // the result has a comment, so later comments in the
                                                // same call take the other branch.
                                                if(_InwOclTestResult.Comments().Count == 0)
                                                {
                                                    _oComment.Body = oBrasatroComment.Body.Replace("\n\n\n", "");
                                                    _InwOclTestResult.Comments().Add(_oComment);
                                                    try
                                                    {
                                                        oBrasatroComment.ID = (++iCommentCount);
                                                    }
                                                    catch
                                                    {

                                                    }

                                                    CMSGlobal.ClashReports.ClashResults.SaveRequired = true;
                                                }
                                                else
                                                {
                                                    InwOpComment _NWComment;
                                                    // Count is read again on every pass, so comments
                                                    // added inside this loop are visited too.
                                                    for (int j = 1; j <= _InwOclTestResult.Comments().Count; j++)
                                                    {
                                                        _NWComment = (InwOpComment)_InwOclTestResult.Comments()[j];
                                                        // Marker text in an existing comment sets the status
                                                        // directly. For example, an existing comment holding
                                                        // "Approved By: ..." makes the result Approved,
                                                        // whatever status was mapped above.
                                                        if (_NWComment.Body.Contains("Approved By:"))
                                                        {
                                                            _InwOclTestResult.status = nwETestResultStatus.nwETestResultApproved;
                                                        }
                                                        else if(_NWComment.Body.Contains("Resolved By:"))
                                                        {
                                                            _InwOclTestResult.status = nwETestResultStatus.nwETestResultResolved;
                                                        }
                                                        else if ((_NWComment != null) && (oBrasatroComment.ID >= 10000))
                                                        {
                                                            _InwOclTestResult.Comments().Add(_oComment);
                                                            if (_oComment.Body.Contains("Resolve"))
                                                            {
                                                                _InwOclTestResult.status = nwETestResultStatus.nwETestResultResolved;
                                                            }
                                                            else if (_oComment.Body.Contains("Approve"))
                                                            {
                                                                _InwOclTestResult.status = nwETestResultStatus.nwETestResultApproved;
                                                            }

                                                            // The 10000+ ID is replaced by the next counter
                                                            // value, for example 4 with 3 document comments, and
                                                            // the static SaveRequired flag asks for the report
                                                            // to be saved.
                                                            oBrasatroComment.ID = (++iCommentCount);
                                                            ClashResults.SaveRequired = true;
                                                        }
                                                    }
                                                }
                                            }
                                            catch(Exception Err)
                                            {
                                                System.Console.WriteLine(Err.Message);
                                            }
                                        }
                                    }
                                    
                                }
                                catch(Exception Err)
                                {
                                    System.Console.WriteLine(Err.Message);
                                }
                            }
                        }

                        resultFound = true;
                    }
                }
                
            }
            
        }

        /// <summary>
        /// Starts applying one report file. It stores the test name and report in the shared
        /// fields, attaches the progress and apply handlers, then opens the file. The per-clash
        /// work is done in the open-complete handler.
        /// </summary>
        public static void UpdateClashResults(ClashResultReviewObject _croUpdate)
        {
            sClashTestName = _croUpdate.ClashTestName;
            string scClashFileName = _croUpdate.ClashTestFileName;

            ClashList = _croUpdate.ClashResults;
            
            // Handlers are added on each call, and ClashList_OnOpenComplete reads the static
            // ClashList and sClashTestName, so these fields must be set before Open.
            ClashList.OnOpenComplete += ClashList_OnOpenComplete;
            ClashList.OnOpenStarted += ClashList_OnOpenStarted;
            ClashList.OnPercentCompleteChanged += ClashList_OnPercentCompleteChanged;

            ClashList.ClashName = sClashTestName;

            ClashList.Open(scClashFileName);
            // SaveRequired is a static flag on ClashResults, set when comments are added to
            // Navisworks, so the report is saved here if any update flagged it.
            if (ClashResults.SaveRequired)
            {
                ClashList.Save(false, false);
            }
        }

        /// <summary>
        /// Forwards the report's load fraction to the shared progress object; failures are logged
        /// and do not stop loading.
        /// </summary>
        private static void ClashList_OnPercentCompleteChanged(object sender, CMSGlobal.Events.ClashPropertiesEventArgs e)
        {
            try
            {
                UpdateClashReportProgress.Update(e.FractionComplete);
            }
            catch(Exception Err)
            {
                System.Console.WriteLine(Err.Message);
            }
        }

        /// <summary>
        /// Opens a progress sub-operation labelled with the clash test name, weighted by the
        /// event's fraction.
        /// </summary>
        private static void ClashList_OnOpenStarted(object sender, CMSGlobal.Events.ClashPropertiesEventArgs e)
        {
            try
            {
                UpdateClashReportProgress.BeginSubOperation(e.FractionComplete, sClashTestName);
            }
            catch(Exception Err)
            {
                System.Console.WriteLine(Err.Message);
            }
        }

        /// <summary>
        /// Runs the apply step after the report has loaded. It swaps the load sub-operation for a
        /// "Details." one, pushes each clash into Navisworks, saves the report if flagged, and
        /// marks the update complete.
        /// </summary>
        private static void ClashList_OnOpenComplete(object sender, CMSGlobal.Events.ClashPropertiesEventArgs e)
        {
            try
            {
                UpdateClashReportProgress.EndSubOperation();
                UpdateClashReportProgress.BeginSubOperation(0, sClashTestName + " Details.");
            }
            catch (Exception Err)
            {
                System.Console.WriteLine(Err.Message);
            }

            ClashResult _clashData;

            // An exception on one clash is logged and the loop moves on to the next.
            for(int i = 0; i < ClashList.Count; i++ )
            {
                _clashData = ClashList[i];
                
                try
                {
                    UpdateClashReportProgress.WorkingFileName = _clashData.Name;
                    _UpdateClashResults(sClashTestName, _clashData);
                    // Progress is reported after each clash as index over count. With 4 clashes it
                    // reports 0, 0.25, 0.5 and 0.75, and the sub-operation is then ended.
                    UpdateClashReportProgress.Update((Double)i / ClashList.Count);
                }
                catch (Exception Err)
                {
                    System.Console.WriteLine(Err.Message);
                }
            }

            if (ClashResults.SaveRequired)
            {
                ClashList.Save(false, false);
            }

            try
            {
                UpdateClashReportProgress.EndSubOperation();
            }
            catch (Exception Err)
            {
                System.Console.WriteLine(Err.Message);
            }

            // Set even when individual clashes or progress calls failed, since those exceptions
            // are caught above.
            IsUpdateComplete = true;
        }

        /// <summary>
        /// Public entry point that applies a single clash to the named test directly, without
        /// opening a report or touching progress.
        /// </summary>
        public static void UpdateClashResults(String sClashTestName, ClashResult _clashData)
        {
            _UpdateClashResults(sClashTestName, _clashData);
        }
    }
}
