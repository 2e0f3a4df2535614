/*
 * Declares start and stop control for the inbox service, plus queries for its file counts and
 * status.
 */
namespace Evritor.Reviewer.Services.Interfaces
{
    public interface IInBoxService
    {
        public void Start();
        public void Stop();
        public int GetFileCount();
        public int GetWorkFileCount();
        public InBoxService.InboxServiceStatus GetStatus();
    }
}
