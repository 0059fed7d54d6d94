using System;
using System.Collections.Generic;
using Brasatro.Talsavio.CMSGlobal.Configuration;
using Brasatro.Talsavio.CMSGlobal.Events;

namespace Brasatro.Talsavio.CMSGlobal.ClashReports
{
    /// <summary>
    /// A clash test whose report has comments to review. Its results are read from the report at once; each
    /// later reading of them is told through the loading, updating and loaded events.
    /// </summary>
    public class ClashResultReviewObject : ClashTestObject
    {
        public event ClashPropertiesEventhandler ClashResultsLoadingEvent;
        public event ClashPropertiesEventhandler UpdatingClashResultsEvent;
        public event ClashPropertiesEventhandler ClashResultsLoadedEvent;

        public ClashResultReviewObject(string sClashTestName, string sClashTestFileName, DateTime lastWriteTime, ConfigurationSettings configuration)
            : base(sClashTestName, sClashTestFileName, lastWriteTime, configuration)
        {
            ClashResults.OnOpenStarted += (sender, e) => ClashResultsLoadingEvent?.Invoke(this, e);
            ClashResults.OnPercentCompleteChanged += (sender, e) => UpdatingClashResultsEvent?.Invoke(this, e);
            ClashResults.OnOpenComplete += (sender, e) => ClashResultsLoadedEvent?.Invoke(this, e);
            ClashResults.ClashName = sClashTestName;
            ClashResults.Open(sClashTestFileName);
        }
    }

    public class ClashResultReviewObjects : List<ClashResultReviewObject>
    {
    }
}
