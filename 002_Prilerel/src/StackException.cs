using System;

namespace Prilerel
{
    /// <summary>
    /// An exception caught on a worker thread, carried to the game thread to be rethrown there.
    /// </summary>
    public class StackException : Exception
    {
        /// <summary>
        /// Keeps the original exception, with its stack trace, as InnerException.
        /// </summary>
        public StackException(Exception e)
            : base(e.Message, e)
        {
        }
    }
}
