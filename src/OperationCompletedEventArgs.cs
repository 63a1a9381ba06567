/*
 * Event arguments that carry the IAsyncResult of a finished asynchronous operation, which can be
 * replaced later.
 */
using System;

namespace CymeVan
{
    class OperationCompletedEventArgs : EventArgs
    {
        IAsyncResult asyncResult;

        public IAsyncResult AsyncResult
        {
            get { return asyncResult; }
            set { asyncResult = value; }
        }

        public OperationCompletedEventArgs(IAsyncResult asyncResult)
        {
            this.asyncResult = asyncResult;
        }
    }
}
