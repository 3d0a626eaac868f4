/*
 * Each test instance subscribes to the shared server and client singletons in its constructor and
 * records every raised event into its own queues. The tests then poll those queues with WaitFor
 * until the expected effect shows up or the wait times out. Dispose stops both servers, waits
 * until every client connection logged during the test has its matching disconnection, and only
 * then unsubscribes.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JALMERA.StreamdeckConnectionManager;
using Xunit;

namespace JALMERA.Streamdeck.Tests
{
    /// <summary>
    /// Drives the real server and client singletons over localhost 9123 and 9124, so these tests
    /// run one at a time, each leaving both servers stopped and both clients disconnected.
    /// </summary>
    public class ConnectionTests : IDisposable
    {
        private readonly JalmeraStreamdeckServer _server = JalmeraStreamdeckServer.Instance;
        private readonly JalmeraStreamdeckClient _client = JalmeraStreamdeckClient.Instance;
        /// <summary>
        /// The events fire on socket threads while the test thread reads, so the recordings use
        /// concurrent queues.
        /// </summary>
        private readonly ConcurrentQueue<string> _pressed = new ConcurrentQueue<string>();
        private readonly ConcurrentQueue<string> _customPressed = new ConcurrentQueue<string>();
        private readonly ConcurrentQueue<Exception> _errors = new ConcurrentQueue<Exception>();
        private readonly ConcurrentQueue<MessageResult> _logs = new ConcurrentQueue<MessageResult>();

        public ConnectionTests()
        {
            _server.ButtonPressed += OnButtonPressed;
            _server.CustomHotkeyPressed += OnCustomHotkeyPressed;
            _server.Error += OnError;
            _client.LogMessage += OnLogMessage;
        }

        public void Dispose()
        {
            _server.Stop();
            _server.StopEditor();
            // The wait ends when the count of "Server connected OK." logs equals the count of
            // "Server disconnected." logs, counting both client instances, so the next test starts
            // with no live connection.
            WaitForDisconnects(() => Logged("Server connected OK.") == Logged("Server disconnected."));
            // The singletons outlive this test object, so without removal later tests would keep
            // filling these queues.
            _server.ButtonPressed -= OnButtonPressed;
            _server.CustomHotkeyPressed -= OnCustomHotkeyPressed;
            _server.Error -= OnError;
            _client.LogMessage -= OnLogMessage;
        }

        [Fact]
        public async Task HotkeyReachesButtonPressed()
        {
            _server.Start();
            Assert.True(await _client.SendHotkey("Play"));
            WaitFor(() => _pressed.Contains("Play"));
        }

        [Fact]
        public async Task CustomHotkeyReachesCustomHotkeyPressed()
        {
            _server.Start();
            Assert.True(await _client.SendCustomHotkey("MyKey"));
            WaitFor(() => _customPressed.Contains("MyKey"));
        }

        [Fact]
        public async Task SendAnswersTrueWhenEitherPortTakesIt()
        {
            // With neither server running, both ports refuse the connection and the send answers
            // false.
            Assert.False(await _client.SendHotkey("Play"));

            // Dropping the failed attempt's logs leaves only the second send's logs for the checks
            // below.
            _logs.Clear();
            _server.StartEditor();
            Assert.True(await _client.SendHotkey("Play"));
            // Only the editor server is running, so the main client logs "not connected" while the
            // editor client sends. One success is enough for the true answer.
            Assert.Contains(_logs, l => !l.Success && l.Message == "JALMERA client: Message could not send: not connected.");
            Assert.Contains(_logs, l => l.Success && l.Message.StartsWith("Theme Editor client: Message sent OK: "));
        }

        [Fact]
        public async Task TestMessageCountsAndPingsMainPortClients()
        {
            _server.Start();
            // No client is connected yet, so the device count is zero.
            var notFound = _server.SendTestMessage();
            Assert.False(notFound.Success);
            Assert.StartsWith("Streamdeck was not found.", notFound.Message);

            // This send makes the main client connect, after which one device is counted and
            // pinged with "Test".
            await _client.SendHotkey("Play");
            WaitFor(() => _pressed.Contains("Play"));
            var found = _server.SendTestMessage();
            Assert.True(found.Success);
            Assert.Equal("1 Streamdeck devices found.", found.Message);
            WaitFor(() => _logs.Any(l => l.Message == "JALMERA client: Message received: Test"));
        }

        [Fact]
        public async Task SendAfterRestartReconnects()
        {
            _server.Start();
            Assert.True(await _client.SendHotkey("Play"));
            // Start stops the running server before it listens again.
            _server.Start();
            // The restart drops the client's connection. Waiting for its disconnect log, plus the
            // pause, makes the next send reconnect.
            WaitForDisconnects(() => Logged("JALMERA client: Server disconnected.") == 1);

            Assert.True(await _client.SendHotkey("Rewind"));
            WaitFor(() => _pressed.Contains("Rewind"));
            Assert.Empty(_errors);
        }

        [Fact]
        public async Task BadMessagesRaiseErrorAndServerGoesOn()
        {
            _server.Start();
            // The messages are an empty one, a $type naming a type that is not allowed, malformed
            // JSON, a literal null, and a valid hotkey sent last.
            var messages = new[]
            {
                "",
                "{\"$type\":\"System.Version, System.Private.CoreLib\"}",
                "{broken",
                "null",
                "{\"$type\":\"JALMERA.StreamdeckConnectionManager.Messages.JalmeraSdHotkeyMessage, JALMERA.StreamdeckConnectionManager\",\"ActionId\":\"Play\"}",
            };
            using (var socket = new ClientWebSocket())
            {
                await socket.ConnectAsync(new Uri("ws://localhost:9123/"), CancellationToken.None);
                foreach (var message in messages)
                {
                    await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)), WebSocketMessageType.Text, true, CancellationToken.None);
                }
                // The press from the valid last message shows that the server kept reading after
                // the bad ones.
                WaitFor(() => _pressed.Contains("Play"));
            }

            var errors = _errors.ToList();
            // Only three errors arise from the four bad messages. The disallowed type's reason
            // comes as the inner exception.
            Assert.Equal(3, errors.Count);
            Assert.Equal("Empty Streamdeck message received.", errors[0].Message);
            Assert.Equal("Type not allowed: System.Version", errors[1].InnerException.Message);
        }

        private int Logged(string suffix)
        {
            // Matching by suffix lets one text count the logs of both client instances, such as
            // "JALMERA client: Server disconnected." and "Theme Editor client: Server
            // disconnected.".
            return _logs.Count(l => l.Message.EndsWith(suffix));
        }

        /// <summary>
        /// A client instance logs the disconnection before it clears its client, so a send right
        /// after the log could still find the old one.
        /// </summary>
        private static void WaitForDisconnects(Func<bool> condition)
        {
            WaitFor(condition);
            Thread.Sleep(100);
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polling stops after 100 tries at 50 ms, about five seconds. The final assert then
            // fails the test if the condition still does not hold.
            for (var i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        /// <summary>
        /// These are named methods rather than lambdas so that Dispose can remove the same
        /// delegates it added.
        /// </summary>
        private void OnButtonPressed(object sender, string id) => _pressed.Enqueue(id);

        private void OnCustomHotkeyPressed(object sender, string name) => _customPressed.Enqueue(name);

        private void OnError(object sender, Exception ex) => _errors.Enqueue(ex);

        private void OnLogMessage(object sender, MessageResult result) => _logs.Enqueue(result);
    }
}
