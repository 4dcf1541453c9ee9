// Stand-in for the product's Windows service: hosts the service object (stubs/AOLServiceDLL,
// TheAOLDCOM) at tcp://127.0.0.1:<port>/AOLService until its standard input closes.
// Usage: mono AOLService.exe <port> <projects folder>
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using AOLServiceDLL;

namespace AOLService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int iPort;
            if (args.Length != 2 || !int.TryParse(args[0], out iPort))
            {
                Console.Error.WriteLine("Usage: AOLService <port> <projects folder>");
                return 1;
            }
            TheAOLDCOM.m_ProjectsFolder = args[1];

            IDictionary props = new Hashtable();
            props["port"] = iPort;
            props["bindTo"] = "127.0.0.1";
            props["machineName"] = "127.0.0.1";
            BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
            provider.TypeFilterLevel = TypeFilterLevel.Full;
            ChannelServices.RegisterChannel(new TcpChannel(props, new BinaryClientFormatterSinkProvider(), provider), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(TheAOLDCOM), "AOLService", WellKnownObjectMode.Singleton);

            Console.WriteLine("AOLService listening at tcp://127.0.0.1:" + iPort + "/AOLService for projects in " + args[1]);
            while (Console.In.ReadLine() != null)
            {
            }
            return 0;
        }
    }
}
