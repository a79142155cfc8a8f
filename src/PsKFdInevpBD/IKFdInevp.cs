/*
 * Declares the COM-visible contract for the app server client: setting the endpoint, logging in,
 * and forwarding the service's other operations. Array payloads are typed as object here, and the
 * implementing class casts them to object[] before calling the service.
 */
using System;
using System.Runtime.InteropServices;

namespace KFdInevpBD
{
    [ComVisible(true)]
    [GuidAttribute("745F1C86-991F-4EB9-99C0-733E785EA9C4")]  
    public interface IKFdInevp
    {    
        /// <summary>
        /// Must be called before any other member, since it creates the service channel the others
        /// use.
        /// </summary>
        void Set_Appserver(string pStDireccion, string pStServicio);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
