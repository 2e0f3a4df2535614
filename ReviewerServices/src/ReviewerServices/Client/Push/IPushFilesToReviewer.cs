/*
 * Start and Stop calls with a HasStopped query, none of them taking arguments.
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
