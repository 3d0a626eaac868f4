namespace JALMERA.StreamdeckPluginCommands
{
    using Newtonsoft.Json;

    public class JalmeraStreamdeckActionCommand
    {
        public JalmeraStreamdeckActionCommand(JalmeraStreamdeckActionCommands command, string display = null, string image = null)
        {
            this.Command = command;
            // The id is the enum member name, so renaming a member changes the serialized
            // "action_id" and the default image name, and breaks lookups by the old id.
            this.Id = command.ToString();
            this.Display = display ?? this.Id;
            // With no image given, the file name is the id plus ".png", e.g. Fastforward gives
            // "Fastforward.png".
            this.Image = image ?? this.Id + ".png";
        }

        /// <summary>
        /// Gets the command to execute.
        /// </summary>
        public JalmeraStreamdeckActionCommands Command { get; }

        /// <summary>
        /// Gets or sets the id of the action.
        /// </summary>
        [JsonProperty(PropertyName = "action_id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        [JsonProperty(PropertyName = "display")]
        public string Display { get; set; }

        /// <summary>
        /// Gets or sets the image name.
        /// </summary>
        [JsonProperty(PropertyName = "image")]
        public string Image { get; set; }
    }

    /// <summary>
    /// Each member becomes an action id through ToString, so member names act as a wire format.
    /// </summary>
    public enum JalmeraStreamdeckActionCommands
    {
        Play,
        Begin,
        Live,
        ReplayLiveTransition,
        ReplayLive,
        Replay,
        Bookmark,
        Apply,
        Fastforward,
        Rewind,
        Slowmotion,
        HideTransition,
        NextDriver,
        PreviousDriver,
        ChangeDriverFocus,
        ChangeCameraFocus
    }
}
