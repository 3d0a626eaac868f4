/*
 * Hotkey message carrying an action id; when the server receives it, Handle raises ButtonPressed
 * with that id.
 */
namespace JALMERA.StreamdeckConnectionManager.Messages
{
    public class JalmeraSdHotkeyMessage : JalmeraSdMessage
    {
        public string ActionId { get; set; }
        public override JalmeraSdMessageTypes Type => JalmeraSdMessageTypes.Hotkey;
        public override void Handle()
        {
            JalmeraStreamdeckServer.Instance.OnButtonPressed(ActionId);
        }
    }
}
