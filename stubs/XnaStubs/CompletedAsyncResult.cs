// Stands in for the IAsyncResult that XNA 4's Begin/End pairs hand back (Storage, GamerServices):
// here every such operation has already finished when Begin returns.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework
{
    internal sealed class CompletedAsyncResult : IAsyncResult
    {
        readonly ManualResetEvent _waitHandle = new ManualResetEvent(true);

        public CompletedAsyncResult(object asyncState, object result)
        {
            AsyncState = asyncState;
            Result = result;
        }

        /// <summary>
        /// What the End call hands back.
        /// </summary>
        public object Result { get; private set; }

        public object AsyncState { get; private set; }

        public WaitHandle AsyncWaitHandle
        {
            get { return _waitHandle; }
        }

        public bool CompletedSynchronously
        {
            get { return true; }
        }

        public bool IsCompleted
        {
            get { return true; }
        }

        /// <summary>
        /// Makes the result and runs the callback at once, as the operation has already finished.
        /// </summary>
        public static IAsyncResult Complete(object result, AsyncCallback callback, object state)
        {
            CompletedAsyncResult asyncResult = new CompletedAsyncResult(state, result);
            if (callback != null)
                callback(asyncResult);
            return asyncResult;
        }
    }
}
