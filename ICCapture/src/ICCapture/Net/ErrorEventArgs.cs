/*
 * Carries an error category and its exception to handlers of an Error event, such as
 * MainViewModel.Error.
 */
using System;

namespace ICCapture.Net
{
    public class ErrorEventArgs : EventArgs
    {
        public Exception Exception;

        public ErrorID ID
        {
            get;
            private set;
        }

        public ErrorEventArgs(ErrorID id, Exception ex)
        {
            ID = id;
            Exception = ex;
        }
    }
}
