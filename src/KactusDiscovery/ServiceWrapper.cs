using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the client channel to the application server: net.tcp without security, at
    /// net.tcp://{servidor}:{puerto}/{contract name}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        ChannelFactory<T> factory;

        public ServiceWrapper(string servidor, string puerto)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name));
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
