/*
 * Defines the shared contract with an echo operation and a calculation operation, plus a first
 * implementation that prefixes the echoed text.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace WCF_Router
{
    #region Interface
    [ServiceContract]
    public interface IMessageService
    {
        [OperationContract]
        string SendMessage(string value);

        [OperationContract]
        int Calculate(string value);
    }
    #endregion

    public class MessageService1 : IMessageService
    {
        public string SendMessage(string value)
        {
            return String.Format("You have sent: {0}", value);
        }

        public int Calculate(string value)
        {
            // The input is ignored, so every string, null included, yields 999.
            return 999;
        }
    }
}
