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
        private readonly ClientWebSocket _socket = new ClientWebSocket();

        public WatsonWsClient(string host, int port)
        {
            _uri = new Uri($"ws://{host}:{port}/");
        }

        /// <summary>
        /// Seconds between keep-alive pings, handed to the socket at the next start.
        /// </summary>
        public int KeepAliveInterval { get; set; } = 30;

        public bool Connected => _socket.State == WebSocketState.Open;

        public event EventHandler ServerConnected;
        public event EventHandler ServerDisconnected;
        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// Connects the client's one socket, which can be started only once; raises ServerConnected
        /// only on success.
        /// </summary>
        public async Task<bool> StartWithTimeoutAsync(int timeout)
        {
            _socket.Options.KeepAliveInterval = TimeSpan.FromSeconds(KeepAliveInterval);
            try
            {
                using (var cancellation = new CancellationTokenSource(TimeSpan.FromSeconds(timeout)))
                {
                    await _socket.ConnectAsync(_uri, cancellation.Token);
                }
            }
            catch (Exception)
            {
                return false;
            }

            ServerConnected?.Invoke(this, EventArgs.Empty);
            _ = ReceiveUntilDisconnected();
            return true;
        }

        /// <summary>
        /// Raises ServerDisconnected once, when the connection ends.
        /// </summary>
        private async Task ReceiveUntilDisconnected()
        {
            await WebSocketMessages.Receive(_socket, data => MessageReceived?.Invoke(this, new MessageReceivedEventArgs(data)));
            ServerDisconnected?.Invoke(this, EventArgs.Empty);
        }

        public Task<bool> SendAsync(string data)
        {
            return WebSocketMessages.Send(_socket, data, WebSocketMessageType.Text);
        }

        public void Stop()
        {
            _socket.Abort();
        }

        public void Dispose()
        {
            _socket.Dispose();
        }
    }
}
