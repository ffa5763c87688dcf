// The README's example: does the COM client's part and no more. It creates KNmGruno by its ProgId,
// logs in on the application server, writes a small table and reads it back.
// Run: mono Ejemplo.exe <host> <port> <user> <password>
using System;
using Microsoft.VisualBasic;
using KNmGrunoBD;

class Program
{
    static int Main(string[] args)
    {
        var gruno = (KNmGruno)Interaction.CreateObject("KNmGrunoBD.KNmGruno");
        gruno.Set_Appserver(args[0], args[1]);
        object salida;
        string error;
        int resultado = gruno.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error);
        Console.WriteLine("ProgramLogin: " + resultado + " " + error);
        if (resultado != 0)
            return 1;
        resultado = gruno.EjecutarSQL(new object[] { "CREATE TABLE IF NOT EXISTS EJEMPLO AS SELECT ? AS codigo, ? AS nombre UNION ALL SELECT ?, ?", 1, "uno", 2, "dos" }, out salida, out error);
        Console.WriteLine("EjecutarSQL: " + resultado + " " + error);
        int registros;
        object parametros = "", datos = null;
        Console.WriteLine(gruno.AS_GetRecords("EJEMPLO", -1, out registros, 0, "", ref parametros, ref datos));
        Console.WriteLine(registros + " filas");
        gruno.Dispose();
        return 0;
    }
}
