using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the client channel to the application server: net.tcp without security, at
    /// net.tcp://{valueA}:{valueB}/{contract name}. valueA is the host, valueB the port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        ChannelFactory<T> factory;

        public ServiceWrapper(string valueA, string valueB)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
