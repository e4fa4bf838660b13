using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using System.Xml.Serialization;
using Mono.Unix;
using Mono.Unix.Native;

namespace LilypadChat
{
    /// <summary>
    /// Starts the chat service: loads the server settings and the saved rooms, and listens on
    /// net.tcp until Enter is pressed or the process gets SIGINT or SIGTERM.
    /// </summary>
    public class Program
    {
        public static string settingsFileName = "server.xml";

        /// <summary>
        /// The settings file holds a RoomManager written by XmlSerializer: the port and the
        /// server credentials.
        /// </summary>
        public static RoomManager loadSettings(string fileName)
        {
            XmlSerializer ser = new XmlSerializer(typeof(RoomManager));
            using (StreamReader sr = new StreamReader(fileName))
            {
                return (RoomManager)ser.Deserialize(sr);
            }
        }

        /// <summary>
        /// The address and binding that ServerClientCtrl.doConnect uses.
        /// </summary>
        public static ServiceHost openHost(ushort port)
        {
            NetTcpBinding binding = new NetTcpBinding();
            binding.Security.Mode = SecurityMode.None;
            ServiceHost host = new ServiceHost(typeof(LPService));
            host.AddServiceEndpoint(typeof(IService), binding, string.Format("net.tcp://localhost:{0}/LPService1/chat", port));
            host.Open();
            return host;
        }

        public static void Main()
        {
            LPService.rm = loadSettings(settingsFileName);
            Directory.CreateDirectory(RoomManager.RoomFolder);
            LPService.rm.deserialize();
            ServiceHost host = openHost(LPService.rm.port);
            LogManager.writeToLog(string.Format("Service started on port {0}", LPService.rm.port));
            Console.WriteLine("LilypadChat service listening on port {0}. Press Enter to stop.", LPService.rm.port);

            ManualResetEvent stop = new ManualResetEvent(false);
            // Without a console ReadLine answers null at once, so only a real line stops the service.
            new Thread(() => { if (Console.ReadLine() != null) stop.Set(); }) { IsBackground = true }.Start();
            new Thread(() =>
            {
                UnixSignal.WaitAny(new UnixSignal[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });
                stop.Set();
            }) { IsBackground = true }.Start();
            stop.WaitOne();

            LPService.rm.closeService();
            host.Close();
            LogManager.writeToLog("Service stopped");
        }
    }
}
