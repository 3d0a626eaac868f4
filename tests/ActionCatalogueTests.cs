/*
 * These tests check the action catalogue singleton. They cover one action per enum value with the
 * value's name as its id, exact case-sensitive lookup by id, and the JSON field names action_id,
 * display and image.
 */
using System;
using JALMERA.StreamdeckPluginCommands;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JALMERA.Streamdeck.Tests
{
    public class ActionCatalogueTests
    {
        private readonly JalmeraStreamdeckActionCommandProvider _provider = JalmeraStreamdeckActionCommandProvider.Instance;

        [Fact]
        public void EachCommandHasExactlyOneAction()
        {
            var commands = (JalmeraStreamdeckActionCommands[])Enum.GetValues(typeof(JalmeraStreamdeckActionCommands));
            // Together with the Single check per command below, an equal count rules out both
            // duplicate and extra actions.
            Assert.Equal(commands.Length, _provider.Actions.Count);
            foreach (var command in commands)
            {
                Assert.Single(_provider.Actions, a => a.Command == command && a.Id == command.ToString());
            }
        }

        [Fact]
        public void GetActionMatchesIdsExactly()
        {
            Assert.Equal("Fast forward", _provider.GetAction("Fastforward").Display);
            // Lookup is case-sensitive, so a lowercased id finds nothing, the same as an unknown
            // id.
            Assert.Null(_provider.GetAction("fastforward"));
            Assert.Null(_provider.GetAction("Unknown"));
        }

        [Fact]
        public void ActionJsonHasIdDisplayAndImage()
        {
            var json = JObject.FromObject(_provider.GetAction("NextDriver"));
            Assert.Equal("NextDriver", (string)json["action_id"]);
            Assert.Equal("Focus on position ahead", (string)json["display"]);
            Assert.Equal("NextDriver.png", (string)json["image"]);
        }
    }
}
