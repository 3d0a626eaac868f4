// Stand-in for the WatsonWebsocket package, which no registry here serves: the reading and
// sending that its server and client share, over the framework's own websockets.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace WatsonWebsocket
{
    internal static class WebSocketMessages
    {
        /// <summary>
        /// Hands on each whole message until the socket is closed or fails; a close from the other
        /// side is answered.
        /// </summary>
        public static async Task Receive(WebSocket socket, Action<ArraySegment<byte>> onMessage)
        {
            var buffer = new byte[4096];
            var message = new MemoryStream();
            try
            {
                while (true)
                {
                    var result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                        return;
                    }

                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        onMessage(new ArraySegment<byte>(message.ToArray()));
                        message.SetLength(0);
                    }
                }
            }
            catch (Exception)
            {
                // An aborted or lost connection ends the reading like a close does.
            }
        }

        /// <summary>
        /// Sends the text as one message; false when the socket cannot send.
        /// </summary>
        public static async Task<bool> Send(WebSocket socket, string data, WebSocketMessageType messageType)
        {
            try
            {
                await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(data)), messageType, true, CancellationToken.None);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
