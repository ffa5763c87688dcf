// Stand-in for the application server: a plain console host that serves the project's own contract
// ServiceReference.IKNmGrunoWCF so that KNmGruno can run here. It is not the real server; its data
// lives in one SQLite database in memory for the life of the process.
// Run: mono KNmGrunoServer.exe <host> <port>
using System;
using System.ServiceModel;
using System.Threading;
using KNmGrunoBD.ServiceReference;

namespace KNmGrunoServer
{
    public static class Program
    {
        /// <summary>
        /// Opens the stand-in at net.tcp://host:port/IKNmGrunoWCF, the address that
        /// ServiceWrapper builds. Main and the tests both start it here.
        /// </summary>
        public static ServiceHost Abrir(string pStHost, string pStPuerto)
        {
            var host = new ServiceHost(typeof(KNmGrunoWCF));
            host.AddServiceEndpoint(typeof(IKNmGrunoWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://" + pStHost + ":" + pStPuerto + "/" + typeof(IKNmGrunoWCF).Name);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Abrir(args[0], args[1]);
            Console.WriteLine("KNmGrunoServer escuchando en net.tcp://" + args[0] + ":" + args[1] + "/" + typeof(IKNmGrunoWCF).Name);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
