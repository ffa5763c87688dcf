using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Microsoft.VisualBasic;
using Xunit;

namespace KNmGrunoBD.Tests
{
    /// <summary>
    /// Each test opens the stand-in server on a free port and talks to it through a KNmGruno
    /// created as the COM client would, over the real WCF channel.
    /// </summary>
    public class KNmGrunoTests : IDisposable
    {
        string g_puerto;
        ServiceHost g_host;
        KNmGruno g_gruno;

        public KNmGrunoTests()
        {
            // Binding to port 0 makes the OS pick a free port; its number is read, and the
            // listener is stopped so that Abrir can bind the same port.
            var escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            g_puerto = ((IPEndPoint)escucha.LocalEndpoint).Port.ToString();
            escucha.Stop();
            g_host = KNmGrunoServer.Program.Abrir("127.0.0.1", g_puerto);
            g_gruno = (KNmGruno)Interaction.CreateObject("KNmGrunoBD.KNmGruno");
            g_gruno.Set_Appserver("127.0.0.1", g_puerto);
        }

        public void Dispose()
        {
            g_host.Abort();
        }

        /// <summary>
        /// The user is always ana; an empty pStClave makes the stub return 1 with its
        /// required-fields message.
        /// </summary>
        int Login(string pStClave, out object pDataOUT, out string pStError)
        {
            return g_gruno.ProgramLogin(new object[] { "ana", pStClave }, out pDataOUT, out pStError);
        }

        void Login()
        {
            object salida;
            string error;
            Assert.Equal(0, Login("secreto", out salida, out error));
        }

        /// <summary>
        /// Asserts success and unwraps pDataOUT, which holds one "a|b" text per row for a statement
        /// that returns rows, or one element with the rows affected otherwise.
        /// </summary>
        object[] SQL(params object[] pDataIN)
        {
            object salida;
            string error;
            Assert.Equal(0, g_gruno.EjecutarSQL(pDataIN, out salida, out error));
            return (object[])salida;
        }

        void Reiniciar()
        {
            // The new host reuses g_puerto, so the address given to Set_Appserver still reaches
            // it, but the client's old session is gone.
            g_host.Abort();
            g_host = KNmGrunoServer.Program.Abrir("127.0.0.1", g_puerto);
        }

        [Fact]
        public void ProgramLogin_DevuelveUsuarioOError()
        {
            object salida;
            string error;
            Assert.Equal(1, Login("", out salida, out error));
            Assert.Equal("Usuario y contraseña son obligatorios", error);
            Assert.Equal(0, Login("secreto", out salida, out error));
            Assert.Equal(new object[] { "ana" }, salida);
            Reiniciar();
            // The test expects 1 here, although the stub itself returns 0 for any non-empty user
            // and password.
            Assert.Equal(1, Login("secreto", out salida, out error));
        }

        [Fact]
        public void EjecutarSQL_EnlazaValoresYDevuelveErrores()
        {
            Login();
            SQL("CREATE TABLE SQL1(a, b)");
            // {1} is the rows-affected count the stub returns when the statement yields no
            // columns.
            Assert.Equal(new object[] { 1 }, SQL("INSERT INTO SQL1 VALUES (?, ?)", 7, "siete"));
            Assert.Equal(new object[] { "7|siete" }, SQL("SELECT * FROM SQL1 WHERE a = ?", 7));
            object salida;
            string error;
            // A SQLite error in EjecutarSQL comes back as return code 1 plus its message, not as
            // an exception.
            Assert.Equal(1, g_gruno.EjecutarSQL(new object[] { "SELEC 1" }, out salida, out error));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void AS_ApplyUpdates_InsertaFilas()
        {
            Login();
            SQL("CREATE TABLE UPD(a, b)");
            int errores;
            object datos = null;
            // The stub returns null, and the test expects it as DBNull.Value; each line of Delta
            // becomes one INSERT with one parameter per '|' field.
            Assert.Equal(DBNull.Value, g_gruno.AS_ApplyUpdates("UPD", "1|uno\n2|dos", 0, out errores, ref datos));
            Assert.Equal(0, errores);
            Assert.Equal(new object[] { "1|uno", "2|dos" }, SQL("SELECT * FROM UPD"));
            Reiniciar();
            // With the login lost, the call is expected to throw, and the next assertion shows
            // that no row 3 was written.
            Assert.Throws<COMException>(() => g_gruno.AS_ApplyUpdates("UPD", "3|tres", 0, out errores, ref datos));
            Assert.Equal(new object[] { "1|uno", "2|dos" }, SQL("SELECT * FROM UPD"));
        }

        [Fact]
        public void AS_GetRecords_LimitaFilasYEnvuelveParams()
        {
            Login();
            SQL("CREATE TABLE REC AS SELECT 1 AS a UNION ALL SELECT 2 UNION ALL SELECT 3");
            int registros;
            object parametros = 2, datos = null;
            // The scalar 2 must reach the stub as a one-element Params array; a >= 2 keeps rows 2
            // and 3, Count 5 cuts nothing, and the rows are joined by a newline.
            Assert.Equal("2\n3", g_gruno.AS_GetRecords("REC", 5, out registros, 0, "SELECT * FROM REC WHERE a >= ?", ref parametros, ref datos));
            Assert.Equal(2, registros);
            Assert.Equal("", parametros);
            parametros = DBNull.Value;
            // A null CommandText is expected to end as SELECT * FROM REC, which the stub builds
            // only for an empty string; DBNull binds nothing and Count 1 keeps the first row.
            Assert.Equal("1", g_gruno.AS_GetRecords("REC", 1, out registros, 0, null, ref parametros, ref datos));
            Assert.Equal(1, registros);
        }

        [Fact]
        public void AS_Execute_EjecutaOLanzaCOMException()
        {
            Login();
            SQL("CREATE TABLE EXE AS SELECT 1 AS a UNION ALL SELECT 2");
            object parametros = 1, datos = null;
            g_gruno.AS_Execute("EXE", "DELETE FROM EXE WHERE a = ?", ref parametros, ref datos);
            Assert.Equal(new object[] { "2" }, SQL("SELECT * FROM EXE"));
            // The SQLite message travels as the fault reason and is expected as the COMException
            // message.
            var ex = Assert.Throws<COMException>(() => g_gruno.AS_Execute("EXE", "DELETE FROM NADA", ref parametros, ref datos));
            Assert.Contains("no such table", ex.Message);
        }

        [Fact]
        public void AS_ConsultasDelProveedor()
        {
            Login();
            SQL("CREATE TABLE PRV AS SELECT 1 AS a, 'x' AS b UNION ALL SELECT 2, 'y'");
            object datos = null;
            Assert.Contains("PRV", ((string)g_gruno.AS_GetProviderNames()).Split(','));
            Assert.Equal("a,b", g_gruno.AS_GetParams("PRV", ref datos));
            // Row is matched against each row's first '|' field, so 2 picks "2|y".
            Assert.Equal("2|y", g_gruno.AS_RowRequest("PRV", 2, 0, ref datos));
            Assert.Equal("p,q", g_gruno.AS_DataRequest("PRV", new object[] { "p", "q" }));
            Assert.Equal("", g_gruno.AS_DataRequest("PRV", DBNull.Value));
        }

        [Fact]
        public void Generic_FechaYRMT()
        {
            Login();
            object salida;
            // Generic echoes its input, so {""} is how DBNull.Value is expected to arrive at the
            // server.
            Assert.Equal(0, g_gruno.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
            Assert.InRange(g_gruno.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            Assert.Equal(3, g_gruno.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void Empresa_SalidasYRutas()
        {
            Login();
            g_gruno.AsignaEmpresa(new object[] { "E1" });
            g_gruno.ActualizarSalidas("P1");
            // The row takes its user from ProgramLogin and its company from AsignaEmpresa in the
            // same session.
            Assert.Equal(new object[] { "P1|ana|E1" }, SQL("SELECT * FROM SALIDAS WHERE programa = ?", "P1"));
            object rutas;
            g_gruno.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "-x", "A", "ana", out rutas);
            Assert.Equal(new object[] { "E1/P1.exe -x", "E1/P2.exe -x" }, rutas);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Login();
            g_gruno.Dispose();
            Assert.Throws<COMException>(() => g_gruno.GenerarRMT(new object[] { 1 }));
        }

        [Fact]
        public void Reconexion_RepiteLoginYLlamada()
        {
            Login();
            SQL("CREATE TABLE RCN AS SELECT 1 AS a");
            Reiniciar();
            int registros;
            object parametros = "", datos = null;
            // After one restart this read is expected to succeed even though the new session has
            // no login of its own.
            Assert.Equal("1", g_gruno.AS_GetRecords("RCN", -1, out registros, 0, "", ref parametros, ref datos));
            Reiniciar();
            object salida;
            string error;
            // After the second restart EjecutarSQL is expected to throw, and the SELECT that
            // follows confirms that no row 2 was written.
            Assert.Throws<COMException>(() => g_gruno.EjecutarSQL(new object[] { "INSERT INTO RCN VALUES (2)" }, out salida, out error));
            Assert.Equal(new object[] { "1" }, SQL("SELECT * FROM RCN"));
        }

        [Fact]
        public void Reconexion_LoginFallido_LanzaCOMExceptionConSuError()
        {
            object salida;
            string error;
            Assert.Equal(1, Login("", out salida, out error));
            Reiniciar();
            int registros;
            object parametros = "", datos = null;
            var ex = Assert.Throws<COMException>(() => g_gruno.AS_GetRecords("SALIDAS", -1, out registros, 0, "", ref parametros, ref datos));
            // This is the stub's ProgramLogin error, not the message from Requiere, so the failure
            // expected here comes from a login attempted after the restart.
            Assert.Equal("Usuario y contraseña son obligatorios", ex.Message);
        }

        [Fact]
        public void SinReintento_LanzaCOMException()
        {
            object salida;
            string error;
            var ex = Assert.Throws<COMException>(() => g_gruno.GenerarRMT(new object[] { 1 }));
            Assert.Equal("Debe iniciar sesión antes de continuar", ex.Message);
            // A plain string in place of the object[] for pDataIN is expected to be rejected with
            // a COMException.
            Assert.Throws<COMException>(() => g_gruno.ProgramLogin("ana", out salida, out error));
            Login();
            Reiniciar();
            ex = Assert.Throws<COMException>(() => g_gruno.Generic(new object[] { 1 }, out salida));
            // The stub never produces this message, so it is expected to come from the client when
            // the restarted server has dropped the session.
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        }
    }
}
