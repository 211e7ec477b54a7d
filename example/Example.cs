/*
 * Points KGeAreas at the host and port from the command line and logs in with the user and
 * password. Only when the login code is 0 does it write two records to the "Areas" provider, read
 * every record back and print the server's date. Each result goes to the console, and Dispose runs
 * whether or not the login succeeded.
 */
using System;
using System.Text;
using KGeAreasBD;

namespace Example
{
    /// <summary>
    /// Does a desktop program's part: mono Example.exe HOST PORT USER PASSWORD
    /// </summary>
    class Example
    {
        static void Main(string[] args)
        {
            var areas = new KGeAreas();
            areas.Set_Appserver(args[0], args[1]);
            object salida;
            string error;
            int codigo = areas.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error);
            Console.WriteLine("ProgramLogin: " + codigo + " [" + string.Join(", ", (object[])salida) + "] " + error);
            if (codigo == 0)
            {
                int errores;
                object owner = null;
                // Records travel as UTF-8 text, one per line. The result is DBNull when no line
                // was rejected; otherwise it is the rejected lines as bytes.
                object rechazados = areas.AS_ApplyUpdates("Areas", Encoding.UTF8.GetBytes("01 Contabilidad\n02 Nomina"), -1, out errores, ref owner);
                Console.WriteLine("AS_ApplyUpdates: ErrorCount " + errores + (rechazados is DBNull ? "" : ", rechazados: " + Encoding.UTF8.GetString((byte[])rechazados)));
                int registros;
                object parametros = DBNull.Value;
                object datos = areas.AS_GetRecords("Areas", -1, out registros, 0, null, ref parametros, ref owner);
                Console.WriteLine("AS_GetRecords: " + registros + " registros");
                Console.WriteLine(Encoding.UTF8.GetString((byte[])datos));
                Console.WriteLine("BuscarFechaServidor: " + areas.BuscarFechaServidor());
            }
            areas.Dispose();
        }
    }
}
