/*
 * Custom hotkey message carrying a name; when the server receives it, Handle raises
 * CustomHotkeyPressed with that name.
 */
namespace JALMERA.StreamdeckConnectionManager.Messages
{
    public class JalmeraSdCustomHotkeyMessage : JalmeraSdMessage
    {
        public string Name { get; set; }
        public override JalmeraSdMessageTypes Type => JalmeraSdMessageTypes.CustomHotkey;
        public override void Handle()
        {
            JalmeraStreamdeckServer.Instance.OnCustomHotkeyPressed(Name);
        }
    }
}
