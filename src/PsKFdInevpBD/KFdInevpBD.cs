/*
 * Exposes a WCF data service to COM callers as a Midas app server plus extra operations,
 * forwarding each call to a channel proxy and turning service errors into COMException.
 * Set_Appserver must run first to create the channel and record the endpoint, and ProgramLogin
 * records its input. With both stored, InicializaServer can rebuild the channel and log in again
 * when an AS_ method other than AS_Execute hits a CommunicationException, after which that call is
 * retried once. Timeouts are reported with the fixed Message text, and Dispose closes or aborts
 * the channel depending on its state.
 */
using KactusDiscovery;
using System;

using System.ServiceModel;
using System.Runtime.InteropServices;
using KFdInevpBD.ServiceReference;

namespace KFdInevpBD 
{
    [ComVisible(true), ProgId("KFdInevpBD.KFdInevp"), ClassInterface(ClassInterfaceType.AutoDual), 
    GuidAttribute("A7E2B340-2618-450D-90C2-FE903B7D5763")]
    public class KFdInevp : IKFdInevp, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Service channel proxy. It is null until Set_Appserver runs and is replaced each time
        /// Set_Appserver or InicializaServer runs. Before it is set, any forwarding call throws
        /// NullReferenceException inside its try, and the last catch turns that into a COMException
        /// naming the type.
        /// </summary>
        IDataService com;
        /// <summary>
        /// Fixed user-facing text appended to timeout errors, and in several methods to
        /// communication errors too, in place of the exception's own message.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente"; 
        /// <summary>
        /// Last input given to ProgramLogin, replayed by InicializaServer when the channel has to
        /// be rebuilt.
        /// </summary>
        object g_data_in;
        object g_data_out;

        string g_Txterror;
        /// <summary>
        /// Endpoint values kept from the last Set_Appserver call so InicializaServer can recreate
        /// the channel.
        /// </summary>
        string g_direccion;
	    string g_servicio;

        public KFdInevp()
        {
        }
        /// <summary>
        /// Recreates the channel from the stored endpoint and repeats the last login with the
        /// stored input, so it relies on Set_Appserver and ProgramLogin having run earlier. A
        /// nonzero login result becomes a COMException carrying the error text; a login timeout
        /// makes ProgramLogin return -1, so it also ends here.
        /// </summary>
        private void InicializaServer() {
            Set_Appserver(g_direccion, g_servicio);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0) {
                throw new COMException(g_Txterror);
            }
        }
        #region "Metodos de Midas"

	    /// <summary>
	    /// Forwards a delta to the service; a null result is handed back to the caller as
	    /// DBNull.Value.
	    /// </summary>
	    public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
		    object com_out;
            try
            {
                com_out = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
			    if (com_out == null)
			    {
				    return System.DBNull.Value;
			    }
			    return com_out;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Transport failure: rebuild the channel, log in again, then retry once. An
                // exception from the retry is thrown from inside this catch, so the sibling
                // catches never see it and it reaches the caller without being wrapped in a
                // COMException.
                InicializaServer();
                com_out = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (com_out == null)
                {
                    return System.DBNull.Value;
                }
                return com_out;
            }
            catch(TimeoutException ex)
            {
                // Timeouts are not retried; the caller gets the exception type name followed by
                // Message.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
	    }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
		    // Null command text is sent as an empty string.
		    if (CommandText == null)
		    {
			    CommandText = "";
		    }

		    // A DBNull parameter becomes an empty string, which the wrapping below turns into the
		    // one-element array {""}.
		    if (Params is System.DBNull)
		    {
			    Params = "";
		    }

            object[] arr_params;
		    // The contract takes object[], so an array passes through unchanged and any other
		    // value is wrapped; for example Params = 5 is sent as {5}.
		    if ((Params is object[]) && !(Params is System.DBNull))
		    {
			    arr_params = (object[])Params;
		    }
		    else
		    {
			    arr_params = new object[1];
			    arr_params[0] = Params;
            }
            object com_out;
            try
            {
                com_out = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr_params, ref OwnerData);
                // Params is reset to an empty string after the call, so values the service writes
                // back into arr_params do not reach the caller.
                Params = "";
                return com_out;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // The retry reuses the same converted array, command text and owner data.
                com_out = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr_params, ref OwnerData);
                Params = "";
                return com_out;
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
		    
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
		    object[] data_aux;
		    // DBNull is sent as {""}. Any other value is cast to object[] before the try block, so
		    // a non-array value raises InvalidCastException straight to the caller.
		    if (!(Data is System.DBNull))
		    {
			    data_aux = (object[])Data;
		    }
		    else
		    {
			    data_aux = new object[1];
			    data_aux[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, data_aux);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, data_aux);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

	    public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Same reconnect-and-retry-once pattern as the other Midas methods.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

	    public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch(TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

	    public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

	    /// <summary>
	    /// Unlike the other Midas methods, a transport failure here is not retried; it becomes a
	    /// COMException with the transport message.
	    /// </summary>
	    public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
	    #endregion
        #region "MetodosAdicionales"

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
	    {
            try
            {
                // The input is stored before the call so InicializaServer can replay it, even if
                // this attempt fails.
                g_data_in = p_data_in;
                object[] pv_pDataIn = (object[])p_data_in;
                object[] pv_pDataOut;
                // Nonzero means the login failed, with the reason in p_txtError; InicializaServer
                // relies on this convention.
                int li_retValue = com.ProgramLogin(pv_pDataIn, out pv_pDataOut, out p_txtError);
                p_data_out = pv_pDataOut;
                return li_retValue;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex) {
                // Either channel state yields a COMException with the transport message; no
                // reconnect is attempted here.
                if (((IClientChannel)com).State != CommunicationState.Opened)
                {
                    throw new COMException(ex.Message);
                }
                else
                {
                    throw new COMException(ex.Message);
                }
            }
            catch (TimeoutException ex)
            {
                // A timeout is returned rather than thrown: p_data_out becomes 0, p_txtError holds
                // the timeout message and the result is -1.
                p_data_out = 0;
                p_txtError = ex.Message;
                return -1;
            }catch (System.Exception ex)
            {
                // This also catches an InvalidCastException from a non-array p_data_in, since that
                // cast is inside the try.
                throw new COMException(ex.Message);
            }
	    }

	    public int Generic(object pDataIN, out object pDataOUT)
	    {
		    object[] pv_pDataIn;
		    // DBNull input is sent as {""}. Other input is cast to object[] outside the try, so a
		    // wrong type escapes unwrapped.
		    if (pDataIN is DBNull)
		    {
			    pv_pDataIn = new object[1];
			    pv_pDataIn[0] = "";
		    }
		    else
		    {
			    pv_pDataIn = (object[])pDataIN;
            }
            try
            {
                object[] pv_pDataOut;
                int li_retValue = com.Generic(pv_pDataIn, out pv_pDataOut);
                pDataOUT = pv_pDataOut;
                return li_retValue;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect here; communication errors are reported with the same Message text
                // used for timeouts.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
	    }

        /// <summary>
        /// Returns the server's date and time. Like the remaining extra methods, it does not
        /// reconnect on transport errors, and its messages put two spaces after the type name.
        /// </summary>
        public System.DateTime BuscarFechaServidor() {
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
            catch(TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch(System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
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
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,  out object pDataOUT) {
            try
            {
                // The cast is inside the try, so a non-array argument comes back as a COMException
                // naming InvalidCastException.
                object[] pArrProgramaAux = (object[])pArrPrograma;

                object[] pDataOUTAux;

                com.BuscarPathProgramaArreglo(pArrProgramaAux, pStParams, pStTipUsua, pStCodUsua, out pDataOUTAux);
                pDataOUT = pDataOUTAux;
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
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The input must be an object array; anything else surfaces through the last
                // catch.
                object[] pDataINAux = (object[])pDataIN;
                return com.GenerarRMT(pDataINAux);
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
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void AsignaEmpresa(object pDataIN) {
            try
            {
                // The input must be an object array; anything else surfaces through the last
                // catch.
                object[] pDataINAux = (object[])pDataIN;
                com.AsignaEmpresa(pDataINAux);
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
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError) {
            try
            {
                object[] pDataINAux = (object[])pDataIN;

                object[] pDataOUTAux;
                // The result code and error text come straight from the service; pDataOUT receives
                // the service's output array typed as object.
                int pIntRetorno = com.EjecutarSQL(pDataINAux, out pDataOUTAux, out pStError);
                pDataOUT = pDataOUTAux;
                return pIntRetorno; 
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
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Must run before any forwarding call. The endpoint is kept so InicializaServer can call
        /// this again with the same values.
        /// </summary>
        public void Set_Appserver(string pStDireccion, string pStServicio) {
            g_direccion = pStDireccion;
            g_servicio = pStServicio;
            // The channel is also cast to IClientChannel elsewhere in this class for state checks
            // and closing.
            com = new ServiceWrapper<IDataService>(pStDireccion, pStServicio).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Releases the channel if one was created; nothing happens if Set_Appserver never ran.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel is aborted because Close on a faulted WCF channel throws; a
                // channel in any other state is closed normally.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        #endregion

    }
}
