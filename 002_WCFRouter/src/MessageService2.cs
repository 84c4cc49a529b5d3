/*
 * Implements the same contract with identical behavior: a prefixed echo and a constant 999 from
 * Calculate.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace WCF_Router
{
    public class MessageService2 : IMessageService
    {
        public string SendMessage(string value)
        {
            return String.Format("You have sent: {0}", value);
        }

        public int Calculate(string value)
        {
            return 999;
        }
    }
}
