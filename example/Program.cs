/*
 * With no arguments, the program prints the action catalogue as indented JSON and exits. Otherwise
 * it subscribes to the server and client events, starts both servers, and sends each argument
 * through the client. It then prints the server's test-message result and stops both servers after
 * half a second.
 */
using System;
using System.Threading.Tasks;
using JALMERA.StreamdeckConnectionManager;
using JALMERA.StreamdeckPluginCommands;
using Newtonsoft.Json;

namespace JALMERA.StreamdeckExample
{
    /// <summary>
    /// Plays both callers: the application that runs the servers, and the plugin that sends the
    /// hotkeys named on the command line.
    /// </summary>
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var actions = JalmeraStreamdeckActionCommandProvider.Instance;
            if (args.Length == 0)
            {
                Console.WriteLine(JsonConvert.SerializeObject(actions.Actions, Formatting.Indented));
                return;
            }

            var server = JalmeraStreamdeckServer.Instance;
            var client = JalmeraStreamdeckClient.Instance;
            // The handlers are attached before Start, so no press that arrives early is missed;
            // Display is null-guarded because a pressed id may not be in the catalogue.
            server.ButtonPressed += (s, id) => Console.WriteLine($"Button pressed: {id} ({actions.GetAction(id)?.Display})");
            server.CustomHotkeyPressed += (s, name) => Console.WriteLine($"Custom hotkey pressed: {name}");
            server.Error += (s, ex) => Console.WriteLine($"Server error: {ex.Message}");
            client.LogMessage += (s, result) => Console.WriteLine($"Client log ({(result.Success ? "ok" : "error")}): {result.Message}");

            server.Start();
            server.StartEditor();
            foreach (var arg in args)
            {
                var action = actions.GetAction(arg);
                // An argument that matches an action id exactly goes out as a hotkey; any other,
                // such as "Foo", goes out as a custom hotkey.
                var sent = action != null
                    ? await client.SendHotkey(action.Id)
                    : await client.SendCustomHotkey(arg);
                Console.WriteLine($"Sent {arg}: {sent}");
            }

            Console.WriteLine(server.SendTestMessage().Message);
            // The pause gives the test message and any late presses time to be reported before the
            // servers stop.
            await Task.Delay(500);
            server.Stop();
            server.StopEditor();
        }
    }
}
