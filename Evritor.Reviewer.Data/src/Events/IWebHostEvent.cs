/*
 * Declares a single callback through which an implementer receives web host event notifications.
 */
namespace Evritor.Reviewer.Data.Events;

public interface IWebHostEvent
{
    void OnWebHostEvent(WebHostEventArgs e);
}
