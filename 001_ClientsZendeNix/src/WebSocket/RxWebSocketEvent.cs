/*
 * Process-wide flag telling whether the payment websocket has dropped. It is held in a static
 * BehaviorSubject, so a new subscriber gets the latest value at once; it starts as false.
 */
using System.Reactive.Subjects;

namespace Clients.ZendeNix.WebSocket;

public static class RxWebSocketEvent
{
    public static readonly BehaviorSubject<bool> IsDisconnectedEvent = new BehaviorSubject<bool>(false);

    /// <summary>
    /// Each call publishes the value even when it repeats the last one.
    /// </summary>
    public static void IsDisconnected(bool isDisconnected)
    {
        IsDisconnectedEvent.OnNext(isDisconnected);
    }
}
