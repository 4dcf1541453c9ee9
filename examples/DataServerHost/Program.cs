// Does the hosting data-server program's part: creates the data server (DMaster) for one project,
// serves it over a loopback TcpChannel, hands it to the service, then loads and starts the SSD.
// It runs until EndExe is called or its input closes, then stops and unloads.
// Usage: DataServerHost <projects folder> <project name> <service port>
using System;
using System.Collections;
using System.Configuration;
using System.Net;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using AOLUtils;
using WelveNex;

namespace DataServerHost
{
    class ExeAgent : IAOLExeAgent
    {
        public static ManualResetEvent m_evtEnd = new ManualResetEvent(false);

        public void EndExe()
        {
            Console.WriteLine("EndExe called");
            m_evtEnd.Set();
        }
    }

    class Program
    {
        static void Show(string sStep, string sRet)
        {
            Console.WriteLine(sStep + ": " + (sRet == "" ? "ok" : sRet));
        }

        static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("Usage: DataServerHost <projects folder> <project name> <service port>");
                return 2;
            }
            string sHostName = ConfigurationManager.AppSettings["HostName"];
            string sPw = ConfigurationManager.AppSettings["ProjectPassword"];

            DMaster xDMaster = new DMaster();
            xDMaster.ProjectPath = Path.GetFullPath(args[0]);
            xDMaster.ProjectName = args[1];
            xDMaster.ProjectPassword = sPw;
            xDMaster.SetHostName(sPw, sHostName);

            // Port 0: the system picks a free port; the service hands the object to the clients.
            IDictionary dicProps = new Hashtable();
            dicProps["port"] = 0;
            dicProps["bindTo"] = IPAddress.Loopback.ToString();
            dicProps["machineName"] = sHostName;
            BinaryServerFormatterSinkProvider xServerSinks = new BinaryServerFormatterSinkProvider();
            xServerSinks.TypeFilterLevel = TypeFilterLevel.Full;
            TcpChannel xChannel = new TcpChannel(dicProps, new BinaryClientFormatterSinkProvider(), xServerSinks);
            ChannelServices.RegisterChannel(xChannel, false);
            RemotingServices.Marshal(xDMaster, "DMaster");
            Console.WriteLine("Serving " + string.Join(" ", xChannel.GetUrlsForUri("DMaster")));

            object oSSDObj = xDMaster;
            Show("SendSSDObjToSvc", xDMaster.SendSSDObjToSvc(int.Parse(args[2]), ref oSSDObj));
            xDMaster.ExeAgent = new ExeAgent();
            Show("LoadSSD", xDMaster.LoadSSD());
            Show("StartSSD", xDMaster.StartSSD());

            Thread xInput = new Thread(() =>
            {
                while (Console.In.ReadLine() != null)
                {
                }
                Console.WriteLine("Input closed");
                ExeAgent.m_evtEnd.Set();
            });
            xInput.IsBackground = true;
            xInput.Start();
            ExeAgent.m_evtEnd.WaitOne();

            Show("StopSSD", xDMaster.StopSSD());
            Show("UnloadSSD", xDMaster.UnloadSSD());
            return 0;
        }
    }
}
