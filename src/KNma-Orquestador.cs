/*
 * Exposes a remote service to COM clients through one WCF channel. Each public method turns COM
 * values into object arrays, calls the matching operation on the channel, and turns WCF failures
 * into a COMException. Set_Appserver must run first, because it is the only place the channel is
 * created. ProgramLogin keeps its input so that InicializaServer can later rebuild the channel and
 * log in again. Several methods handle a CommunicationException by calling InicializaServer and
 * sending the operation once more; others only report the error. FaultException is caught before
 * CommunicationException, which it derives from, so errors raised by the server are reported and
 * never retried.
 */
using System;






using System.Runtime.InteropServices;

using System.ServiceModel.Channels;

using System.ServiceModel;

using System.ServiceModel.Configuration;





using KNmActheBD.ServiceReference;



namespace KNmActheBD

{
    /// <summary>

    /// Declaraciones Interfaz

    /// </summary>

    [ComVisible(true)]

    [Guid("712D0AA2-0398-46CC-A965-564D4C79D1D7")]

    public interface IKNmActhe

    {

        /// <summary>
        /// Creates the channel that every other member uses. Until this runs the channel field is
        /// null, and any call that reaches it fails with a COMException.
        /// </summary>
        void Set_Appserver(string pStServidor, string pStPuerto);

        /// <summary>
        /// Returns the server's result code; InicializaServer treats a result of 1 as a failed
        /// login.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        /// <summary>
        /// The input is either an object array or DBNull; the output is the array the server sends
        /// back.
        /// </summary>
        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        /// <summary>
        /// Unlike EjecutarSQL, this reports a lost connection or a timeout by returning 0 with the
        /// message in pStError, and does not throw.
        /// </summary>
        int Procesar(object pDataIn, out object pDataOut, out string pStError);

    }



    /// <summary>

    /// Códigos de la interfaz

    /// </summary>

    [ComVisible(true)]

    [Guid("D5FFCAE2-E99E-4F34-93DB-28F07112FBD9")]

    [ClassInterface(ClassInterfaceType.AutoDual)]

    [ProgId("KNmActheBD.KNmActhe")]

    public class KNmActhe : IKNmActhe, Midas.IAppServer, IDisposable

    {

        // Variable genéricas

        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";



        /// <summary>
        /// The channel behind every call. Set_Appserver replaces it and Dispose closes or aborts
        /// it. It is cast to IClientChannel wherever its state or lifetime is needed.
        /// </summary>
        private IKNmActheWCF com;

        /// <summary>
        /// Written by every ProgramLogin call, even one that then fails, and replayed by
        /// InicializaServer when the channel is rebuilt.
        /// </summary>
        private object g_data_in;//Variable que almacena los datos de entrada para el login

        private object g_data_out;//Variable que almacena los datos de salida del login

        /// <summary>
        /// Filled by the login that InicializaServer repeats, and used as the COMException text
        /// when that login returns 1.
        /// </summary>
        private string g_Txterror;//Variable auxiliar que almacena los datos de error del login

        /// <summary>
        /// The last server and port given to Set_Appserver, reused by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        private string g_servidor;

        private string g_puerto;



        /// <summary>
        /// COM activation through the ProgId needs a public parameterless constructor. It creates
        /// no channel, so Set_Appserver has to be called next.
        /// </summary>
        public KNmActhe()

        {



        }



        #region General



        /// <summary>
        /// Rebuilds the channel from the stored server and port and repeats the last login on it.
        /// The contract requires a session, so a new channel is a new session and has to be logged
        /// in again. Both stored values come from earlier Set_Appserver and ProgramLogin calls.
        /// Only a result of 1 throws. ProgramLogin answers a communication error or timeout with 0,
        /// which does not match, so the caller goes on to its retry.
        /// </summary>
        private void InicializaServer()

        {

            Set_Appserver(g_servidor, g_puerto);

            int resultado = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);

            if (resultado == 1)

            {

                throw new COMException(g_Txterror);

            }



        }



        /// <summary>
        /// Each call builds a new channel to the server and port and replaces the current one, which
        /// is aborted; both are kept for InicializaServer.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)

        {

            g_servidor = pStServidor;

            g_puerto = pStPuerto;

            KactusDiscovery.ServiceWrapper<IKNmActheWCF> _channel = new KactusDiscovery.ServiceWrapper<IKNmActheWCF>(pStServidor, pStPuerto);

            // WCF client channels implement IClientChannel as well as the contract, so the cast
            // works. Abort drops the old session at once, without a closing exchange.
            if (this.com != null) ((IClientChannel)this.com).Abort();

            this.com = _channel.Channel;



        }



        private void OnChannelFaulted(object sender, EventArgs e)

        {



        }



        #endregion



        #region Midas



        /// <summary>

        /// AS_ApplyUpdates

        /// </summary>

        /// <param name="ProviderName"></param>

        /// <param name="Delta"></param>

        /// <param name="MaxErrors"></param>

        /// <param name="ErrorCount"></param>

        /// <param name="OwnerData"></param>

        /// <returns></returns>

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)

        {

            // A server fault is reported. A lost connection leads to one reconnect and one resend.
            // A timeout reconnects but the delta is not sent again.
            try

            {

                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is replaced with DBNull.Value, which COM interop passes as a null
                // variant rather than an empty one.
                return result == null ? DBNull.Value : result;

            }

            catch (FaultException e)

            {

                throw new COMException(e.Message);

            }

            catch (CommunicationException)

            {

                // The resend sits outside the try block. If it fails as well, its exception
                // reaches the COM caller as it is, without being wrapped.
                InicializaServer();

                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                return result == null ? DBNull.Value : result;

            }

            catch (TimeoutException t)

            {

                // The server may already have applied the delta, so it is not resent; the channel
                // is rebuilt for the next call.
                InicializaServer();

                throw new COMException(t.GetType().FullName + MensajeInactividad);

            }

            catch (Exception e)

            {

                // Any other error, such as a failed cast, is reported as its full type name
                // followed directly by its message, with no separator.
                throw new COMException(e.GetType().FullName + e.Message);

            }

        }



        /// <summary>

        /// AS_GetRecords

        /// </summary>

        /// <param name="ProviderName"></param>

        /// <param name="Count"></param>

        /// <param name="RecsOut"></param>

        /// <param name="Options"></param>

        /// <param name="CommandText"></param>

        /// <param name="Params"></param>

        /// <param name="OwnerData"></param>

        /// <returns></returns>

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)

        {

            // COM callers may pass null text or DBNull parameters; both are turned into empty
            // strings before the call.
            if (CommandText == null) CommandText = "";

            if ((Params is DBNull)) Params = "";



            object[] _Params;

            // The contract expects an array. An array is sent as it is; any other value becomes
            // the only element of a new array. For example, DBNull becomes "" above and then [""],
            // and a single 7 becomes [7].
            if ((Params is object[]) && !(Params is DBNull))

                _Params = (object[])Params;

            else

            {

                _Params = new object[1];

                _Params[0] = Params;

            }

            

            try

            {

                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);

                // After each successful call the caller's Params is set to an empty string, so
                // values the server puts in the array are not passed back.
                Params = "";

                return result;

            }

            catch (FaultException e)

            {

                throw new COMException(e.Message);

            }

            catch (CommunicationException)

            {

                InicializaServer();

                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);

                Params = "";

                return result;

            }

            catch (TimeoutException)

            {

                // Unlike AS_ApplyUpdates, a timeout on this read reconnects and sends the request
                // again, the same as for a lost connection.
                InicializaServer();

                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);

                Params = "";

                return result;

            }

            catch (Exception e)

            {

                throw new COMException(e.GetType().FullName + e.Message);

            }

        }



        /// <summary>
        /// DBNull data is sent as [""]. Any other value must already be an object array; otherwise
        /// the cast throws inside the try and the last handler reports it.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {

            // Declared outside the try block so that the retry after a lost connection can send
            // the same array again.
            object[] _params = null;

            try

            {

                if (!(Data is DBNull))
                {
                    _params = (object[])Data;
                }
                else
                {
                    _params = new object[1];
                    _params[0] = "";

                }



                return com.AS_DataRequest(ProviderName, _params);

            }

            catch (FaultException e)

            {

                throw new COMException(e.Message);

            }

            catch (CommunicationException)

            {

                InicializaServer();

                return com.AS_DataRequest(ProviderName, _params);

            }

            catch (TimeoutException t)

            {

                // A timeout is reported without reconnecting, so the next call still uses the
                // current channel.
                throw new COMException(t.GetType().FullName + MensajeInactividad);

            }

            catch (Exception e)

            {

                throw new COMException(e.GetType().FullName + e.Message);

            }

        }



        /// <summary>

        /// AS_GetProviderNames

        /// </summary>

        /// <returns></returns>

        public object AS_GetProviderNames()

        {

            // There is no input to convert. A lost connection gets one reconnect and one retry; a
            // timeout is only reported.
            try

            {

                return com.AS_GetProviderNames();

            }

            catch (FaultException e)

            {

                throw new COMException(e.Message);

            }

            catch (CommunicationException)

            {

                InicializaServer();

                return com.AS_GetProviderNames();

            }

            catch (TimeoutException t)

            {

                throw new COMException(t.GetType().FullName + MensajeInactividad);

            }

            catch (Exception e)

            {

                throw new COMException(e.GetType().FullName + e.Message);

            }

        }



        /// <summary>

        /// AS_GetParams

        /// </summary>

        /// <param name="ProviderName"></param>

        /// <param name="OwnerData"></param>

        /// <returns></returns>

        public object AS_GetParams(string ProviderName, ref object OwnerData)

        {

            // OwnerData is passed by reference in both directions, and the retry reuses whatever
            // value it holds at that point.
            try

            {

                return com.AS_GetParams(ProviderName, ref OwnerData);

            }

            catch (FaultException e)

            {

                throw new COMException(e.Message);

            }

            catch (CommunicationException)

            {

                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);

            }

            catch (TimeoutException t)

            {

                throw new COMException(t.GetType().FullName + MensajeInactividad);

            }

            catch (Exception e)

            {

                throw new COMException(e.GetType().FullName + e.Message);

            }

        }

    

        /// <summary>

        /// AS_RowRequest

        /// </summary>

        /// <param name="ProviderName"></param>

        /// <param name="Row"></param>

        /// <param name="RequestType"></param>

        /// <param name="OwnerData"></param>

        /// <returns></returns>

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)

        {

            // Row is passed as it arrives, without the DBNull or array conversion that other
            // methods apply.
            try

            {

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }

            catch (FaultException e)

            {

                throw new COMException(e.Message);

            }

            catch (CommunicationException)

            {

                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }

            catch (TimeoutException t)

            {

                throw new COMException(t.GetType().FullName + MensajeInactividad);

            }

            catch (Exception e)

            {

                throw new COMException(e.GetType().FullName + e.Message);

            }

        }



        /// <summary>

        /// AS_Execute

        /// </summary>

        /// <param name="ProviderName"></param>

        /// <param name="CommandText"></param>

        /// <param name="Params"></param>

        /// <param name="OwnerData"></param>

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)

        {

            // The only AS_ method here that never retries. A lost connection is reported with the
            // exception's own message instead of the inactivity text.
            try

            {

                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }

            catch (FaultException e)

            {

                throw new COMException(e.Message);

            }

            catch (CommunicationException cex)

            {

                throw new COMException(cex.Message);

            }

            catch (TimeoutException t)

            {

                throw new COMException(t.GetType().FullName + MensajeInactividad);

            }

            catch (Exception e)

            {

                throw new COMException(e.GetType().FullName + e.Message);

            }

        }



        #endregion



        #region Métodos Implementados



        /// <summary>

        /// ProgramLogin

        /// </summary>

        /// <param name="p_data_in"></param>

        /// <param name="p_data_out"></param>

        /// <param name="p_txtError"></param>

        /// <returns></returns>

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)

        {

            // The input is stored before the cast, so InicializaServer replays it even when this
            // call fails.
            try

            {

                g_data_in = p_data_in;

                object[] vec = (object[])p_data_in;

                object[] vecout = null;

                int intRes = com.ProgramLogin(vec, out vecout, out p_txtError);

                p_data_out = vecout;

                return intRes;

            }

            catch (FaultException e)

            {

                throw new COMException(e.Message);

            }

            catch (CommunicationException ex)

            {

                // A lost connection or a timeout is not thrown. The result is 0, the output is a
                // boxed 0 rather than an array, and the error text holds the message. Callers that
                // only test for 1, such as InicializaServer, see this as success.
                p_data_out = 0;

                p_txtError = ex.Message;

                return 0;

            }

            catch (TimeoutException t)

            {

                p_data_out = 0;

                p_txtError = t.Message;

                return 0;

            }

            catch (Exception e)

            {

                // Reports the message only, without the type name that the other methods add.
                throw new COMException(e.Message);

            }

        }



        /// <summary>

        /// Generic

        /// </summary>

        /// <param name="pDataIN"></param>

        /// <param name="pDataOUT"></param>

        /// <returns></returns>

        public int Generic(object pDataIN, out object pDataOUT)
        {
            

            object[] _params;

            // DBNull becomes [""]. Any other value is cast to object[] before the try, so a
            // non-array input escapes as an InvalidCastException rather than a COMException.
            if (pDataIN is DBNull)
            {
                _params = new object[1];
                _params[0] = "";
            }
            else
            {
                _params = (object[])pDataIN;
            }

            try

            {

                object[] vecout = null;

                int intRes = com.Generic(_params, out vecout);

                pDataOUT = vecout;

                return intRes;

            }

            catch (FaultException e)

            {

                throw new COMException(e.Message);

            }

            catch (CommunicationException ex)

            {

                // Neither a lost connection nor a timeout is retried; both report the type name
                // followed by the inactivity message.
                throw new COMException(ex.GetType().FullName + this.MensajeInactividad);

            }

            catch (TimeoutException t)

            {

                throw new COMException(t.GetType().FullName + this.MensajeInactividad);

            }

            catch (Exception e)

            {

                throw new COMException(e.GetType().FullName + e.Message);

            }

        }



        /// <summary>

        /// BuscarFechaServidor

        /// </summary>

        /// <returns></returns>

        public DateTime BuscarFechaServidor()

        {

            // Returns the server's DateTime directly. Nothing is retried, and every error text
            // puts two spaces between the type name and the message.
            try

            {

                return com.BuscarFechaServidor();



            }

            catch (FaultException e)

            {

                throw new COMException(e.Message);

            }

            catch (CommunicationException ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + this.MensajeInactividad);

            }

            catch (TimeoutException t)

            {

                throw new COMException(t.GetType().FullName + "  " + this.MensajeInactividad);

            }

            catch (Exception e)

            {

                throw new COMException(e.GetType().FullName + "  " + e.Message);

            }

        }



        /// <summary>

        /// ActualizarSalidas

        /// </summary>

        /// <param name="pStCodProg"></param>

        public void ActualizarSalidas(string pStCodProg)
        {

            // Sends the program code unchanged. Failures are reported as in BuscarFechaServidor,
            // with no reconnect.
            try
            {

                com.ActualizarSalidas(pStCodProg);

            }

            catch (FaultException e)

            {

                throw new COMException(e.Message);

            }

            catch (CommunicationException ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + this.MensajeInactividad);

            }

            catch (TimeoutException t)

            {

                throw new COMException(t.GetType().FullName + "  " + this.MensajeInactividad);

            }

            catch (Exception e)

            {

                throw new COMException(e.GetType().FullName + "  " + e.Message);

            }

        }



        /// <summary>

        /// BuscarPathProgramaArreglo

        /// </summary>

        /// <param name="pArrPrograma"></param>

        /// <param name="pStParams"></param>

        /// <param name="pStTipUsua"></param>

        /// <param name="pStCodUsua"></param>

        /// <param name="pDataOUT"></param>

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)

        {

            try

            {
                // The cast is inside the try, so a program list that is not an array is reported
                // as a COMException, unlike in Generic.
                object[] _pArrPrograma = (object[])pArrPrograma;

                object[] vecout = null;

                com.BuscarPathProgramaArreglo(_pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out vecout);

                pDataOUT = vecout;

            }

            catch (FaultException e)

            {

                throw new COMException(e.Message);

            }

            catch (CommunicationException ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + this.MensajeInactividad);

            }

            catch (TimeoutException t)

            {

                throw new COMException(t.GetType().FullName + "  " + this.MensajeInactividad);

            }

            catch (Exception e)

            {

                throw new COMException(e.GetType().FullName + "  " + e.Message);

            }

        }



        /// <summary>

        /// GenerarRMT

        /// </summary>

        /// <param name="pDataIN"></param>

        /// <returns></returns>

        public int GenerarRMT(object pDataIN)

        {

            // Only the server's result code comes back. Errors of every kind are reported without
            // reconnecting.
            try

            {
                object[] _pDataIN = (object[])pDataIN;

                return com.GenerarRMT(_pDataIN);

            }

            catch (FaultException e)

            {

                throw new COMException(e.Message);

            }

            catch (CommunicationException ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + this.MensajeInactividad);

            }

            catch (TimeoutException t)

            {

                throw new COMException(t.GetType().FullName + "  " + this.MensajeInactividad);

            }

            catch (Exception e)

            {

                throw new COMException(e.GetType().FullName + "  " + e.Message);

            }

        }



        /// <summary>

        /// AsignaEmpresa

        /// </summary>

        /// <param name="pDataIN"></param>

        public void AsignaEmpresa(object pDataIN)

        {

            try

            {
                // Returns nothing, so the call succeeded if no COMException was thrown.
                object[] _pDataIN = (object[])pDataIN;

                com.AsignaEmpresa(_pDataIN);

            }

            catch (FaultException e)

            {

                throw new COMException(e.Message);

            }

            catch (CommunicationException ex)

            {

                throw new COMException(ex.GetType().FullName + "  " + this.MensajeInactividad);

            }

            catch (TimeoutException t)

            {

                throw new COMException(t.GetType().FullName + "  " + this.MensajeInactividad);

            }

            catch (Exception e)

            {

                throw new COMException(e.GetType().FullName + "  " + e.Message);

            }

        }



        /// <summary>

        /// EjecutarSQL

        /// </summary>

        /// <param name="pDataIN"></param>

        /// <param name="pDataOUT"></param>

        /// <param name="pStError"></param>

        /// <returns></returns>

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)

        {
            // Sent again once after a lost connection, but not after a timeout.
            try

            {

                object[] _pDataIN = (object[])pDataIN;

                object[] vecout = null;

                int intRes = com.EjecutarSQL(_pDataIN, out vecout, out pStError);

                pDataOUT = vecout;

                return intRes;

            }

            catch (FaultException e)

            {

                throw new COMException(e.Message);

            }

            catch (CommunicationException)

            {
                // The input is cast again because the try block's locals are out of scope in this
                // handler. The resend is outside any try, so a second failure reaches the caller
                // unwrapped.
                InicializaServer();
                object[] _pDataIN = (object[])pDataIN;

                object[] vecout = null;

                int intRes = com.EjecutarSQL(_pDataIN, out vecout, out pStError);

                pDataOUT = vecout;

                return intRes;

            }

            catch (TimeoutException t)

            {
                // The statement may already have run on the server, so it is not sent again; the
                // channel is rebuilt for the next call.
                InicializaServer();
                throw new COMException(t.GetType().FullName + "  " + this.MensajeInactividad);

            }

            catch (Exception e)

            {

                throw new COMException(e.GetType().FullName + "  " + e.Message);

            }

        }



        /// <summary>

        /// Procesar

        /// </summary>

        /// <param name="pDataIn"></param>

        /// <param name="pDataOut"></param>

        /// <param name="pStError"></param>

        /// <returns></returns>

        public int Procesar(object pDataIn, out object pDataOut, out string pStError)

        {

            // Reports a lost connection or a timeout through its return value, as ProgramLogin
            // does: 0, a boxed 0 as output and the message in pStError, with no reconnect.
            try

            {
                // A non-array input throws here and is wrapped by the last handler.
                object[] _pDataIN = (object[])pDataIn;

                object[] vecout = null;

                int intRes = com.Procesar(_pDataIN, out vecout, out pStError);

                pDataOut = vecout;

                return intRes;

            }

            catch (FaultException e)

            {

                throw new COMException(e.Message);

            }

            catch (CommunicationException ex)

            {

                pDataOut = 0;

                pStError = ex.Message;

                return 0;

            }

            catch (TimeoutException t)

            {

                pDataOut = 0;

                pStError = t.Message;

                return 0;

            }

            catch (Exception e)

            {

                throw new COMException(e.GetType().FullName + "  " + e.Message);

            }

        }







        #endregion



        #region IDisposable Members



        public void Dispose()

        {

            // There is nothing to release if Set_Appserver was never called.
            if (com != null)

            {

                IClientChannel channel = (IClientChannel)com;

                // A faulted channel is aborted because Close on it would throw; otherwise Close
                // ends the session normally.
                if (channel.State == CommunicationState.Faulted)

                {

                    channel.Abort();

                }

                else

                    channel.Close();

            }

        }



        #endregion







    }

}
