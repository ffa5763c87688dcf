using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the channel that KNmGruno forwards its calls over. valueA is the server's host name
    /// or address and valueB its port. The contract requires a session, which net.tcp gives.
    /// </summary>
    public class ServiceWrapper<T>
    {
        ChannelFactory<T> g_factory;

        public ServiceWrapper(string valueA, string valueB)
        {
            g_factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
        }

        public T Channel
        {
            get { return g_factory.CreateChannel(); }
        }
    }
}
