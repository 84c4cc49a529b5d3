using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace WCF_Router
{
    #region Interface
    /// <summary>
    /// Front contract for the router; requests of any action arrive through a single operation.
    /// </summary>
    [ServiceContract]
    public interface IRouter
    {
        /// <summary>
        /// The "*" actions make this operation receive every incoming message whatever its action,
        /// and let the reply keep the back service's action.
        /// </summary>
        [OperationContract(Action = "*", ReplyAction = "*")]
        Message RouteMessage(Message message);

        /// <summary>
        /// The router relies on this list holding at least two addresses: the first is service 1
        /// and the second is service 2.
        /// </summary>
        void AddAvailableEndPoints(List<EndpointAddress> addressList);
    }
    #endregion

    /// <summary>
    /// A single instance serves every request, so routeCount and the address list are shared across
    /// all calls.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ValidateMustUnderstand = false)]
    public class Router : IRouter
    {
        static IChannelFactory<IRequestChannel> factory;
        List<EndpointAddress> addressList;
        int routeCount;

        /// <summary>
        /// One channel factory over a plain HTTP binding is built once for all routing; if this
        /// fails, the error is only printed and the factory stays null.
        /// </summary>
        static Router()
        {
            try
            {
                BasicHttpBinding httpBindingInsecure = new BasicHttpBinding();
                factory = httpBindingInsecure.BuildChannelFactory<IRequestChannel>(httpBindingInsecure);
                factory.Open();
            }
            catch (Exception ex) { Console.WriteLine("Exception: {0}", ex.Message); }
        }

        public void AddAvailableEndPoints(List<EndpointAddress> addressList)
        {
            this.addressList = addressList;
        }

        /// <summary>
        /// Forwards the raw message to a back service and returns its reply; if any step throws,
        /// the channel is aborted and the error goes back to the caller as a fault.
        /// </summary>
        public Message RouteMessage(Message message)
        {
            IRequestChannel requestChannel = null;
            Console.WriteLine("Action {0}", message.Headers.Action);

            try
            {
                // Endpoints with route to
                if (message.Headers.Action.ToLower().EndsWith("calculate"))
                {
                    // to service 2
                    requestChannel = factory.CreateChannel(addressList.Skip(1).First());
                    // Matching is on the action's ending, ignoring case, so any action ending in
                    // "calculate" comes here.
                    Console.WriteLine("Routed to: {0}\n", addressList.Skip(1).First().Uri);
                }
                else
                {
                    // ratio 50/50
                    if (routeCount % 2 == 0)
                    {
                        // to service 1
                        requestChannel = factory.CreateChannel(addressList.First());
                        Console.WriteLine("Routed to: {0}\n", addressList.First().Uri);
                    }
                    else
                    {
                        // to service 2
                        requestChannel = factory.CreateChannel(addressList.Skip(1).First());
                        Console.WriteLine("Routed to: {0}\n", addressList.Skip(1).First().Uri);
                    }

                    // reset alternating route counter after 10000 iterations
                    if (routeCount > 10000)
                    {
                        // Counting from 0, even counts go to service 1, so requests alternate 1,
                        // 2, 1, 2; after 10001 increments the count returns to 0 and the cycle
                        // starts with service 1 again.
                        routeCount = 0;
                    }
                    else routeCount++;
                }

                // Clear context and the inbound HTTP headers, address the message to the chosen
                // end point and open connection with it
                message.Properties.Remove("ContextMessageProperty");
                message.Properties.Remove(HttpRequestMessageProperty.Name);
                message.Headers.To = requestChannel.RemoteAddress.Uri;
                // A fresh channel is opened and closed for every request.
                requestChannel.Open();

                Message output = requestChannel.Request(message).CreateBufferedCopy(int.MaxValue).CreateMessage();
                requestChannel.Close();

                return output;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                if (requestChannel != null) requestChannel.Abort();
                throw new FaultException(ex.Message);
            }
        }
    }
}
