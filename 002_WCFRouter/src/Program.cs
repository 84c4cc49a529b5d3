/*
 * Hosts two back services and a routing front end in one console process, all on port 81 with
 * basic HTTP bindings. Both back services open before the router is hosted, so forwarded calls
 * find listeners, and everything keeps running until a console line is read.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace WCF_Router
{
    class Program
    {
        static void Main(string[] args)
        {
            Uri address = new Uri(@"http://localhost:81/FrontOffice");
            Uri address1 = new Uri(@"http://localhost:81/service1");
            Uri address2 = new Uri(@"http://localhost:81/service2");

            // endpoint addresses for router
            EndpointAddress ea1 = new EndpointAddress(address1);
            EndpointAddress ea2 = new EndpointAddress(address2);

            // create host for service1
            ServiceHost host = new ServiceHost(typeof(MessageService1), address1);
            // The empty relative address puts the endpoint at the base address itself.
            host.AddServiceEndpoint(typeof(IMessageService), new BasicHttpBinding(), "");
            host.Open();
            Console.WriteLine("MessageService1 service running");

            // create host for service2
            ServiceHost host2 = new ServiceHost(typeof(MessageService2), address2);
            host2.AddServiceEndpoint(typeof(IMessageService), new BasicHttpBinding(), "");
            host2.Open();
            Console.WriteLine("MessageService2 service running");

            // create host for router
            Router routerService = new Router();
            // List order matters: the router sends Calculate calls to the second entry and
            // alternates other calls between the first two.
            routerService.AddAvailableEndPoints(new List<EndpointAddress>() { ea1, ea2 });

            // Passing an instance requires the router's single-instance mode, so one list and
            // counter serve every call.
            ServiceHost host3 = new ServiceHost(routerService);
            host3.AddServiceEndpoint(typeof(IRouter), new BasicHttpBinding(), address);
            host3.Open();
            Console.WriteLine("Router service running");

            Console.WriteLine("---Run client to send messages---");

            Console.ReadLine();
        }
    }
}
