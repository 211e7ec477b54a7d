/*
 * Each test gets its own KGeAreas and starts ServidorAplicacion in-process on a free loopback
 * port, and Dispose aborts that host. A test logs in through the helper, writes newline-separated
 * UTF-8 records with AS_ApplyUpdates and reads them back with AS_GetRecords. It then checks what
 * KGeAreas returns and what the server kept in its static Salidas and Empresas lists. The server
 * keeps records, parameters and these lists in static fields that outlive each host, so every test
 * uses its own provider name. Several tests expect a server fault to reach the caller as a
 * COMException that carries the server's text.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using System.Threading;
using AppServer;
using KGeAreasBD;
using Xunit;

// The stand-in keeps its idle time and its records in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KGeAreasBD.Tests
{
    /// <summary>
    /// Each service of KGeAreas, as a desktop program uses it, against the stand-in server
    /// started in-process on a free loopback port.
    /// </summary>
    public class KGeAreasTests : IDisposable
    {
        readonly int puerto;
        ServiceHost host;
        readonly KGeAreas areas = new KGeAreas();
        /// <summary>
        /// Passed by ref to each provider call. AS_Execute sets it to the number of removed
        /// records, which a test then reads.
        /// </summary>
        object owner;

        public KGeAreasTests()
        {
            // Binding port 0 makes the system choose a free port. The port is read back and
            // released before the host opens it.
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = ServidorAplicacion.Iniciar(puerto, 600);
        }

        public void Dispose()
        {
            // Abort drops open sessions at once instead of waiting for them to close, so the next
            // test's host starts from nothing.
            host.Abort();
        }

        int Login(string clave, out object salida, out string error)
        {
            // Setting the server again before each login lets a test log in anew after restarting
            // the host. The server logs in only when both user and key are non-empty, so "clave"
            // gives 0 and "" gives 1.
            areas.Set_Appserver("localhost", puerto.ToString());
            return areas.ProgramLogin(new object[] { "ana", clave }, out salida, out error);
        }

        void Login()
        {
            object salida;
            string error;
            Assert.Equal(0, Login("clave", out salida, out error));
        }

        static byte[] Paquete(string texto)
        {
            return Encoding.UTF8.GetBytes(texto);
        }

        static string Texto(object paquete)
        {
            return Encoding.UTF8.GetString((byte[])paquete);
        }

        object Escribir(string proveedor, string registros, out int errores)
        {
            return areas.AS_ApplyUpdates(proveedor, Paquete(registros), -1, out errores, ref owner);
        }

        string Leer(string proveedor, string comando, ref object parametros, int cuenta, out int leidos)
        {
            return Texto(areas.AS_GetRecords(proveedor, cuenta, out leidos, 0, comando, ref parametros, ref owner));
        }

        [Fact]
        public void Login_DevuelveCodigoSalidaYError()
        {
            object salida;
            string error;
            Assert.Equal(0, Login("clave", out salida, out error));
            Assert.Equal(new object[] { "ana" }, (object[])salida);
            Assert.Equal("", error);

            // With an empty key the server sets no session, returns 1 and sends "Usuario o clave
            // vacíos".
            Assert.Equal(1, Login("", out salida, out error));
            Assert.Contains("vacíos", error);
        }

        [Fact]
        public void LlamadaSinLogin_LanzaElTextoDelServidor()
        {
            areas.Set_Appserver("localhost", puerto.ToString());
            // Without a login, the server's check throws a fault that names ProgramLogin, and the
            // test expects it as a COMException.
            var ex = Assert.Throws<COMException>(() => areas.BuscarFechaServidor());
            Assert.Contains("ProgramLogin", ex.Message);
        }

        [Fact]
        public void ApplyUpdates_CuentaLosRechazados()
        {
            Login();
            int errores;
            // Both lines are new, so the server returns null with ErrorCount 0, and the test
            // expects DBNull.Value from KGeAreas.
            Assert.Equal(DBNull.Value, Escribir("Escritura", "e1\ne2", out errores));
            Assert.Equal(0, errores);

            // e2 is already stored from the first write, so it is rejected while e3 is added,
            // which gives ErrorCount 1 and the package "e2".
            Assert.Equal("e2", Texto(Escribir("Escritura", "e2\ne3", out errores)));
            Assert.Equal(1, errores);
        }

        [Fact]
        public void GetRecords_EnviaParametrosComoArreglo()
        {
            Login();
            int errores, leidos;
            Escribir("Lectura", "a1 x\na2 x\nb1 y", out errores);

            object parametros = DBNull.Value;
            // Count -1 sets no limit on the server, so all three stored lines come back. The
            // DBNull parameters are expected to leave nothing stored, so AS_GetParams returns "".
            Assert.Equal("a1 x\na2 x\nb1 y", Leer("Lectura", null, ref parametros, -1, out leidos));
            Assert.Equal(3, leidos);
            Assert.Equal("", parametros);
            Assert.Equal("", areas.AS_GetParams("Lectura", ref owner));

            parametros = "x";
            // The filter is the parameter "x" plus the command "a". Both "a1 x" and "a2 x" contain
            // both, and Count 1 keeps only the first. The server stores this call's parameters, so
            // AS_GetParams then gives "x".
            Assert.Equal("a1 x", Leer("Lectura", "a", ref parametros, 1, out leidos));
            Assert.Equal(1, leidos);
            Assert.Equal("", parametros);
            Assert.Equal("x", areas.AS_GetParams("Lectura", ref owner));
        }

        [Fact]
        public void Metadatos_NombresYParametros()
        {
            Login();
            int errores, leidos;
            Escribir("Meta1", "m1 p q\nm2 p", out errores);
            Escribir("Meta2", "n1", out errores);

            object parametros = new object[] { "p", "q" };
            // Every line contains the empty command, so the filter comes down to "p" and "q",
            // which only "m1 p q" holds. The stored parameters are joined by newlines as "p\nq".
            Assert.Equal("m1 p q", Leer("Meta1", "", ref parametros, -1, out leidos));
            Assert.Equal("p\nq", areas.AS_GetParams("Meta1", ref owner));

            // Names come from every provider that has records, including those written by other
            // tests, so only membership is checked.
            var nombres = ((string)areas.AS_GetProviderNames()).Split('\n');
            Assert.Contains("Meta1", nombres);
            Assert.Contains("Meta2", nombres);
        }

        [Fact]
        public void RowRequestYDataRequest()
        {
            Login();
            int errores;
            Escribir("Filas", "f1 uno\nf2 dos\ng1 tres", out errores);
            // RowRequest returns the records that begin with the given text: "f" matches f1 and f2
            // but not g1.
            Assert.Equal("f1 uno\nf2 dos", Texto(areas.AS_RowRequest("Filas", Paquete("f"), 0, ref owner)));

            Assert.Equal("d1\nd2\nd3", areas.AS_DataRequest("Filas", new object[] { "d1", "d2", "d3" }));
            Assert.Equal("", areas.AS_DataRequest("Filas", DBNull.Value));
        }

        [Fact]
        public void Execute_BorraLosRegistrosYFallaSinRegistros()
        {
            Login();
            int errores, leidos;
            Escribir("Ejecutar", "x1 borrar\nx2 borrar\nx3 queda", out errores);
            object parametros = null;
            // The server removes the two lines containing "borrar" and puts that count in
            // OwnerData, which the test expects back in owner.
            areas.AS_Execute("Ejecutar", "borrar", ref parametros, ref owner);
            Assert.Equal(2, owner);
            Assert.Equal("x3 queda", Leer("Ejecutar", null, ref parametros, -1, out leidos));

            // "Vacio" has no records, so the server faults with "no tiene registros".
            var ex = Assert.Throws<COMException>(() => areas.AS_Execute("Vacio", "", ref parametros, ref owner));
            Assert.Contains("no tiene registros", ex.Message);
        }

        [Fact]
        public void Generic_DevuelveLosItems()
        {
            Login();
            object salida;
            Assert.Equal(3, areas.Generic(new object[] { "g1", 2, "g3" }, out salida));
            Assert.Equal(new object[] { "g1", 2, "g3" }, (object[])salida);

            // DBNull.Value is expected to reach the server as a one-item array holding "", so
            // Generic echoes it and returns 1.
            Assert.Equal(1, areas.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, (object[])salida);
        }

        [Fact]
        public void ServiciosDePrograma()
        {
            Login();
            Assert.InRange(areas.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            areas.ActualizarSalidas("PRG01");
            areas.ActualizarSalidas("PRG02");
            // Salidas grows across all tests, so only its last two entries are compared.
            Assert.Equal(new[] { "PRG01", "PRG02" }, ServidorAplicacion.Salidas.Skip(ServidorAplicacion.Salidas.Count - 2));

            object salida;
            areas.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "bin", "A", "ana", out salida);
            Assert.Equal(new object[] { "bin/P1", "bin/P2" }, (object[])salida);

            Assert.Equal(3, areas.GenerarRMT(new object[] { "r1", "r2", "r3" }));

            areas.AsignaEmpresa(new object[] { "E01", "Empresa uno" });
            Assert.Equal(new object[] { "E01", "Empresa uno" }, ServidorAplicacion.Empresas.Last());
        }

        [Fact]
        public void EjecutarSQL_DevuelveItemsOError()
        {
            Login();
            object salida;
            string error;
            Assert.Equal(0, areas.EjecutarSQL(new object[] { "select 1", 7 }, out salida, out error));
            Assert.Equal(new object[] { "select 1", 7 }, (object[])salida);
            Assert.Equal("", error);

            Assert.Equal(1, areas.EjecutarSQL(new object[] { "" }, out salida, out error));
            Assert.Contains("vacía", error);
        }

        [Fact]
        public void SesionPerdida_LaLecturaReintentaYLoDemasAvisa()
        {
            host.Abort();
            // With an idle limit of 1 second, any call that comes more than a second after the
            // previous one in the same session finds that session expired.
            host = ServidorAplicacion.Iniciar(puerto, 1);
            Login();
            int errores, leidos;
            Escribir("Inactivo", "i1\ni2", out errores);
            object parametros = DBNull.Value;
            Thread.Sleep(1100);
            // The session has expired here, yet the test expects the read to still return both
            // lines.
            Assert.Equal("i1\ni2", Leer("Inactivo", null, ref parametros, -1, out leidos));

            Thread.Sleep(1100);
            // Execute on an expired session is expected to fail with the server's "se cerró por
            // inactividad" text.
            var ex = Assert.Throws<COMException>(() => areas.AS_Execute("Inactivo", "i", ref parametros, ref owner));
            Assert.Contains("inactividad", ex.Message);
            Thread.Sleep(1100);
            ex = Assert.Throws<COMException>(() => areas.BuscarFechaServidor());
            // After another idle second, the test expects a different message for
            // BuscarFechaServidor.
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);

            // Mono's listener can drop a connection that comes while it closes the one just lost.
            Thread.Sleep(500);
            // The records survive the lost sessions because the server keeps them in static
            // fields.
            Login();
            Assert.Equal("i1\ni2", Leer("Inactivo", null, ref parametros, -1, out leidos));
        }

        [Fact]
        public void Login_TiempoAgotadoEsFallo()
        {
            Login();
            // The restarted host does not know the client's old session. The test expects
            // ProgramLogin to report this as -1 with a non-empty error rather than throw.
            host.Abort();
            host = ServidorAplicacion.Iniciar(puerto, 600);
            // On Mono a call on a session whose server went away raises TimeoutException.
            object salida;
            string error;
            Assert.Equal(-1, areas.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Login();
            areas.Dispose();
            // After Dispose, any further call is expected to raise a COMException.
            Assert.Throws<COMException>(() => areas.BuscarFechaServidor());
        }
    }
}
