using System;
using System.Threading.Tasks;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The transport profiles.
    /// </summary>
    public static class Profiles
    {
        /// <summary>UA TCP with UA Secure Conversation and UA Binary (opc.tcp).</summary>
        public const string UaTcpTransport = "http://opcfoundation.org/UA-Profile/Transport/uatcp-uasc-uabinary";
    }

    /// <summary>
    /// The encoding byte of an extension object body.
    /// </summary>
    public enum BodyEncoding : byte
    {
        /// <summary>No body (the default of an empty extension object).</summary>
        Default = 0,

        /// <summary>A binary body.</summary>
        Binary = 1,

        /// <summary>An XML body.</summary>
        Xml = 2
    }

    /// <summary>
    /// The status codes the trace compares entries with.
    /// </summary>
    public static class CommonStatusCodes
    {
        /// <summary>Good.</summary>
        public static readonly StatusCode Good = new StatusCode(StatusCodes.Good);
    }

    /// <summary>
    /// Helpers for tasks that run on their own.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// Lets a task run without awaiting it. A task that has already failed throws its
        /// exception here; a later failure is traced (a closed socket only as information).
        /// </summary>
        public static void ForgetOrThrow(this Task task)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            if (task.IsFaulted)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(task.Exception.GetBaseException()).Throw();
            }

            task.ContinueWith(
                t =>
                {
                    Exception e = t.Exception.GetBaseException();

                    // A socket that is closed while a task waits on it ends the task this way; that
                    // is the normal end of a listener, not an error.
                    if (e is ObjectDisposedException || e is OperationCanceledException ||
                        (e is System.Net.Sockets.SocketException se &&
                        (se.SocketErrorCode == System.Net.Sockets.SocketError.OperationAborted || se.SocketErrorCode == System.Net.Sockets.SocketError.Interrupted)))
                    {
                        TraceBase<TraceStackModuleInfo>.Info("Background task ended: {0}", e.Message);
                        return;
                    }

                    TraceBase<TraceStackModuleInfo>.Error(e, "Unexpected error in a background task.");
                },
                TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
