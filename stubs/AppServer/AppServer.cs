// Stand-in for the application server that KGeAreas reaches: hosts IKGeAreasWCF over net.tcp
// without security and answers each call from its input and from what earlier calls stored.
// Start: mono AppServer.exe PORT [IDLE_SECONDS]
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Threading;
using KGeAreasBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicacion : IKGeAreasWCF
    {
        static readonly object bloqueo = new object();
        static readonly Dictionary<string, List<string>> registros = new Dictionary<string, List<string>>();
        static readonly Dictionary<string, object[]> parametros = new Dictionary<string, object[]>();
        static int segundosInactividad = 600;

        /// <summary>What ActualizarSalidas and AsignaEmpresa received, in order.</summary>
        public static readonly List<string> Salidas = new List<string>();
        public static readonly List<object[]> Empresas = new List<object[]>();

        bool logueado;
        DateTime? ultimaLlamada;

        public static void Main(string[] args)
        {
            Iniciar(int.Parse(args[0]), args.Length > 1 ? int.Parse(args[1]) : 600);
            Console.WriteLine("AppServer escuchando en net.tcp://localhost:" + args[0] + "/IKGeAreasWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Opens the host at net.tcp://localhost:PORT/IKGeAreasWCF; Close stops it.</summary>
        public static ServiceHost Iniciar(int puerto, int inactividad)
        {
            segundosInactividad = inactividad;
            var host = new ServiceHost(typeof(ServidorAplicacion));
            host.AddServiceEndpoint(typeof(IKGeAreasWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + puerto + "/IKGeAreasWCF");
            host.Description.Behaviors.Add(new SesionVencida());
            // A client that reconnects leaves its old session open, and Mono accepts no more
            // sessions than the lower of these two limits (10 and 16 by default).
            host.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentSessions = 100, MaxConcurrentCalls = 100 });
            host.Open();
            return host;
        }

        /// <summary>Prints the call; ends an idle session and refuses a session not logged in.</summary>
        void Revisar(string llamada, bool exigeLogin = true)
        {
            Console.WriteLine(llamada);
            var ahora = DateTime.Now;
            bool vencida = ultimaLlamada.HasValue && (ahora - ultimaLlamada.Value).TotalSeconds > segundosInactividad;
            ultimaLlamada = ahora;
            if (vencida)
            {
                logueado = false;
                throw new SesionVencida();
            }
            if (exigeLogin && !logueado)
            {
                throw new FaultException("La sesión no ha iniciado: llame primero a ProgramLogin");
            }
        }

        static string[] Lineas(object paquete)
        {
            return Encoding.UTF8.GetString((byte[])paquete).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        static byte[] Paquete(IEnumerable<string> lineas)
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", lineas));
        }

        static List<string> Proveedor(string nombre)
        {
            List<string> lista;
            if (!registros.TryGetValue(nombre, out lista))
            {
                registros[nombre] = lista = new List<string>();
            }
            return lista;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Revisar("AS_ApplyUpdates " + ProviderName);
            var rechazados = new List<string>();
            lock (bloqueo)
            {
                var lista = Proveedor(ProviderName);
                foreach (var linea in Lineas(Delta))
                {
                    if (lista.Contains(linea))
                        rechazados.Add(linea);
                    else
                        lista.Add(linea);
                }
            }
            ErrorCount = rechazados.Count;
            return rechazados.Count == 0 ? null : Paquete(rechazados);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Revisar("AS_GetRecords " + ProviderName + " '" + CommandText + "' [" + string.Join(", ", Params) + "]");
            var filtro = Params.Select(p => Convert.ToString(p)).Concat(new[] { CommandText }).ToArray();
            List<string> hallados;
            lock (bloqueo)
            {
                parametros[ProviderName] = Params;
                hallados = Proveedor(ProviderName).Where(r => filtro.All(r.Contains)).ToList();
            }
            if (Count >= 0)
            {
                hallados = hallados.Take(Count).ToList();
            }
            RecsOut = hallados.Count;
            return Paquete(hallados);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Revisar("AS_DataRequest " + ProviderName);
            return string.Join("\n", Data);
        }

        public object AS_GetProviderNames()
        {
            Revisar("AS_GetProviderNames");
            lock (bloqueo)
            {
                return string.Join("\n", registros.Where(p => p.Value.Count > 0).Select(p => p.Key));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Revisar("AS_GetParams " + ProviderName);
            object[] usados;
            lock (bloqueo)
            {
                parametros.TryGetValue(ProviderName, out usados);
            }
            return string.Join("\n", usados ?? new object[0]);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Revisar("AS_RowRequest " + ProviderName);
            var inicio = Encoding.UTF8.GetString((byte[])Row);
            lock (bloqueo)
            {
                return Paquete(Proveedor(ProviderName).Where(r => r.StartsWith(inicio)).ToList());
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Revisar("AS_Execute " + ProviderName + " '" + CommandText + "'");
            lock (bloqueo)
            {
                var lista = Proveedor(ProviderName);
                if (lista.Count == 0)
                {
                    throw new FaultException("El proveedor " + ProviderName + " no tiene registros");
                }
                OwnerData = lista.RemoveAll(r => r.Contains(CommandText));
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Revisar("ProgramLogin " + pDataIN[0], false);
            logueado = !string.IsNullOrEmpty(Convert.ToString(pDataIN[0])) && !string.IsNullOrEmpty(Convert.ToString(pDataIN[1]));
            pDataOUT = logueado ? new[] { pDataIN[0] } : new object[0];
            pStError = logueado ? "" : "Usuario o clave vacíos";
            return logueado ? 0 : 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Revisar("Generic [" + string.Join(", ", pDataIN) + "]");
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Revisar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Revisar("ActualizarSalidas " + pStCodProg);
            lock (bloqueo)
            {
                Salidas.Add(pStCodProg);
            }
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Revisar("BuscarPathProgramaArreglo [" + string.Join(", ", pArrPrograma) + "] " + pStParams);
            pDataOUT = pArrPrograma.Select(p => (object)(pStParams + "/" + p)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Revisar("GenerarRMT [" + string.Join(", ", pDataIN) + "]");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Revisar("AsignaEmpresa [" + string.Join(", ", pDataIN) + "]");
            lock (bloqueo)
            {
                Empresas.Add(pDataIN);
            }
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Revisar("EjecutarSQL [" + string.Join(", ", pDataIN) + "]");
            bool vacia = pDataIN.Length == 0 || string.IsNullOrWhiteSpace(Convert.ToString(pDataIN[0]));
            pDataOUT = vacia ? new object[0] : pDataIN;
            pStError = vacia ? "La sentencia está vacía" : "";
            return vacia ? 1 : 0;
        }
    }

    /// <summary>
    /// Raised for a call after the idle time; answered with the DestinationUnreachable fault that
    /// a Mono client turns into EndpointNotFoundException, as a dropped session behaves on Windows.
    /// </summary>
    class SesionVencida : Exception, IServiceBehavior, IErrorHandler
    {
        public SesionVencida() : base("La sesión se cerró por inactividad") { }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            if (error is SesionVencida)
            {
                fault = System.ServiceModel.Channels.Message.CreateMessage(version, MessageFault.CreateFault(FaultCode.CreateSenderFaultCode(
                    "DestinationUnreachable", "http://www.w3.org/2005/08/addressing"), error.Message),
                    "http://www.w3.org/2005/08/addressing/fault");
            }
        }

        public bool HandleError(Exception error)
        {
            return false;
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher despachador in serviceHostBase.ChannelDispatchers)
            {
                despachador.ErrorHandlers.Add(this);
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters) { }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase) { }
    }
}
