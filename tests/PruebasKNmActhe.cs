using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using Xunit;

namespace KNmActheBD.Tests
{
    /// <summary>
    /// Servidor de reemplazo abierto en este proceso, en un puerto libre de loopback.
    /// </summary>
    public sealed class Servidor : IDisposable
    {
        public readonly int Puerto;
        /// <summary>
        /// Writable so the reconnection tests can replace the host with a new one on the same
        /// Puerto.
        /// </summary>
        public ServiceHost Host;

        public Servidor()
        {
            Puerto = PuertoLibre();
            Host = ServidorKNmActhe.Program.Abrir(Puerto);
        }

        /// <summary>
        /// Port 0 lets the operating system pick an unused loopback port. Stopping the listener at
        /// once leaves that port free for Abrir, or with nothing listening for
        /// Set_Appserver_SinServidorFalla.
        /// </summary>
        public static int PuertoLibre()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            return puerto;
        }

        /// <summary>
        /// Un cliente conectado a este servidor, con la sesión iniciada.
        /// </summary>
        public KNmActhe Conectar(string usuario)
        {
            KNmActhe acthe = new KNmActhe();
            acthe.Set_Appserver("localhost", Puerto.ToString());
            object datos;
            string error;
            Assert.Equal(0, acthe.ProgramLogin(new object[] { usuario, "clave" }, out datos, out error));
            return acthe;
        }

        public void Dispose()
        {
            Host.Close();
        }
    }

    /// <summary>
    /// Consola del servidor que tarda en escribir la primera línea, como un servidor lento.
    /// </summary>
    public sealed class ConsolaLenta : StringWriter
    {
        private int lineas;

        public override void WriteLine(string value)
        {
            base.WriteLine(value);
            // Only the first line sleeps, and the service logs before doing its work, so the first
            // reply is held two seconds, past the one-second timeout Lento sets. Interlocked keeps
            // the count right across service threads.
            if (Interlocked.Increment(ref lineas) == 1) Thread.Sleep(2000);
        }
    }

    /// <summary>
    /// Cada trabajo de KNmActhe, llamado como lo haría el cliente COM, contra el servidor de reemplazo.
    /// Cada prueba abre su propio servidor: el listener net.tcp de Mono puede perder una conexión que
    /// llega mientras cierra la sesión de otra.
    /// </summary>
    public class PruebasKNmActhe : IDisposable
    {
        private readonly Servidor servidor = new Servidor();
        private readonly KNmActhe acthe;
        private object owner = null;
        private object datos;
        private string error;

        public PruebasKNmActhe()
        {
            acthe = servidor.Conectar("ana");
        }

        public void Dispose()
        {
            acthe.Dispose();
            servidor.Dispose();
        }

        /// <summary>
        /// Hace una llamada que el servidor atiende después de que vence el tiempo de espera del
        /// canal, acortado a un segundo; el servidor debe recibir la operación una sola vez.
        /// </summary>
        private void Lento(string operacion, Action llamada)
        {
            // Depends on KNmActhe keeping its channel in a private field named com that implements
            // IContextChannel.
            object canal = typeof(KNmActhe).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(acthe);
            ((IContextChannel)canal).OperationTimeout = TimeSpan.FromSeconds(1);
            TextWriter consola = Console.Out;
            ConsolaLenta lineas = new ConsolaLenta();
            // The service logs through the process-wide Console.Out, so this captures the server's
            // lines; finally restores it even if the assertion fails.
            Console.SetOut(lineas);
            try
            {
                Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", Assert.Throws<COMException>(llamada).Message);
            }
            finally
            {
                Console.SetOut(consola);
            }
            // Exactly one captured line may name the operation: the server must get it once even
            // though the client timed out.
            Assert.Single(lineas.ToString().Split('\n'), linea => linea.Contains(operacion));
        }

        [Fact]
        public void Set_Appserver_SinServidorFalla()
        {
            // Nothing listens on the released port, so Set_Appserver itself is expected to throw
            // SocketException.
            Assert.Throws<SocketException>(() => new KNmActhe().Set_Appserver("localhost", Servidor.PuertoLibre().ToString()));
        }

        [Fact]
        public void ProgramLogin_AceptaYRechaza()
        {
            Assert.Equal(0, acthe.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);
            Assert.Equal("", error);
            Assert.Equal(1, acthe.ProgramLogin(new object[] { "ana", "" }, out datos, out error));
            Assert.Equal("Usuario y clave son obligatorios", error);
        }

        [Fact]
        public void AS_GetRecords_EnviaParametrosYLimpiaParams()
        {
            int recs;
            object parametros = new object[] { "a", 7 };
            Assert.Equal("prov|sel|{a, 7}|ana", acthe.AS_GetRecords("prov", -1, out recs, 0, "sel", ref parametros, ref owner));
            Assert.Equal(2, recs);
            Assert.Equal("", parametros);
        }

        [Fact]
        public void Conversiones_DBNullYEscalares()
        {
            int recs;
            object parametros = DBNull.Value;
            // DBNull Params is expected to arrive as an empty array and a null command as empty
            // text, giving prov||{}|ana; a scalar is expected to arrive wrapped as {x}, one
            // record.
            Assert.Equal("prov||{}|ana", acthe.AS_GetRecords("prov", -1, out recs, 0, null, ref parametros, ref owner));
            parametros = "x";
            Assert.Equal("prov||{x}|ana", acthe.AS_GetRecords("prov", -1, out recs, 0, null, ref parametros, ref owner));
            Assert.Equal(1, recs);
            // AS_DataRequest also maps DBNull to an empty array but is expected to reject a scalar
            // with InvalidCastException inside a COMException. Generic maps DBNull to a
            // one-element array holding an empty string.
            Assert.Equal("{}", acthe.AS_DataRequest("prov", DBNull.Value));
            Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => acthe.AS_DataRequest("prov", "x")).Message);
            Assert.Equal(1, acthe.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, datos);
        }

        [Fact]
        public void AS_ApplyUpdates_RespuestaNulaEsDBNull()
        {
            int errores;
            Assert.Equal(DBNull.Value, acthe.AS_ApplyUpdates("prov", new byte[] { 1, 2 }, 0, out errores, ref owner));
            Assert.Equal(0, errores);
            Lento("AS_ApplyUpdates", () => acthe.AS_ApplyUpdates("prov", new byte[] { 1, 2 }, 0, out errores, ref owner));
        }

        [Fact]
        public void AS_Execute_GuardaParametrosParaAS_GetParamsYAS_GetProviderNames()
        {
            object parametros = "p1";
            acthe.AS_Execute("clientes", "actualizar", ref parametros, ref owner);
            Assert.Equal("p1", acthe.AS_GetParams("clientes", ref owner));
            Assert.Null(acthe.AS_GetParams("pedidos", ref owner));
            Assert.Equal("clientes,pedidos", acthe.AS_GetProviderNames());
        }

        [Fact]
        public void AS_Execute_FallaDelServidorEsCOMException()
        {
            object parametros = "p1";
            COMException e = Assert.Throws<COMException>(() => acthe.AS_Execute("clientes", "", ref parametros, ref owner));
            Assert.Equal("El proveedor clientes no recibió comando", e.Message);
        }

        [Fact]
        public void AS_DataRequestYAS_RowRequest()
        {
            Assert.Equal("{a, b}", acthe.AS_DataRequest("prov", new object[] { "a", "b" }));
            Assert.Equal("fila", acthe.AS_RowRequest("prov", "fila", 1, ref owner));
        }

        [Fact]
        public void Generic_DevuelveLosDatos()
        {
            Assert.Equal(2, acthe.Generic(new object[] { "a", 3 }, out datos));
            Assert.Equal(new object[] { "a", 3 }, datos);
        }

        [Fact]
        public void BuscarFechaServidor_DaElReloj()
        {
            Assert.InRange(acthe.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void AsignaEmpresaYActualizarSalidas_QuedanEnLaSesion()
        {
            TextWriter consola = Console.Out;
            StringWriter lineas = new StringWriter();
            Console.SetOut(lineas);
            try
            {
                // AsignaEmpresa sets the company on the per-session instance, and the next call
                // logs as [ana/emp1], showing both calls reached the same session.
                acthe.AsignaEmpresa(new object[] { "emp1" });
                acthe.ActualizarSalidas("P01");
            }
            finally
            {
                Console.SetOut(consola);
            }
            Assert.Contains("[ana/emp1] ActualizarSalidas(P01)", lineas.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_UnaRutaPorPrograma()
        {
            acthe.BuscarPathProgramaArreglo(new object[] { "nomina", "rh" }, "/opt/k", "A", "ana", out datos);
            Assert.Equal(new object[] { "/opt/k/nomina", "/opt/k/rh" }, datos);
        }

        [Fact]
        public void GenerarRMT_CuentaLosDatos()
        {
            Assert.Equal(3, acthe.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL_DevuelveCodigoYError()
        {
            Assert.Equal(0, acthe.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "SELECT 1" }, datos);
            Assert.Equal(1, acthe.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("La sentencia SQL está vacía", error);
            Lento("EjecutarSQL", () => acthe.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
        }

        [Fact]
        public void Procesar_DevuelveLosDatos()
        {
            Assert.Equal(0, acthe.Procesar(new object[] { "x" }, out datos, out error));
            Assert.Equal(new object[] { "x" }, datos);
            Assert.Equal("", error);
        }

        [Fact]
        public void Reconexion_VuelveAEntrarYResponde()
        {
            // The new host's service has no user until ProgramLogin, so the expected |ana at the
            // end means the client must log in again as ana before the call is answered.
            servidor.Host.Close();
            servidor.Host = ServidorKNmActhe.Program.Abrir(servidor.Puerto);
            int recs;
            object parametros = new object[] { "x" };
            Assert.Equal("prov|c|{x}|ana", acthe.AS_GetRecords("prov", -1, out recs, 0, "c", ref parametros, ref owner));
        }

        [Fact]
        public void Reconexion_LoginRechazadoEsCOMException()
        {
            // After the restart the test expects the client's new login to reuse these rejected
            // credentials and the rejection to surface as a COMException.
            acthe.ProgramLogin(new object[] { "ana", "" }, out datos, out error);
            servidor.Host.Close();
            servidor.Host = ServidorKNmActhe.Program.Abrir(servidor.Puerto);
            Assert.Equal("Usuario y clave son obligatorios", Assert.Throws<COMException>(() => acthe.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error)).Message);
        }

        [Fact]
        public void ServidorCaido_SinReintento()
        {
            // With the host closed, ProgramLogin is expected to return 0 yet report failure
            // through datos 0 and a non-empty error, while another client's call throws the
            // idle-timeout message.
            KNmActhe otro = servidor.Conectar("eva");
            servidor.Host.Close();
            Assert.Equal(0, acthe.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(0, datos);
            Assert.NotEmpty(error);
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", Assert.Throws<COMException>(() => otro.Generic(new object[] { "a" }, out datos)).Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            acthe.Dispose();
            // After Dispose, a call is expected to fail with a COMException naming
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => acthe.BuscarFechaServidor()).Message);
        }
    }
}
