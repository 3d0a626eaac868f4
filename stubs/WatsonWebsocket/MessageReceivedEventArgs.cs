// Stand-in for the WatsonWebsocket package, which no registry here serves: the event data of one
// received message.
using System;

namespace WatsonWebsocket
{
    public class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(ArraySegment<byte> data)
        {
            Data = data;
        }

        /// <summary>
        /// Exactly the bytes of one message, in an array of its own.
        /// </summary>
        public ArraySegment<byte> Data { get; }
    }
}
