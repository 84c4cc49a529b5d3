/*
 * Console client that waits for Enter, then builds a BasicHttpBinding channel to a fixed local
 * endpoint. It calls both contract operations ten times over that channel and prints each result.
 * An exception from setup or from any call is caught, its message printed, and the program waits
 * for Enter before exiting.
 */
using System;
using System.ServiceModel;

namespace WCF_Client
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.Write("Press enter to send multiple messages");
            Console.ReadLine();
            Uri uri = new Uri("http://localhost:81/FrontOffice");
            try
            {
                BasicHttpBinding binding = new BasicHttpBinding();
                EndpointAddress endpoint = new EndpointAddress(uri);
                ChannelFactory<IMessageService> channelFactory 
                    = new ChannelFactory<IMessageService>(binding, endpoint);

                // One proxy is reused for all twenty calls, and each call is a separate HTTP
                // request to the endpoint.
                IMessageService service = channelFactory.CreateChannel();
                for (int index = 0; index < 10; index++)
                {
                    string result = service.SendMessage("test message");
                    Console.WriteLine(result);

                    int calculatedValue = service.Calculate("test message");
                    Console.WriteLine("Calculated value: " + calculatedValue);
                }
                Console.ReadLine();
                // Reached only after the final Enter; if an exception is thrown, the factory is
                // not closed here.
                channelFactory.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.ReadLine();
            }
        }
    }
}
