// Plain stand-in of the Kactus application server (the WCF service IKFdInevpWCF, contract IDataService).
// The real server, with its database and business rules, cannot be had here: this one keeps the session's
// user and company, and records (strings) per provider name in memory, shared by all sessions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KFdInevpBD.ServiceReference;

namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKactus : IDataService
    {
        static readonly Dictionary<string, List<string>> proveedores = new Dictionary<string, List<string>>();
        string usuario;
        string empresa;

        public static void Main(string[] args)
        {
            string hostPuerto = args.Length > 0 ? args[0] : "127.0.0.1:8523";
            string servicio = args.Length > 1 ? args[1] : "KFdInevp";
            Iniciar(hostPuerto, servicio);
            Console.WriteLine("Servidor Kactus (stand-in) escuchando en net.tcp://" + hostPuerto + "/" + servicio);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Iniciar(string hostPuerto, string servicio)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKactus));
            host.AddServiceEndpoint(typeof(IDataService), new NetTcpBinding(), "net.tcp://" + hostPuerto + "/" + servicio);
            host.Open();
            return host;
        }

        void ValidarSesion()
        {
            if (usuario == null)
            {
                throw new FaultException("Se requiere iniciar sesion (ProgramLogin) antes de usar el servidor");
            }
        }

        string[] Buscar(string proveedor, string texto)
        {
            ValidarSesion();
            lock (proveedores)
            {
                List<string> registros;
                return proveedores.TryGetValue(proveedor, out registros) ? registros.Where(r => r.Contains(texto)).ToArray() : new string[0];
            }
        }

        int Agregar(string proveedor, IEnumerable<string> nuevos)
        {
            ValidarSesion();
            lock (proveedores)
            {
                List<string> registros;
                if (!proveedores.TryGetValue(proveedor, out registros))
                {
                    proveedores[proveedor] = registros = new List<string>();
                }
                registros.AddRange(nuevos);
                return registros.Count;
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            if (pDataIN == null || pDataIN.Length < 2 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])) || string.IsNullOrEmpty(Convert.ToString(pDataIN[1])))
            {
                pStError = "Usuario o clave vacios";
                return 1;
            }
            usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidarSesion();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Agregar(ProviderName, Convert.ToString(Delta).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string[] registros = Buscar(ProviderName, CommandText ?? "");
            if (Count >= 0)
            {
                registros = registros.Take(Count).ToArray();
            }
            RecsOut = registros.Length;
            return string.Join("\n", registros);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return string.Join("\n", Buscar(ProviderName, Convert.ToString(Data[0])));
        }

        public object AS_GetProviderNames()
        {
            ValidarSesion();
            lock (proveedores)
            {
                return string.Join("\n", proveedores.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Buscar(ProviderName, "").Length;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Buscar(ProviderName, "")[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidarSesion();
            lock (proveedores)
            {
                List<string> registros;
                if (proveedores.TryGetValue(ProviderName, out registros))
                {
                    registros.RemoveAll(r => r.Contains(CommandText));
                }
            }
        }

        public DateTime BuscarFechaServidor()
        {
            ValidarSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Agregar("SALIDAS", new[] { pStCodProg + " " + usuario });
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return Agregar("RMT", new[] { string.Join(";", pDataIN) });
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams)).ToArray();
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidarSesion();
            string[] palabras = Convert.ToString(pDataIN[0]).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int desde = Array.FindIndex(palabras, p => p.Equals("FROM", StringComparison.OrdinalIgnoreCase));
            if (desde < 0 || desde + 1 >= palabras.Length)
            {
                pDataOUT = new object[0];
                pStError = "La sentencia no tiene FROM con el nombre de un proveedor";
                return 1;
            }
            pDataOUT = Buscar(palabras[desde + 1], "").Cast<object>().ToArray();
            pStError = "";
            return 0;
        }
    }
}
