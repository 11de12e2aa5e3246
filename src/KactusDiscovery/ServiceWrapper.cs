using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Construye el canal WCF de contrato T hacia el servidor de aplicaciones.
    /// </summary>
    /// <typeparam name="T">Contrato del servicio</typeparam>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Crea el canal hacia net.tcp://{pStServidor}:{pStPuerto}/KNmActheWCF, sin seguridad; net.tcp
        /// da la sesión que pide el contrato.
        /// </summary>
        /// <param name="pStServidor">Servidor</param>
        /// <param name="pStPuerto">Puerto TCP</param>
        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/KNmActheWCF"));
            Channel = factory.CreateChannel();
        }

        /// <summary>
        /// Canal creado por la fábrica; también es un IClientChannel.
        /// </summary>
        public T Channel { get; private set; }
    }
}
