/*
 * COM-visible interface, registered under a fixed GUID, through which COM clients reach the area
 * service. KGeAreas implements every member by forwarding it over a WCF channel.
 */
using System;
using System.Runtime.InteropServices;

namespace KGeAreasBD
{
    [Guid("A5A79346-A3A2-42EF-99FE-C1BAFC36ACD4"),
    ComVisible(true)]
    public interface IKGeAreas
    {
        #region Generados por COM to C# WCF

        /// <summary>
        /// Has to run before the other members, because it builds the channel that all of them use.
        /// </summary>
        void Set_Appserver(string servidor, string puerto);


        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        #endregion
    }
}
