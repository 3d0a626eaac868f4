/*
 * Carries a success flag and status text for log and test reporting; only the Ok and Error
 * factories create instances.
 */
namespace JALMERA.StreamdeckConnectionManager
{
    public class MessageResult
    {
        private MessageResult(bool success, string message)
        {
            Message = message;
            Success = success;
        }

        /// <summary>
        /// Settable so client instances can prefix their name.
        /// </summary>
        public string Message { get; set; }

        public bool Success { get; }

        public static MessageResult Ok(string message = null)
        {
            return new MessageResult(true, message);
        }
        public static MessageResult Error(string message)
        {
            return new MessageResult(false, message);
        }
    }
}
