/*
 * Lists the kinds of web host event that a handler can receive.
 */
namespace Evritor.Reviewer.Data.Events;

public enum WebHostEventEnum
{
    Restart,
    Start,
    Stop,
    RestartWithServerConfig,
    EventUpdate,
    ServiceRestart
}
