using System;
using System.Runtime.InteropServices;
using Midas;

namespace KNmGrunoBD
{
    /// <summary>
    /// The extra members that COM clients see alongside IAppServer. The order of members here sets
    /// the vtable layout that COM clients depend on.
    /// </summary>
    [ComVisible(true)]
    [Guid("91A119C4-A897-4A3D-B8DF-C32DACEE8BBC")]
    public interface IKNmGruno
    {
        /// <summary>
        /// Must be called before any other member, because it creates the channel that every call
        /// uses.
        /// valueA is the server's host name or address and valueB its port.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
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
