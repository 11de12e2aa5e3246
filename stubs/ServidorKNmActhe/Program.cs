// Stand-in: a plain application server for the contract IKNmActheWCF, so that KNmActhe has a server
// to talk to. It is not the real server: there are no data providers and no database behind it;
// each answer is computed from the request and the session (see ServicioKNmActhe).
using System;
using System.ServiceModel;
using KNmActheBD.ServiceReference;

namespace ServidorKNmActhe
{
    /// <summary>
    /// Servidor de reemplazo: mono ServidorKNmActhe.exe puerto
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Abre el servicio en net.tcp://localhost:{puerto}/KNmActheWCF, una instancia por sesión.
        /// </summary>
        /// <param name="puerto">Puerto TCP</param>
        /// <returns>El host abierto</returns>
        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServicioKNmActhe));
            host.AddServiceEndpoint(typeof(IKNmActheWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/KNmActheWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Abrir(int.Parse(args[0]));
            Console.WriteLine("Escuchando en {0}; Enter para terminar", host.Description.Endpoints[0].Address);
            Console.ReadLine();
            host.Close();
        }
    }
}
