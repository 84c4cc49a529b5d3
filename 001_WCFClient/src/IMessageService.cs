/*
 * Declares the WCF service contract whose two operations the client calls remotely.
 */
using System.ServiceModel;

namespace WCF_Client
{
    [ServiceContract]
    public interface IMessageService
    {
        [OperationContract]
        string SendMessage(string value);
        [OperationContract]
        int Calculate(string value);
    }
}
