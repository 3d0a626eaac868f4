/*
 * Base for the websocket messages; subclasses report a Type and act on receipt through Handle.
 */
namespace JALMERA.StreamdeckConnectionManager.Messages
{
    public abstract class JalmeraSdMessage
    {
        public abstract JalmeraSdMessageTypes Type { get; }
        public enum JalmeraSdMessageTypes
        {
            Test,
            Hotkey,
            CustomHotkey,
        }
        public abstract void Handle();
    }
}
