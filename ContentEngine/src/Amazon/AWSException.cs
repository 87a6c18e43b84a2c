using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Amazon
{
    /// <summary>
    /// Handles exceptions for the AWS system (in a simple way).
    /// Doesn't do any unity engine callbacks.
    /// </summary>
    public static class AWSException
    {
        /// <summary>
        /// Created lazily on the first Push, so Pop must treat a null stack as empty.
        /// </summary>
        private static Stack<ExceptionWrapper> exceptions = null;

        /// <summary>
        /// Called when an exception occured.
        /// </summary>
        /// <param name="ex"></param>
        public static void Push(Exception ex)
        {
            if (exceptions == null)
            {
                exceptions = new Stack<ExceptionWrapper>();
            }

            // Message and stack trace are copied out when pushed, so the wrapper still carries
            // them for logging.
            exceptions.Push(new ExceptionWrapper(ex.Message, ex.StackTrace, ex));
        }

        /// <summary>
        /// Gets the next exception in stack.
        /// </summary>
        /// <param name="throwException">If set to <c>true</c> throw exception.</param>
        /// <returns>The next exception.</returns>
        public static ExceptionWrapper Pop(bool throwException = true)
        {
            if (exceptions == null)
            {
                return null;
            }

            // An empty stack yields null, which ends the HandleAll loops.
            ExceptionWrapper exception = exceptions.Count > 0 ? exceptions.Pop() : null;

            if (exception == null)
            {
                return null;
            }

            if (throwException)
            {
                // Rethrowing the stored exception object resets its stack trace, so the copy kept
                // in the wrapper is the one to log.
                throw (exception.Exception); 
            }
            else
            {
                return exception;
            }
        }

        /// <summary>
        /// Clears the exceptions from stack and prints it as an error.
        /// </summary>
        public static void HandleAll()
        {
            // Drains newest first, because the store is a stack.
            for (ExceptionWrapper ex = Pop(false); ex != null; ex = Pop(false))
            {
                DefaultAction(ex);
            }
        }

        /// <summary>
        /// Clears the exceptions from stack and calls onCustomHandling with the generic argument.
        /// Remaining exceptions will be printed as an error.
        /// </summary>
        /// <param name="onCustomHandling">if set, it will be called on custom handling rather than this object's default.</param>
        /// <typeparam name="T">The exception type that will be custom handled.</typeparam>
        public static void HandleAll<T>(Action<T> onCustomHandling) where T : Exception
        {
            // Every popped exception is consumed: matching ones go only to the callback, the rest
            // to the default log.
            for (ExceptionWrapper ex = Pop(false); ex != null; ex = Pop(false))
            {
                if (ex.Exception is T)
                {
                    // onCustomHandling is invoked without a null check, so passing null throws on
                    // the first matching exception.
                    onCustomHandling.Invoke((T)ex.Exception);
                }
                else
                {
                    DefaultAction(ex);
                }
            }
        }

        /// <summary>
        /// This method is called when the client didn't decide to use onCustomHandling.
        /// 
        /// The default action is to print the message as an error log.
        /// </summary>
        private static void DefaultAction(ExceptionWrapper ex)
        {
            if (ex == null)
            {
                return;
            }

            // HTTP response errors log the response body instead of message and stack.
            HTTP.HTTPResponseException httpEx = ex.Exception as HTTP.HTTPResponseException;
            if (httpEx != null)
            {
                UnityEngine.Debug.LogError("(Velverix)AWS - Exception:" + httpEx.response.Text);
            }
            else
            {
                UnityEngine.Debug.LogError("(Velverix)AWS - Exception:" + ex.Message + " Stack: " + ex.StackTrace);
            }
        }

        public class ExceptionWrapper
        {
            public Exception Exception;
            public string Message = string.Empty;
            public string StackTrace = string.Empty;

            public ExceptionWrapper(string m, string s, Exception e)
            {
                Message = m;
                StackTrace = s;
                Exception = e;
            }
        }
    }

}
