/*
 * Describes a file pusher that starts, stops and reports whether it has stopped.
 */
namespace ReviewerServices.Client.Push
{
    public interface IPushFilesToReviewer
    {
        void Start();

        void Stop();

        bool HasStopped();
    }
}
