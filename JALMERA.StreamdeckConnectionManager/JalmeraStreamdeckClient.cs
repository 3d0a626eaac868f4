/*
 * Sends each outgoing message through two websocket client connections, one on the main port and
 * one on the editor port, using a lazily created singleton. SendHotkey and SendCustomHotkey wrap
 * an id or name in a message object and pass it to SendMessage, which sends it through every
 * connection at once. Each connection reports its progress back through OnLog, which re-raises it
 * as the LogMessage event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JALMERA.StreamdeckConnectionManager.Messages;

namespace JALMERA.StreamdeckConnectionManager
{
    public class JalmeraStreamdeckClient
    {
        private List<JalmeraStreamdeckClientInstance> _clients;

        private JalmeraStreamdeckClient()
        {
            _clients = new List<JalmeraStreamdeckClientInstance>()
            {
                new JalmeraStreamdeckClientInstance("JALMERA client", Common.Port),
                new JalmeraStreamdeckClientInstance("Theme Editor client", Common.EditorPort),
            };
        }

        public event EventHandler<MessageResult> LogMessage;
        private static Lazy<JalmeraStreamdeckClient> _instance = new Lazy<JalmeraStreamdeckClient>(() => new JalmeraStreamdeckClient());


        public static JalmeraStreamdeckClient Instance => _instance.Value;

        internal void OnLog(MessageResult result)
        {
            LogMessage?.Invoke(this, result);
        }

        public async Task<bool> SendMessage(JalmeraSdMessage message)
        {
            var tasks = _clients.Select(client => client.SendMessage(message)).ToList();
            await Task.WhenAll(tasks);
            // True when at least one connection sent the message; for example, a connected main
            // app with no editor running still yields true.
            return tasks.Any(t => t.IsCompleted && t.Result);
            
        }

        //send hotkeys
        public async Task<bool> SendHotkey(string id)
        {
            // send a message to the streamdeck server with the id
            JalmeraSdHotkeyMessage msg = new JalmeraSdHotkeyMessage { ActionId = id };
            return await SendMessage(msg);
        }

        public async Task<bool> SendCustomHotkey(string name)
        {
            // send a message to the streamdeck server with the name
            JalmeraSdCustomHotkeyMessage msg = new JalmeraSdCustomHotkeyMessage { Name = name };
            return await SendMessage(msg);
        }
    }
}
