using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using Xunit;

// Console is redirected by the tests, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WCF_Tests
{
    /// <summary>
    /// Starts the router program once for the whole run: its input ends at once, so Main returns
    /// while the three hosts stay open on port 81.
    /// </summary>
    public class RouterProgram
    {
        public RouterProgram()
        {
            Run(typeof(WCF_Router.Router), "");
        }

        /// <summary>
        /// Runs the entry point of the program that holds the given type, with the given input, and
        /// returns all that the process printed meanwhile.
        /// </summary>
        public static string Run(Type programType, string input)
        {
            return Capture(() => programType.Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }), input);
        }

        public static string Capture(Action action, string input = "")
        {
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            return output.ToString();
        }
    }

    [CollectionDefinition("Router")]
    public class RouterCollection : ICollectionFixture<RouterProgram> { }

    public class ServiceTests
    {
        [Fact]
        public void BackServicesEchoTheValueAndCalculate999()
        {
            var services = new Func<string, Tuple<string, int>>[]
            {
                v => Tuple.Create(new WCF_Router.MessageService1().SendMessage(v), new WCF_Router.MessageService1().Calculate(v)),
                v => Tuple.Create(new WCF_Router.MessageService2().SendMessage(v), new WCF_Router.MessageService2().Calculate(v)),
                v => Tuple.Create(new WCF_Client.MessageService().SendMessage(v), new WCF_Client.MessageService().Calculate(v)),
            };
            foreach (var service in services)
            {
                foreach (string value in new[] { "test message", "other" })
                {
                    Assert.Equal(Tuple.Create("You have sent: " + value, 999), service(value));
                }
            }
        }
    }

    [Collection("Router")]
    public class RouterTests
    {
        [Fact]
        public void ClientProgramGetsTenRepliesOfEachKindThroughTheRouter()
        {
            string[] lines = RouterProgram.Run(typeof(WCF_Client.MessageService), "\n\n")
                .Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

            Assert.Equal(10, lines.Count(l => l.EndsWith("You have sent: test message")));
            Assert.Equal(10, lines.Count(l => l == "Calculated value: 999"));
        }

        [Fact]
        public void CalculateGoesToService2AndOtherActionsAlternateFromService1()
        {
            const string service1 = "http://localhost:81/service1", service2 = "http://localhost:81/service2";
            // Every other test sends an even number of non-calculation requests, so this one
            // starts on service 1. Matching ignores case, and an action the contract lacks is
            // routed all the same: its fault comes back from the back service.
            var requests = new[]
            {
                new { Action = "http://tempuri.org/IMessageService/SendMessage", Service = service1, Fault = false },
                new { Action = "http://tempuri.org/IMessageService/Calculate", Service = service2, Fault = false },
                new { Action = "http://tempuri.org/IMessageService/Missing", Service = service2, Fault = true },
                new { Action = "urn:other/RECALCULATE", Service = service2, Fault = true },
                new { Action = "http://tempuri.org/IMessageService/SendMessage", Service = service1, Fault = false },
                new { Action = "http://tempuri.org/IMessageService/Missing", Service = service2, Fault = true },
            };
            var factory = new BasicHttpBinding().BuildChannelFactory<IRequestChannel>();
            factory.Open();

            foreach (var request in requests)
            {
                string operation = request.Action.Substring(request.Action.LastIndexOf('/') + 1);
                string body = string.Format("<{0} xmlns=\"http://tempuri.org/\"><value>test message</value></{0}>", operation);
                Message reply = null;
                string output = RouterProgram.Capture(() =>
                {
                    var channel = factory.CreateChannel(new EndpointAddress("http://localhost:81/FrontOffice"));
                    channel.Open();
                    reply = channel.Request(Message.CreateMessage(MessageVersion.Soap11, request.Action,
                        XmlReader.Create(new StringReader(body))));
                    channel.Close();
                });

                Assert.Contains("Routed to: " + request.Service, output);
                Assert.Equal(request.Fault, reply.IsFault);
            }
            factory.Close();
        }

        [Fact]
        public void RouterFaultsAndPrintsTheErrorWhenNoServiceAnswers()
        {
            var router = new WCF_Router.Router();
            router.AddAvailableEndPoints(new[] { "http://localhost:1/service1", "http://localhost:1/service2" }
                .Select(uri => new EndpointAddress(uri)).ToList());
            FaultException fault = null;

            string output = RouterProgram.Capture(() => fault = Assert.Throws<FaultException>(() => router.RouteMessage(
                Message.CreateMessage(MessageVersion.Soap11, "http://tempuri.org/IMessageService/Calculate"))));

            // The action, the chosen address, then the error, which the fault carries.
            string[] lines = output.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(lines[2], fault.Message);
            Assert.Equal("Routed to: http://localhost:1/service2", lines[1]);
            Assert.Equal(3, lines.Length);
        }
    }
}
