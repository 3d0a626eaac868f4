/*
 * Holds one lazily opened websocket connection to a local server on a given port and sends
 * serialized messages over it. SendMessage first calls EnsureConnection, which creates the client
 * if it is null and starts it if it is not connected. Any failure disposes the client and clears
 * the field, so the next send starts from scratch, and a server disconnect clears the field the
 * same way. Every status line is prefixed with the instance name and forwarded to the singleton's
 * LogMessage event.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using JALMERA.StreamdeckConnectionManager.Messages;
using WatsonWebsocket;

namespace JALMERA.StreamdeckConnectionManager
{
    internal class JalmeraStreamdeckClientInstance
    {
        /// <summary>
        /// Null whenever no usable connection exists; EnsureConnection and the disconnect handler
        /// both reset it to null.
        /// </summary>
        private WatsonWsClient _client;

        private string _name;
        private int _port;

        public JalmeraStreamdeckClientInstance(string name, int port)
        {
            _name = name;
            _port = port;
        }

        private async Task<bool> EnsureConnection()
        {
            try
            {
                if (_client == null)
                {
                    CreateClient();
                }
            }
            catch (Exception ex)
            {
                OnLog(MessageResult.Error($@"Client failed to initialize: {ex.Message}"));
                return false;
            }

            if (_client == null)
            {
                OnLog(MessageResult.Error($"Client failed to initialize: unknown."));
                return false;
            }

            if (_client.Connected)
            {
                OnLog(MessageResult.Ok($"Client already connected OK."));
                return true;
            }

            try
            {
                // Waits at most the given one-second timeout for the connection, so a send to an
                // absent server fails quickly instead of hanging.
                await _client.StartWithTimeoutAsync(1);
            }
            catch (Exception ex)
            {
                OnLog(
                    MessageResult.Error(
                        $@"Client initialized but failed to connect: {ex.Message}"));
                // Discarding the failed client lets the next call build a fresh one rather than
                // retry a broken instance.
                _client.Dispose();
                _client = null;
                return false;
            }

            if (_client.Connected)
            {
                OnLog(MessageResult.Ok($"Client connected successfully."));
                return true;
            }

            OnLog(MessageResult.Error($"Client initialized but failed to connect: unknown."));
            _client.Dispose();
            _client = null;
            return false;
        }

        private void CreateClient()
        {
            _client = new WatsonWsClient("localhost", _port);
            _client.KeepAliveInterval = 10;
            _client.ServerConnected += OnClientOnServerConnected;
            _client.ServerDisconnected += OnClientOnServerDisconnected;
            _client.MessageReceived += OnClientOnMessageReceived;
        }

        private void OnClientOnServerDisconnected(object s, EventArgs e)
        {
            OnLog(MessageResult.Ok("Server disconnected."));
            // Handlers are detached before disposal so the discarded client raises nothing further
            // into this instance.
            _client.ServerConnected -= OnClientOnServerConnected;
            _client.ServerDisconnected -= OnClientOnServerDisconnected;
            _client.MessageReceived -= OnClientOnMessageReceived;
            _client.Stop();
            _client.Dispose();
            _client = null;
        }

        public async Task<bool> SendMessage(JalmeraSdMessage message)
        {
            if (!await EnsureConnection())
            {
                OnLog(MessageResult.Error("Message could not send: not connected."));
                return false;
            }

            // Serialized with embedded type names so the receiving server can rebuild the concrete
            // message class.
            var json = JalmeraSdMessageSerializer.Serialize(message);
            if (await _client.SendAsync(json))
            {
                OnLog(MessageResult.Ok("Message sent OK: " + json));
                return true;
            }

            OnLog(MessageResult.Error("Connected but message failed to send: " + json));
            return false;
        }


        private void OnClientOnServerConnected(object s, EventArgs e)
        {
            OnLog(MessageResult.Ok("Server connected OK."));
        }

        private void OnClientOnMessageReceived(object s, MessageReceivedEventArgs e)
        {
            OnLog(MessageResult.Ok("Message received: " + Encoding.UTF8.GetString(e.Data.Array)));
        }

        internal void OnLog(MessageResult result)
        {
            // Changes the passed result in place, e.g. "Message sent OK: {...}" becomes "JALMERA
            // client: Message sent OK: {...}".
            result.Message = _name + ": " + result.Message;
            JalmeraStreamdeckClient.Instance.OnLog(result);
        }
    }
}
