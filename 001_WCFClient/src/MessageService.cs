/*
 * Implements the contract: SendMessage wraps its input in a fixed sentence, while Calculate
 * returns a constant whatever its input.
 */
namespace WCF_Client
{
    public class MessageService : IMessageService
    {
        public string SendMessage(string value)
        {
            return string.Format("You have sent: {0}", value);
        }

        public int Calculate(string value)
        {
            return 999;
        }
    }
}
