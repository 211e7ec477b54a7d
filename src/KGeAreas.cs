/*
 * Lets COM clients call a remote WCF service through one object. Each member of IKGeAreas and of
 * Midas.IAppServer forwards its arguments to the matching operation on the channel held in com,
 * and several first turn COM-style values such as DBNull or single values into the object[] shapes
 * the contract expects. Set_Appserver builds the channel and ProgramLogin logs in, and both keep
 * their inputs in fields. When a Midas call other than AS_Execute hits a CommunicationException,
 * InicializaServer replays those two calls on a fresh channel and the call is sent once more. Most
 * other failures are rethrown as COMException, so COM callers get an error HRESULT.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;
using KGeAreasBD.ServiceReference;

namespace KGeAreasBD
{
    /// <summary>
    /// AutoDual exposes the class's public members to COM through a generated dual interface. The
    /// ProgId lets COM clients create the object by name instead of by GUID.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("F9D37ED9-0F1A-4C98-958A-ADC22F9A5FB3")]
    [ProgId("KGeAreasBD.KGeAreas")]
    public class KGeAreas : IKGeAreas, Midas.IAppServer, IDisposable
    {

        #region Generados por COM to C# WCF

        /// <summary>
        /// Channel to the service, replaced on every Set_Appserver call; the code casts it to
        /// IClientChannel to read its state or to abort or close it. It stays null until
        /// Set_Appserver runs, so a service call made earlier fails with a NullReferenceException
        /// that the catch-all blocks turn into a COMException.
        /// </summary>
        IKGeAreasWCF com;

        /// <summary>
        /// Login input kept from the last ProgramLogin call, stored even when that login fails, so
        /// that InicializaServer can repeat the same login on a new channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the output and error text of the repeated login in InicializaServer; the error
        /// text becomes the COMException message when that login returns non-zero.
        /// </summary>
        object g_data_out;
        String g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused by InicializaServer to build
        /// the replacement channel.
        /// </summary>
        string g_servidor;
        string g_puerto;

        /// <summary>
        /// Text added after the exception type name for timeouts and, in the non-Midas members, for
        /// communication errors; it tells the user the inactivity time was exceeded and to log in
        /// again.
        /// </summary>
        string Message= "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// COM creation needs this parameterless constructor. It opens nothing, so com stays null
        /// until Set_Appserver is called.
        /// </summary>
        public KGeAreas()
        {
        }
        /// <summary>
        /// Rebuilds the session after a lost connection: a new channel from the saved server and
        /// port, then the saved login. A non-zero login result, including the -1 ProgramLogin
        /// returns on timeout, raises a COMException with the returned error text, so the caller's
        /// retry never runs.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            // The contract declares SessionMode.Required, so the new channel opens a new session,
            // and the login is replayed on it before the caller retries.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }
        /// <summary>
        /// The values are stored so InicializaServer can rebuild the same channel after a lost
        /// connection. A faulted old channel is aborted; any other is replaced without closing it.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;
            if (com != null && ((System.ServiceModel.IClientChannel)com).State == CommunicationState.Faulted)
                ((System.ServiceModel.IClientChannel)com).Abort();
            com = new KactusDiscovery.ServiceWrapper<IKGeAreasWCF>(servidor, puerto).Channel;
        }

        #endregion
        #region Miembros de Midas

        /// <summary>
        /// Forwards the update batch unchanged; ErrorCount and OwnerData come back from the
        /// service. After a CommunicationException the session is rebuilt and the call is sent once
        /// more.
        /// </summary>
        public object AS_ApplyUpdates(
            string ProviderName,
            object Delta,
            int MaxErrors,
            out int ErrorCount,
            ref object OwnerData
            )
        {
            try
            {
                var data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a Null
                // variant rather than an Empty one.
                return data == null? System.DBNull.Value :data;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // The retry runs inside the catch block, so if InicializaServer or the second call
                // throws, that exception leaves the method as it is, not through the catch clauses
                // below. The same holds in every Midas member that retries.
                InicializaServer();
                var data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return data == null ? System.DBNull.Value : data;
            }
            catch (System.TimeoutException e)
            {
                // Timeouts are not retried. The message pairs the exception type name with the
                // inactivity text, and the timeout's own message is dropped.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
               // Any other exception becomes a COMException whose message is the type name
               // followed directly by the original message.
               throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Normalizes the COM arguments before the call: a null CommandText becomes an empty
        /// string, and Params becomes an object[] because the contract operation takes one.
        /// </summary>
        public object AS_GetRecords(
            string ProviderName,
            int Count,
            out int RecsOut,
            int Options,
            string CommandText,
            ref object Params,
            ref object OwnerData
            )
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull Params becomes an empty string here, so it reaches the service as the only
            // element of a one-item array.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            
            object[] Params2;
            // An array is passed as it is, and any other value is wrapped. So Params 7 goes out as
            // {7}, DBNull as {""} and null as {null}.
            if (Params is object[])
            {
                Params2 = (object[])Params;
            }
            else
            {
                Params2 = new object[1];
                Params2[0] = Params;
            }

            try
            {
                var data =  com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params2, ref OwnerData);
                // Whatever the service returns in Params2 is discarded; after a successful call
                // the caller's Params always reads as an empty string.
                Params = "";
                return data;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                // The retry sends the same Params2 array that was built before the first attempt.
                var data =  com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params2, ref OwnerData);
                Params = "";
                return data;
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Data is expected to be an object[]; a DBNull becomes the one-item array {""}.
        /// </summary>
        public object AS_DataRequest(
            string ProviderName,
            object Data
            )
        {
            object[] Data2;
            // The cast comes before the try block, so a Data that is neither DBNull nor an array
            // throws an InvalidCastException that is not turned into a COMException. A null Data
            // passes through as a null array.
            if (!(Data is System.DBNull))
            {
                Data2 = (object[])Data;
            }
            else
            {
                Data2 = new object[1];
                Data2[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, Data2);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Data2);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Returns the service's provider list unchanged, with the same single reconnect and retry
        /// on a CommunicationException.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// OwnerData is passed by reference, so the value the service returns replaces the
        /// caller's.
        /// </summary>
        public object AS_GetParams(
            string ProviderName,
            ref object OwnerData
            )
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Row and RequestType go to the service unchanged. Reconnect and retry take the same path
        /// as in AS_ApplyUpdates.
        /// </summary>
        public object AS_RowRequest(
            string ProviderName,
            object Row,
            int RequestType,
            ref object OwnerData
            )
        {
            try
            {
                  return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Params and OwnerData are passed by reference as they are, without the array wrapping of
        /// AS_GetRecords, because this contract operation takes object rather than object[].
        /// </summary>
        public void AS_Execute(
            string ProviderName,
            string CommandText,
            ref object Params,
            ref object OwnerData
            )
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
                return;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Unlike the other Midas members, this one does not retry a
                // CommunicationException; it becomes a COMException carrying that exception's own
                // message.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        /// <summary>
        /// Stores the input before the cast, so InicializaServer can replay it, then sends it as
        /// object[]. A non-array input ends in a COMException with the cast error's message. The
        /// service's result code is returned as it is, and InicializaServer treats only zero as
        /// success.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            object[] pDataOUT;
            int result;

            try
            {
                g_data_in = p_data_in;
                object[] pDatain = (object[])p_data_in;
                result = com.ProgramLogin(pDatain, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Communication errors are not retried here. InicializaServer calls this method,
                // so a login that fails during a reconnect ends in a COMException rather than
                // starting another reconnect.
                if (((System.ServiceModel.IClientChannel)com).State != System.ServiceModel.CommunicationState.Opened)
                    throw new System.Runtime.InteropServices.COMException(ex.Message);

                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.TimeoutException e)
            {
                // A timeout is not raised as an error. It returns -1, a failure code no server
                // sends, with the timeout text as the error message.
                p_data_out = 0;
                p_txtError = e.Message;
                return -1;
            }
            catch (System.Exception ex)
            {
                // Any other error keeps only its message, without the type name that the other
                // members add.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        /// <summary>
        /// Calls the service's general-purpose operation and returns its result code, with the
        /// output array handed back as an object.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataInput;
            // A DBNull input becomes the one-item array {""}. Anything else has to be an object[]
            // already, and since this cast is outside the try block, a wrong type throws an
            // InvalidCastException rather than a COMException.
            if (pDataIN is System.DBNull)
            {
                dataInput = new object[1];
                dataInput[0] = "";
            }
            else
            {
                dataInput = (object[])pDataIN;
            }
            try
            {
                object[] dataOutput;
                int res = com.Generic(dataInput, out dataOutput);
                pDataOUT = dataOutput;
                return res;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // The non-Midas members never reconnect. A CommunicationException is reported as
                // its type name plus the inactivity text, and its own message is lost.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Returns the date and time the service reports. Errors are mapped as in Generic, with two
        /// spaces between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {

            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the program code to the service and returns nothing; errors are mapped as in
        /// BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The input cast is inside the try block, so a non-array pArrPrograma becomes a
        /// COMException naming InvalidCastException. The output array is handed back through an
        /// object parameter, which COM receives as a variant.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] input = (object[])pArrPrograma;
                object[] output;
                com.BuscarPathProgramaArreglo(input, pStParams, pStTipUsua, pStCodUsua, out output);
                pDataOUT = output;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
                
            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
                
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result directly; a non-array input and service errors are
        /// mapped as in BuscarPathProgramaArreglo.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] input = (object[])pDataIN;
                return com.GenerarRMT(input);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);

            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);

            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the array to the service with no result; a non-array input fails as in GenerarRMT.
        /// </summary>
        public void AsignaEmpresa (object pDataIN)
        {
            try
            {
                object[] input = (object[])pDataIN;
                com.AsignaEmpresa(input);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);

            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);

            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's result code with its output array and error text. A thrown error
        /// replaces all three with a COMException, so pStError only ever carries text the service
        /// itself returned.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            
            try
            {
                object[] input = (object[])pDataIN;
                object[] data;
                int ret = com.EjecutarSQL(input, out data, out pStError);
                pDataOUT = data;
                return ret;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);

            }
            catch (System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);

            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted channel has to be aborted, because Close on it throws. Any other state is
        /// closed, and aborted when Close fails or times out.
        /// </summary>
        public void Dispose()
        {
            // com is null when Set_Appserver never ran, and then there is nothing to release. Only
            // the channel currently held in com is handled here.
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    try
                    {
                        ((System.ServiceModel.IClientChannel)com).Close();
                    }
                    catch (System.ServiceModel.CommunicationException)
                    {
                        ((System.ServiceModel.IClientChannel)com).Abort();
                    }
                    catch (System.TimeoutException)
                    {
                        ((System.ServiceModel.IClientChannel)com).Abort();
                    }
                }
            }
        }
    }
}
