using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the channel that KNmGruno forwards its calls over, to pStHost (host name or address)
    /// and pStPuerto (port). The contract requires a session, which net.tcp gives.
    /// </summary>
    public class ServiceWrapper<T>
    {
        ChannelFactory<T> g_factory;

        public ServiceWrapper(string pStHost, string pStPuerto)
        {
            g_factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + pStHost + ":" + pStPuerto + "/" + typeof(T).Name));
        }

        public T Channel
        {
            get { return g_factory.CreateChannel(); }
        }
    }
}
