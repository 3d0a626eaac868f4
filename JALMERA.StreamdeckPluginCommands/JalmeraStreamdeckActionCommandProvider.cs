/*
 * Keeps one shared catalogue of command entries and finds entries by id. The catalogue is built
 * once, on first access to Instance, and then shared by every caller. Each entry takes its id from
 * its enum member's name and, since no image is passed, its image name is that id plus ".png".
 * GetAction matches a string against those ids, so callers must send the enum member's exact name.
 */
namespace JALMERA.StreamdeckPluginCommands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Its constructor is private, so Instance is the only way to reach a catalogue.
    /// </summary>
    public class JalmeraStreamdeckActionCommandProvider
    {
        private JalmeraStreamdeckActionCommandProvider()
        {
            // Lists each enum member exactly once, in the enum's own order. Only the display text
            // is written out, and it overrides the default of reusing the id. For example, the
            // Begin entry gets the id "Begin", the display "Rewind to beginning" and the image
            // "Begin.png".
            this.Actions = new List<JalmeraStreamdeckActionCommand>
                               {
                                   new JalmeraStreamdeckActionCommand(JalmeraStreamdeckActionCommands.Play, "Play"),

                                   new JalmeraStreamdeckActionCommand(JalmeraStreamdeckActionCommands.Begin, "Rewind to beginning"),

                                   new JalmeraStreamdeckActionCommand(
                                       JalmeraStreamdeckActionCommands.Live,
                                       "Jump to live"),

                                   new JalmeraStreamdeckActionCommand(
                                       JalmeraStreamdeckActionCommands.ReplayLiveTransition,
                                       "Jump to last live state with transition"),

                                   new JalmeraStreamdeckActionCommand(
                                       JalmeraStreamdeckActionCommands.ReplayLive,
                                       "Jump to last live state without transition."),

                                   new JalmeraStreamdeckActionCommand(
                                       JalmeraStreamdeckActionCommands.Replay,
                                       "Replay using Camera Controls selection"),

                                   new JalmeraStreamdeckActionCommand(
                                       JalmeraStreamdeckActionCommands.Bookmark,
                                       "Create bookmark using Camera Controls selections"),

                                   new JalmeraStreamdeckActionCommand(
                                       JalmeraStreamdeckActionCommands.Apply,
                                       "Apply Camera Controls selections"),

                                   new JalmeraStreamdeckActionCommand(
                                       JalmeraStreamdeckActionCommands.Fastforward,
                                       "Fast forward"),

                                   new JalmeraStreamdeckActionCommand(JalmeraStreamdeckActionCommands.Rewind, "Rewind"),

                                   new JalmeraStreamdeckActionCommand(
                                       JalmeraStreamdeckActionCommands.Slowmotion,
                                       "Slowmotion"),

                                   new JalmeraStreamdeckActionCommand(
                                       JalmeraStreamdeckActionCommands.HideTransition,
                                       "Hide current transition"),

                                   new JalmeraStreamdeckActionCommand(
                                       JalmeraStreamdeckActionCommands.NextDriver,
                                       "Focus on position ahead"),

                                   new JalmeraStreamdeckActionCommand(
                                       JalmeraStreamdeckActionCommands.PreviousDriver,
                                       "Focus on position behind"),

                                   new JalmeraStreamdeckActionCommand(
                                       JalmeraStreamdeckActionCommands.ChangeDriverFocus,
                                       "Show Quick Driver change popup"),

                                   new JalmeraStreamdeckActionCommand(
                                       JalmeraStreamdeckActionCommands.ChangeCameraFocus,
                                       "Show Quick Camera change popup")
                               };
        }

        /// <summary>
        /// The first read runs the private constructor through the Lazy wrapper. By default, Lazy
        /// lets only one thread run it, and later reads return that same object.
        /// </summary>
        public static JalmeraStreamdeckActionCommandProvider Instance => _instance.Value;

        public List<JalmeraStreamdeckActionCommand> Actions { get; }

        /// <summary>
        /// Returns null when no entry has the given id, and also when id is null.
        /// </summary>
        public JalmeraStreamdeckActionCommand GetAction(string id)
        {
            // String == compares exactly and is case-sensitive. So "ReplayLive" finds only the
            // ReplayLive entry and not ReplayLiveTransition, while "replaylive" finds nothing.
            return this.Actions.FirstOrDefault(a => a.Id == id);
        }

        /// <summary>
        /// The static initializer has run before any code reads Instance, even though the field is
        /// declared below the property.
        /// </summary>
        private static Lazy<JalmeraStreamdeckActionCommandProvider> _instance =
            new Lazy<JalmeraStreamdeckActionCommandProvider>(() => new JalmeraStreamdeckActionCommandProvider());
    }
}
