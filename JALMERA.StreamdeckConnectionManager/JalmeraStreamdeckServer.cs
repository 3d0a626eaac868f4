/*
 * Runs two local websocket servers, one on the main port and one on the editor port, behind a
 * lazily created singleton, and turns incoming JSON messages into events. Both servers share one
 * MessageReceived handler. It deserializes the payload into a message object whose Handle method
 * calls back into OnButtonPressed or OnCustomHotkeyPressed on this same instance, which raise
 * ButtonPressed or CustomHotkeyPressed. Start and StartEditor each stop their own server first, so
 * calling them repeatedly restarts the server rather than starting it twice. Failures are reported
 * through the Error event instead of being thrown.
 */
using JALMERA.StreamdeckConnectionManager.Messages;
using System;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using WatsonWebsocket;

namespace JALMERA.StreamdeckConnectionManager
{
    public class JalmeraStreamdeckServer
    {
        private readonly WatsonWsServer _server;
        private readonly WatsonWsServer _editorServer;
        public event EventHandler<Exception> Error;

        /// <summary>
        /// Set only after Start succeeds, so Stop skips a server that never started.
        /// </summary>
        private bool _isRunning = false;
        private bool _isEditorRunning = false;
        private static readonly Lazy<JalmeraStreamdeckServer> _instance = new Lazy<JalmeraStreamdeckServer>(() => new JalmeraStreamdeckServer());
        public event EventHandler<string> ButtonPressed;
        public event EventHandler<string> CustomHotkeyPressed;
        public static JalmeraStreamdeckServer Instance => _instance.Value;

        private JalmeraStreamdeckServer()
        {
            _server = new WatsonWsServer("localhost", Common.Port);
            _editorServer = new WatsonWsServer("localhost", Common.EditorPort);
            _server.MessageReceived += MessageReceived;
            _editorServer.MessageReceived += MessageReceived;
        }
        public void Start()
        {
            try
            {
                Stop();
                _server.Start();
                _isRunning = true;
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }

        public void Stop()
        {
            if (!_isRunning) 
                return;
            _server.Stop();
            _isRunning = false;
        }

        public void StartEditor()
        {
            try
            {
                StopEditor();
                _editorServer.Start();
                _isEditorRunning = true;
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }
        public void StopEditor()
        {
            if (!_isEditorRunning) 
                return;
            _editorServer.Stop();
            _isEditorRunning = false;
        }

        private void MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // Empty frames are reported as errors and never reach the deserializer.
            if (e.Data.Array == null || e.Data.Array.Count() == 0)
            {
                OnError(new Exception("Empty Streamdeck message received."));
                return;
            }

            try
            {
                var data = JalmeraSdMessageSerializer.Deserialize(Encoding.UTF8.GetString(e.Data.Array));
                // Handle dispatches by concrete type; a JSON null payload deserializes to null and
                // is ignored.
                data?.Handle();
            }
            catch (Exception ex)
            {
                // Malformed JSON, a rejected type name or an exception from an event subscriber
                // all surface here as Error.
                OnError(ex);
            }
        }

        public void OnButtonPressed(string actionId)
        {
            ButtonPressed?.Invoke(this, actionId);
        }

        public void OnCustomHotkeyPressed(string name)
        {
            CustomHotkeyPressed?.Invoke(this, name);
        }

        protected virtual void OnError(Exception ex)
        {
            Error?.Invoke(this, ex);
        }

        public MessageResult SendTestMessage()
        {
            try
            {
                // Only the main server's clients are counted and tested; editor connections are
                // not included.
                var clients = _server.ListClients().ToList();

                if (clients.Count == 0)
                {
                    return MessageResult.Error("Streamdeck was not found. Ensure the Streamdeck application is running on the same PC as JALMERA.");
                }

                foreach (var client in clients)
                {
                    // Sends are not awaited, so the returned count reflects connected clients, not
                    // confirmed deliveries.
                    _server.SendAsync(client.Guid, "Test", WebSocketMessageType.Text);
                }

                return MessageResult.Ok($"{clients.Count} Streamdeck devices found.");
            }
            catch (Exception ex)
            {
                return MessageResult.Error(ex.Message);
            }
        }
    }
}
