using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        // direccion: servidor de aplicaciones (host:puerto); servicio: nombre del servicio.
        public ServiceWrapper(string direccion, string servicio)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(), new EndpointAddress("net.tcp://" + direccion + "/" + servicio));
            Channel = factory.CreateChannel();
        }
    }
}
