// Stand-in for the WatsonWebsocket package, which no registry here serves: a websocket server
// over System.Net.HttpListener with only the members this project calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Threading.Tasks;

namespace WatsonWebsocket
{
    public class WatsonWsServer
    {
        private readonly string _hostname;
        private readonly int _port;
        private readonly ConcurrentDictionary<Guid, WebSocket> _clients = new ConcurrentDictionary<Guid, WebSocket>();
        private HttpListener _listener;

        public WatsonWsServer(string hostname, int port)
        {
            _hostname = hostname;
            _port = port;
        }

        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// Listens anew on each call, so the server can be started again after Stop.
        /// </summary>
        public void Start()
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add($"http://{_hostname}:{_port}/");
            _listener.Start();
            _ = AcceptClients(_listener);
        }

        /// <summary>
        /// Stops listening and drops every connected client.
        /// </summary>
        public void Stop()
        {
            _listener?.Close();
            foreach (var guid in _clients.Keys)
            {
                if (_clients.TryRemove(guid, out var socket))
                {
                    socket.Abort();
                }
            }
        }

        public IEnumerable<ConnectedClient> ListClients()
        {
            return _clients.Keys.Select(guid => new ConnectedClient(guid)).ToList();
        }

        public Task<bool> SendAsync(Guid guid, string data, WebSocketMessageType messageType)
        {
            if (!_clients.TryGetValue(guid, out var socket))
            {
                return Task.FromResult(false);
            }
            return WebSocketMessages.Send(socket, data, messageType);
        }

        private async Task AcceptClients(HttpListener listener)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // The listener was closed by Stop.
                    return;
                }

                if (context.Request.IsWebSocketRequest)
                {
                    _ = Serve(context);
                }
                else
                {
                    context.Response.StatusCode = 400;
                    context.Response.Close();
                }
            }
        }

        private async Task Serve(HttpListenerContext context)
        {
            var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
            var guid = Guid.NewGuid();
            _clients[guid] = socket;
            await WebSocketMessages.Receive(socket, data => MessageReceived?.Invoke(this, new MessageReceivedEventArgs(data)));
            _clients.TryRemove(guid, out _);
            socket.Dispose();
        }
    }

    /// <summary>
    /// One connected client, as ListClients gives it.
    /// </summary>
    public class ConnectedClient
    {
        public ConnectedClient(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }
}
