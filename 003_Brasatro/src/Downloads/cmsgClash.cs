/*
 * Defines two event-argument types. One reports an operation's outcome flags, error and result
 * strings. The other pairs a failed HttpWebRequest with its exception. Both keep their data in
 * internal fields, so only code in this assembly can set the completion flag, error or request,
 * while public callers see read-only properties.
 */
using System;
using System.Net;

namespace Downloads
{
    class OperationCompletedEventArgs : System.EventArgs
    {
        internal bool IsCompleted = false;  
        internal bool IsCancelled = false;  
        internal bool HasFailed = false;   
        internal System.Exception Failure = null; 
        public string Title = null;  
        public string Url = null; 
        public string Body = null;  

        public OperationCompletedEventArgs()
        {
        }
        /// <summary>
        /// These are static, so ShowProgress and ShowDetails on any instance read and write one
        /// value shared by every instance.
        /// </summary>
        internal static bool ProgressVisible = true;
        internal static bool DetailsVisible = true; 
        public bool Completed   
        {
            get { return IsCompleted; }
        }

        public bool Cancelled
        {
            get { return IsCancelled; }
            set { IsCancelled = value; }
        }

        public bool Failed
        {
            get { return HasFailed; }
            set { HasFailed = value; }
        }

        public System.Exception Error
        {
            get { return Failure; }
        }

        public bool ShowProgress
        {
            get { return ProgressVisible; }
            set { ProgressVisible = value; }
        }
        public bool ShowDetails
        {
            get { return DetailsVisible; }
            set { DetailsVisible = value; }
        }

    }

    class RequestFailedEventArgs : System.EventArgs
    { 
        internal HttpWebRequest Request = null;  
         internal Exception Failure = null;      
        /// <summary>
        /// The constructor is internal, so only this assembly can create instances; both arguments
        /// are stored as given.
        /// </summary>
        internal RequestFailedEventArgs(HttpWebRequest request, Exception error) {
            this.Request = request;
            this.Failure = error;
        }
        public HttpWebRequest FailedRequest {
            get { return Request; }
        }
        public Exception Error
        {
            get { return Failure; }
        }
    }
}
