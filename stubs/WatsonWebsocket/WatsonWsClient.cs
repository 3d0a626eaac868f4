// Stand-in for the WatsonWebsocket package, which no registry here serves: a websocket client
// over System.Net.WebSockets.ClientWebSocket with only the members this project calls.
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace WatsonWebsocket
{
    public class WatsonWsClient : IDisposable
    {
        private readonly Uri _uri;
        private ClientWebSocket _socket;

        public WatsonWsClient(string host, int port)
        {
            _uri = new Uri($"ws://{host}:{port}/");
        }

        /// <summary>
        /// Seconds between keep-alive pings, handed to the socket at the next start.
        /// </summary>
        public int KeepAliveInterval { get; set; } = 30;

        public bool Connected => _socket != null && _socket.State == WebSocketState.Open;

        public event EventHandler ServerConnected;
        public event EventHandler ServerDisconnected;
        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// Connects with a fresh socket, so a failed try can be made again; raises ServerConnected
        /// only on success.
        /// </summary>
        public async Task<bool> StartWithTimeoutAsync(int timeout)
        {
            var socket = new ClientWebSocket();
            socket.Options.KeepAliveInterval = TimeSpan.FromSeconds(KeepAliveInterval);
            try
            {
                using (var cancellation = new CancellationTokenSource(TimeSpan.FromSeconds(timeout)))
                {
                    await socket.ConnectAsync(_uri, cancellation.Token);
                }
            }
            catch (Exception)
            {
                socket.Dispose();
                return false;
            }

            _socket = socket;
            ServerConnected?.Invoke(this, EventArgs.Empty);
            _ = ReceiveUntilDisconnected(socket);
            return true;
        }

        /// <summary>
        /// Raises ServerDisconnected once, when the connection ends.
        /// </summary>
        private async Task ReceiveUntilDisconnected(ClientWebSocket socket)
        {
            await WebSocketMessages.Receive(socket, data => MessageReceived?.Invoke(this, new MessageReceivedEventArgs(data)));
            ServerDisconnected?.Invoke(this, EventArgs.Empty);
        }

        public Task<bool> SendAsync(string data)
        {
            return WebSocketMessages.Send(_socket, data, WebSocketMessageType.Text);
        }

        public void Stop()
        {
            _socket?.Abort();
        }

        public void Dispose()
        {
            _socket?.Dispose();
        }
    }
}
