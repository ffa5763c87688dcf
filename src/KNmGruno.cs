/*
 * KNmGruno lets COM clients reach a WCF service (IKNmGrunoWCF) through one client channel, `com`,
 * and turns every failure into a COMException. Set_Appserver stores the host and port and builds
 * the channel, and ProgramLogin stores the login data. InicializaServer replays both stored values
 * to open a fresh logged-in session. After a connection loss, AS_GetRecords, AS_DataRequest,
 * AS_GetProviderNames, AS_GetParams and AS_RowRequest reconnect and repeat the call once.
 * AS_ApplyUpdates and EjecutarSQL reconnect and then throw. The other methods only throw. Dispose
 * closes the channel, or aborts it if it is faulted.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Midas;

namespace KNmGrunoBD
{
     [ComVisible(true)]
     [ClassInterface(ClassInterfaceType.AutoDual)]
     [Guid("7E7A36B9-F81D-4900-9154-FB68744DE346")]
    [ProgId("KNmGrunoBD.KNmGruno")]
    public class KNmGruno : IKNmGruno, IAppServer, IDisposable
    {
        /// <summary>
        /// Stays null until Set_Appserver runs, and every service call goes through it, so calling
        /// any other member first throws a NullReferenceException.
        /// </summary>
        ServiceReference.IKNmGrunoWCF com = null;
        /// <summary>
        /// Saved by ProgramLogin so that InicializaServer can log in again with the same data.
        /// InicializaServer also overwrites g_data_out and g_Txterror with the results of that new
        /// login.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Host and port saved by Set_Appserver, which InicializaServer reuses to build a
        /// replacement channel.
        /// </summary>
        string g_valueA;
        string g_valueB;
        

        /// <summary>
        /// On connection loss or timeout this reconnects and logs in again, but does not send the
        /// delta once more: the server may already have applied it. The caller gets a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // A null reply is turned into DBNull.Value, so the COM caller gets a database null
                // instead of an empty value.
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (FaultException error)
            {
                // FaultException derives from CommunicationException, so this clause must come
                // before the one below. Otherwise server faults would trigger a reconnect and be
                // reported as a lost connection.
                throw new COMException(error.Message);
            }
            catch (CommunicationException error)
            {
                // If this reconnect fails, InicializaServer throws its own COMException and the
                // one on the next line is never raised.
                InicializaServer();
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (TimeoutException error)
            {
                InicializaServer();
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Converts the COM-style arguments into the array that the contract expects. On connection
        /// loss or timeout it reconnects and repeats the call once.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Normalization examples: a null CommandText becomes "", and a DBNull Params becomes
            // "" and is then wrapped. So DBNull gives {""}, 5 gives {5}, and an object[] is passed
            // on as it is.
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";
            object[] arrParams;
            if (Params is object[] && !(Params is DBNull))
            {
                arrParams = (object[])Params;
            }
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }
            try
            {
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // Params is always set back to an empty string on return. Any values the service
                // returned in arrParams are not passed back to the caller.
                Params = "";
                return result;
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // This repeat call sits inside a catch block, so its own failure is not caught by
                // the sibling clauses. It reaches the caller as its original exception type, not
                // as a COMException.
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Any Data that is not DBNull is cast to object[] before the try. A value of another type
        /// therefore throws InvalidCastException unwrapped, while null passes through as a null
        /// array.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrData;
            if (!(Data is DBNull))
            {
                arrData = (object[])Data;
            }
            else
            {
                arrData = new object[1];
                arrData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException)
            {
                // Only connection loss triggers the reconnect and the single repeat. A second
                // failure propagates unwrapped.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (TimeoutException error)
            {
                // A timeout here does not reconnect, unlike in AS_GetRecords, so the channel is
                // left as it is.
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Repeats the call once after connection loss, but not after a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Uses the same pattern as AS_GetProviderNames: one repeat after connection loss, and no
        /// reconnect on a timeout.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName,ref OwnerData);
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Reconnects and repeats once only on connection loss. Timeouts and other errors become
        /// COMExceptions.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // No failure leads to a reconnect or a repeat here. A connection loss is reported
                // with its own message instead of the inactivity text.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException error)
            {
                throw new COMException(error.Message);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Fixed text that is appended to the exception type name when a connection is lost or
        /// times out. Some methods join the two with no separator and others with two spaces.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// A public parameterless constructor is needed so COM can create the class from its
        /// ProgId. The channel is not built here.
        /// </summary>
        public KNmGruno()
        {
        }

        private void InicializaServer()
        {
            // Rebuilds the channel first so that the login below runs on a fresh session.
            Set_Appserver(g_valueA, g_valueB);
            // ProgramLogin returns 1 on failure, including a connection loss or timeout, which it
            // catches itself. A reconnect that cannot reach the server therefore ends here as a
            // COMException with that message.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            // Stored before the channel is built, so InicializaServer can rebuild from these
            // values even if building the channel throws.
            g_valueA = valueA;
            g_valueB = valueB;
            // Aborts the previous channel, which may be faulted, before replacing it.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmGrunoWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so a later reconnect replays exactly what
                // the caller passed, even when this login fails.
                g_data_in = p_data_in;
                
                // A value that is not an object[] throws InvalidCastException here. The general
                // clause reports it as a COMException carrying only its message.
                object[] dtIn = (object[])p_data_in;

                object [] dtOut;
                var result = com.ProgramLogin(dtIn, out dtOut, out p_txtError);
                p_data_out = dtOut;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (CommunicationException ex)
            {
                // Transport errors do not throw here. They return 1 with the message in p_txtError
                // and p_data_out set to 0, so InicializaServer treats them as a failed login.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] aux;
            // A DBNull input is sent as the one-element array {""}. Any other non-array input
            // fails the cast before the try and is not wrapped.
            if (pDataIN is DBNull)
            {
                aux = new object[1];
                aux[0] = "";
            }
            else
            {
                aux = (object[])pDataIN;
            }
            try
            {
                object[] dtOut;
                var result = com.Generic(aux, out dtOut);
                pDataOUT = dtOut;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Makes no repeat or reconnect. The exception type name and the text are joined with two
        /// spaces.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Forwards the code unchanged. Like the methods below, it only translates failures
                // and never reconnects.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so an argument of the wrong type becomes a
                // COMException that includes its type name.
                object[] paux = (object[])pArrPrograma;
                object[] dtOut;
                // pDataOUT is assigned only on success. Every catch clause throws, so the caller
                // never receives a partial array.
                com.BuscarPathProgramaArreglo(paux, pStParams, pStTipUsua, pStCodUsua, out dtOut);
                pDataOUT = dtOut;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] paux = (object[])pDataIN;
                // Returns the service's integer unchanged.
                return com.GenerarRMT(paux);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] paux = (object[])pDataIN;
                // The cast and the call share one try, so a non-array input and a service failure
                // are both reported as COMExceptions.
                com.AsignaEmpresa(paux);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// On connection loss or timeout this logs in again but does not run the same SQL a second
        /// time, as a statement that changes data could then take effect twice.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // A non-array input fails the cast inside the try and ends in the general clause
                // as a COMException.
                object[] paux = (object[])pDataIN;
                object[] dtOut;
                // pStError is filled by the service. On failure the out values are never set,
                // because every catch throws.
                int result = com.EjecutarSQL(paux, out dtOut, out pStError);
                pDataOUT = dtOut;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // The session is rebuilt so that the caller's next call has a working channel. If
                // the login fails, its COMException replaces the one below.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// A faulted channel is aborted because Close on a faulted channel throws. A healthy
        /// channel is closed normally. `com` is not cleared afterward.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                    return;
                }
                channel.Close();
            }
        }
    }
}
