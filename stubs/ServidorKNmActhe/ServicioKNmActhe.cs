// Stand-in: the service behind IKNmActheWCF, one instance per session. Each answer is computed from
// the request and the session; each call prints one console line with the session's user and
// company, the operation and its arguments.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmActheBD.ServiceReference;

namespace ServidorKNmActhe
{
    /// <summary>
    /// Servicio de reemplazo del servidor de aplicaciones.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServicioKNmActhe : IKNmActheWCF
    {
        private string usuario;
        private string empresa;
        private readonly Dictionary<string, object> parametros = new Dictionary<string, object>();

        /// <summary>
        /// Escribe la línea de consola de una llamada.
        /// </summary>
        private void Registrar(string operacion, params object[] argumentos)
        {
            Console.WriteLine("[{0}/{1}] {2}({3})", usuario, empresa, operacion, string.Join(", ", argumentos.Select(Texto)));
        }

        /// <summary>
        /// Texto de un valor; los arreglos entre llaves, separados por comas.
        /// </summary>
        private static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(", ", arreglo.Select(Texto)) + "}";
        }

        /// <summary>
        /// Anota el proveedor que nombra una llamada.
        /// </summary>
        private void Proveedor(string ProviderName)
        {
            if (!parametros.ContainsKey(ProviderName)) parametros[ProviderName] = null;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            Proveedor(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            Proveedor(ProviderName);
            RecsOut = Params.Length;
            return ProviderName + "|" + CommandText + "|" + Texto(Params) + "|" + usuario;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName, Data);
            Proveedor(ProviderName);
            return Texto(Data);
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            return string.Join(",", parametros.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName);
            Proveedor(ProviderName);
            return parametros[ProviderName];
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName, Row, RequestType);
            Proveedor(ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName, CommandText, Params);
            if (string.IsNullOrEmpty(CommandText))
            {
                throw new InvalidOperationException("El proveedor " + ProviderName + " no recibió comando");
            }
            parametros[ProviderName] = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", pDataIN);
            pDataOUT = null;
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])) || string.IsNullOrEmpty(Convert.ToString(pDataIN[1])))
            {
                pStError = "Usuario y clave son obligatorios";
                return 1;
            }
            usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)(pStParams + "/" + programa)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", pDataIN);
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", pDataIN);
            pDataOUT = null;
            if (string.IsNullOrWhiteSpace(Convert.ToString(pDataIN[0])))
            {
                pStError = "La sentencia SQL está vacía";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Registrar("Procesar", pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return 0;
        }
    }
}
