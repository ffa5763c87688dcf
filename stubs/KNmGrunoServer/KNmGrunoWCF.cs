// Stand-in for the application server's service: one instance per session, answers computed from
// each call's input over the in-memory SQLite database. Rows travel as text: fields joined by '|',
// rows by a newline.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Mono.Data.Sqlite;
using KNmGrunoBD.ServiceReference;

namespace KNmGrunoServer
{
    // Mono's dispatcher hands a FaultException's reason on to the client only with
    // IncludeExceptionDetailInFaults set; otherwise every fault reads as an internal error.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmGrunoWCF : IKNmGrunoWCF
    {
        static SqliteConnection g_conexion = Crear();
        string g_usuario;
        string g_empresa = "";

        static SqliteConnection Crear()
        {
            var conexion = new SqliteConnection("Data Source=:memory:");
            conexion.Open();
            using (var cmd = new SqliteCommand("CREATE TABLE SALIDAS(programa, usuario, empresa)", conexion))
                cmd.ExecuteNonQuery();
            return conexion;
        }

        static void Log(string pStOperacion, params object[] pArgs)
        {
            Console.WriteLine(pStOperacion + "(" + string.Join(", ", pArgs.Select(Texto)) + ")");
        }

        static string Texto(object pValor)
        {
            var arreglo = pValor as object[];
            return arreglo == null ? Convert.ToString(pValor) : "{" + string.Join(", ", arreglo) + "}";
        }

        /// <summary>
        /// Runs pStSql with pValores bound in order. Returns one text per row, or null for a
        /// statement without rows, with the rows affected in pFilas.
        /// </summary>
        static List<string> Consultar(string pStSql, IEnumerable<object> pValores, out int pFilas)
        {
            lock (g_conexion)
            {
                using (var cmd = new SqliteCommand(pStSql, g_conexion))
                {
                    foreach (var valor in pValores)
                        cmd.Parameters.Add(new SqliteParameter { Value = valor });
                    using (var lector = cmd.ExecuteReader())
                    {
                        pFilas = lector.RecordsAffected;
                        if (lector.FieldCount == 0)
                            return null;
                        var filas = new List<string>();
                        while (lector.Read())
                            filas.Add(string.Join("|", Enumerable.Range(0, lector.FieldCount).Select(i => Convert.ToString(lector.GetValue(i)))));
                        return filas;
                    }
                }
            }
        }

        /// <summary>Consultar for the AS_* operations: a SQLite error becomes a fault.</summary>
        static List<string> ConsultarAS(string pStSql, IEnumerable<object> pValores)
        {
            int filas;
            return ConsultarAS(pStSql, pValores, out filas);
        }

        static List<string> ConsultarAS(string pStSql, IEnumerable<object> pValores, out int pFilas)
        {
            try
            {
                return Consultar(pStSql, pValores, out pFilas);
            }
            catch (SqliteException ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        static IEnumerable<object> NoVacios(IEnumerable<object> pValores)
        {
            return (pValores ?? new object[0]).Where(v => v != null && !"".Equals(v));
        }

        void Requiere()
        {
            if (g_usuario == null)
                throw new FaultException("Debe iniciar sesión antes de continuar");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", pDataIN.FirstOrDefault());
            pDataOUT = null;
            pStError = "";
            if (pDataIN.Length < 2 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])) || string.IsNullOrEmpty(Convert.ToString(pDataIN[1])))
            {
                pStError = "Usuario y contraseña son obligatorios";
                return 1;
            }
            g_usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { g_usuario };
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", pDataIN);
            Requiere();
            g_empresa = Convert.ToString(pDataIN[0]);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
            Requiere();
            ConsultarAS("INSERT INTO SALIDAS(programa, usuario, empresa) VALUES (?, ?, ?)", new object[] { pStCodProg, g_usuario, g_empresa });
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            Requiere();
            return DateTime.Now;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", pDataIN);
            Requiere();
            pDataOUT = null;
            pStError = "";
            try
            {
                int filas;
                var resultado = Consultar(Convert.ToString(pDataIN[0]), pDataIN.Skip(1), out filas);
                pDataOUT = resultado == null ? new object[] { filas } : resultado.ToArray<object>();
                return 0;
            }
            catch (SqliteException ex)
            {
                pStError = ex.Message;
                return 1;
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords", ProviderName, Count, CommandText, Params);
            Requiere();
            var filas = ConsultarAS(CommandText == "" ? "SELECT * FROM " + ProviderName : CommandText, NoVacios(Params));
            if (Count != -1)
                filas = filas.Take(Count).ToList();
            RecsOut = filas.Count;
            return string.Join("\n", filas);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            Requiere();
            ErrorCount = 0;
            foreach (var fila in Convert.ToString(Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var campos = fila.Split('|');
                try
                {
                    int filas;
                    Consultar("INSERT INTO " + ProviderName + " VALUES (" + string.Join(", ", campos.Select(c => "?")) + ")", campos, out filas);
                }
                catch (SqliteException)
                {
                    ErrorCount++;
                }
            }
            return null;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName, CommandText, Params);
            Requiere();
            int filas;
            ConsultarAS(CommandText, NoVacios(new[] { Params }), out filas);
            Params = filas;
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            Requiere();
            return string.Join(",", ConsultarAS("SELECT name FROM sqlite_master WHERE type = 'table'", new object[0]));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", ProviderName);
            Requiere();
            lock (g_conexion)
            {
                using (var cmd = new SqliteCommand("SELECT * FROM " + ProviderName + " LIMIT 0", g_conexion))
                using (var lector = cmd.ExecuteReader())
                    return string.Join(",", Enumerable.Range(0, lector.FieldCount).Select(lector.GetName));
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", ProviderName, Row, RequestType);
            Requiere();
            return ConsultarAS("SELECT * FROM " + ProviderName, new object[0])
                .FirstOrDefault(f => f.Split('|')[0] == Convert.ToString(Row));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", ProviderName, Data);
            Requiere();
            return string.Join(",", Data);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", pDataIN);
            Requiere();
            pDataOUT = pDataIN;
            return 0;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            Requiere();
            pDataOUT = pArrPrograma.Select(p => (object)(g_empresa + "/" + p + ".exe" + (string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", pDataIN);
            Requiere();
            return pDataIN.Length;
        }
    }
}
