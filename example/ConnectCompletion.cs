// Part of the start, not of Unity. On .NET under Linux a loopback connect can complete at once; Socket.ConnectAsync
// then returns false and raises no Completed event. SuperSocket.ClientEngine 0.9.0, the TCP layer under the socket.io
// client's WebSocket (WebSocket4Net), ignores that return value, so such a connect is never reported and the socket.io
// connect times out. The patch below hands an at-once result to the library's callback as well.
using System;
using System.Net;
using System.Net.Sockets;
using HarmonyLib;
using SuperSocket.ClientEngine;

public static class ConnectCompletion
{
    public static void Apply() =>
        new Harmony(nameof(ConnectCompletion)).Patch(typeof(ConnectAsyncExtension).GetMethod(nameof(ConnectAsyncExtension.ConnectAsync)),
            prefix: new HarmonyMethod(typeof(ConnectCompletion), nameof(Connect)));

    // Runs in place of ConnectAsyncExtension.ConnectAsync when no local end point is given (the WebSocket gives none).
    static bool Connect(EndPoint remoteEndPoint, EndPoint localEndPoint, ConnectedCallback callback, object state)
    {
        if (localEndPoint != null)
        {
            return true;
        }
        var e = new SocketAsyncEventArgs { RemoteEndPoint = remoteEndPoint };
        EventHandler<SocketAsyncEventArgs> completed = null;
        completed = (sender, args) =>
        {
            args.Completed -= completed;
            callback(sender as Socket, state, args, null);
        };
        e.Completed += completed;
        if (!Socket.ConnectAsync(SocketType.Stream, ProtocolType.Tcp, e))
        {
            completed(e.ConnectSocket, e);
        }
        return false;
    }
}
