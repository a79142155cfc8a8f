/*
 * Integration tests that drive KFdInevp against a ServidorKactus host on a free loopback port. One
 * ServidorFixture host serves every test in the class. Each test runs on a fresh class instance,
 * whose client list lets Dispose close every session it opened. The server keeps records in a
 * static store shared by all sessions and hosts, so each test writes under its own provider name
 * or filters by text that only it wrote. The assertions pin the client's mapping: server faults
 * are expected as COMException and a null result as DBNull.Value.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusServer;
using KFdInevpBD;
using Xunit;

namespace PsKFdInevpBD.Tests
{
    // Arranca el servidor Kactus (stand-in) en un puerto libre de loopback, una vez para todas las pruebas.
    public class ServidorFixture : IDisposable
    {
        public readonly string HostPuerto;
        /// <summary>
        /// Kept so that Dispose can close the host once xUnit has run the class's last test.
        /// </summary>
        readonly ServiceHost host;

        public ServidorFixture()
        {
            HostPuerto = PuertoLibre();
            host = ServidorKactus.Iniciar(HostPuerto, "KFdInevp");
        }

        /// <summary>
        /// Binding port 0 lets the operating system choose an unused port. The listener is stopped
        /// right away, so ServiceHost can bind that port itself.
        /// </summary>
        public static string PuertoLibre()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            string hostPuerto = "127.0.0.1:" + ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            return hostPuerto;
        }

        public void Dispose()
        {
            host.Close();
        }
    }

    /// <summary>
    /// IClassFixture shares one ServidorFixture across the class. xUnit builds a new instance of
    /// this class for each test and calls Dispose after each one.
    /// </summary>
    public class KFdInevpTests : IClassFixture<ServidorFixture>, IDisposable
    {
        readonly ServidorFixture servidor;
        /// <summary>
        /// Holds every client the test creates, so each one is disposed even when an assertion
        /// fails partway through.
        /// </summary>
        readonly List<KFdInevp> clientes = new List<KFdInevp>();

        public KFdInevpTests(ServidorFixture servidor)
        {
            this.servidor = servidor;
        }

        // Cada cliente cierra su sesion al final, como el cliente MIDAS al liberar el objeto COM.
        public void Dispose()
        {
            clientes.ForEach(kactus => kactus.Dispose());
        }

        /// <summary>
        /// Gives a client aimed at the fixture host with no login yet. Tests use it when they need
        /// an unauthenticated session.
        /// </summary>
        KFdInevp Conectar()
        {
            KFdInevp kactus = new KFdInevp();
            kactus.Set_Appserver(servidor.HostPuerto, "KFdInevp");
            clientes.Add(kactus);
            return kactus;
        }

        /// <summary>
        /// Conectar followed by ProgramLogin with the fixed key "clave". A non-zero result fails
        /// the test at once.
        /// </summary>
        KFdInevp Ingresar(string usuario)
        {
            KFdInevp kactus = Conectar();
            object datos;
            string error;
            Assert.Equal(0, kactus.ProgramLogin(new object[] { usuario, "clave" }, out datos, out error));
            return kactus;
        }

        /// <summary>
        /// Fixes Options at 0, Params at DBNull.Value and OwnerData at null. filtro travels as
        /// CommandText, which the server matches as a substring. A count of -1 means no limit.
        /// </summary>
        object GetRecords(KFdInevp kactus, string proveedor, int count, string filtro, out int recsOut)
        {
            object parametros = DBNull.Value;
            object ownerData = null;
            return kactus.AS_GetRecords(proveedor, count, out recsOut, 0, filtro, ref parametros, ref ownerData);
        }

        /// <summary>
        /// The delta holds one record per line. The server's null result is expected back as
        /// DBNull.Value, with ErrorCount 0.
        /// </summary>
        void ApplyUpdates(KFdInevp kactus, string proveedor, string delta)
        {
            int errores;
            object ownerData = null;
            Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates(proveedor, delta, -1, out errores, ref ownerData));
            Assert.Equal(0, errores);
        }

        [Fact]
        public void ProgramLogin_DevuelveUsuarioOElError()
        {
            KFdInevp kactus = Conectar();
            object datos;
            string error;
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, (object[])datos);
            Assert.Equal("", error);

            // A second client with an empty key gets a non-zero code, and the error names the
            // empty fields.
            Assert.NotEqual(0, Conectar().ProgramLogin(new object[] { "ana", "" }, out datos, out error));
            Assert.Contains("vacios", error);

            // Servidor que cae con la sesion abierta: Mono lo muestra como TimeoutException, que no es un login valido.
            string hostPuerto = ServidorFixture.PuertoLibre();
            // A separate host on its own port, so aborting it leaves the fixture's host running
            // for the other tests.
            ServiceHost caido = ServidorKactus.Iniciar(hostPuerto, "KFdInevp");
            KFdInevp kactus2 = new KFdInevp();
            kactus2.Set_Appserver(hostPuerto, "KFdInevp");
            // Registered so that Dispose also runs on this client, whose host is gone by then.
            clientes.Add(kactus2);
            Assert.Equal(0, kactus2.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            caido.Abort();
            // The call on the dropped channel is expected to report failure through its code and
            // message, not through an exception.
            Assert.NotEqual(0, kactus2.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.NotEqual("", error);
        }

        [Fact]
        public void AS_ApplyUpdates_Y_AS_GetRecords_GuardanYLeenRegistros()
        {
            KFdInevp kactus = Ingresar("ana");
            ApplyUpdates(kactus, "VENTAS", "v1 rojo\nv2 azul\nv3 rojo");
            int recsOut;
            // A null filter reaches the server as "", which every record contains. With count -1,
            // all 3 come back in insertion order.
            Assert.Equal("v1 rojo\nv2 azul\nv3 rojo", GetRecords(kactus, "VENTAS", -1, null, out recsOut));
            Assert.Equal(3, recsOut);
            // "rojo" matches v1 and v3. Count 1 keeps only the first match, so RecsOut is 1.
            Assert.Equal("v1 rojo", GetRecords(kactus, "VENTAS", 1, "rojo", out recsOut));
            Assert.Equal(1, recsOut);
        }

        [Fact]
        public void AS_GetProviderNames_GetParams_RowRequest_DataRequest()
        {
            KFdInevp kactus = Ingresar("ana");
            ApplyUpdates(kactus, "ARTICULOS", "a1 mesa\na2 silla\na3 mesa auxiliar");
            object ownerData = null;
            // Names come joined by newlines. Contains is used because providers written by other
            // tests share the same store.
            Assert.Contains("ARTICULOS", ((string)kactus.AS_GetProviderNames()).Split('\n'));
            // This server answers GetParams with the provider's record count: 3.
            Assert.Equal(3, kactus.AS_GetParams("ARTICULOS", ref ownerData));
            // Row is a zero-based index, so 1 picks the second record.
            Assert.Equal("a2 silla", kactus.AS_RowRequest("ARTICULOS", 1, 0, ref ownerData));
            // "mesa" matches a1 and "a3 mesa auxiliar" but not a2.
            Assert.Equal("a1 mesa\na3 mesa auxiliar", kactus.AS_DataRequest("ARTICULOS", new object[] { "mesa" }));
        }

        [Fact]
        public void AS_Execute_BorraLosRegistrosDelComando()
        {
            KFdInevp kactus = Ingresar("ana");
            ApplyUpdates(kactus, "PEDIDOS", "p1 abierto\np2 cerrado\np3 abierto");
            object parametros = null, ownerData = null;
            // Removes every PEDIDOS record that contains "cerrado", leaving p1 and p3 in their
            // original order.
            kactus.AS_Execute("PEDIDOS", "cerrado", ref parametros, ref ownerData);
            int recsOut;
            Assert.Equal("p1 abierto\np3 abierto", GetRecords(kactus, "PEDIDOS", -1, "", out recsOut));
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            DateTime fecha = Ingresar("ana").BuscarFechaServidor();
            // The one-minute margin on each side covers the round trip, since the server stamps
            // the date with its own clock.
            Assert.InRange(fecha, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void AsignaEmpresa_SeVeEnGeneric()
        {
            KFdInevp kactus = Ingresar("luis");
            kactus.AsignaEmpresa(new object[] { "EMP01" });
            object salida;
            // Returns the input length, 2. The output puts the session's user and company ahead of
            // the inputs.
            Assert.Equal(2, kactus.Generic(new object[] { "x", "7" }, out salida));
            Assert.Equal(new object[] { "luis", "EMP01", "x", "7" }, (object[])salida);
        }

        [Fact]
        public void EjecutarSQL_DevuelveLosRegistrosDelProveedor()
        {
            KFdInevp kactus = Ingresar("ana");
            ApplyUpdates(kactus, "EMPLEADOS", "e1 Ana\ne2 Luis");
            object salida;
            string error;
            // The server takes the word after FROM as the provider name and returns all of its
            // records.
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out salida, out error));
            Assert.Equal(new object[] { "e1 Ana", "e2 Luis" }, (object[])salida);
            Assert.Equal("", error);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveUnaRutaPorPrograma()
        {
            object salida;
            Ingresar("ana").BuscarPathProgramaArreglo(new object[] { "NOMINA", "CONTA" }, "/p", "A", "ana", out salida);
            // Each program name gets ".exe " followed by the params string, in input order.
            Assert.Equal(new object[] { "NOMINA.exe /p", "CONTA.exe /p" }, (object[])salida);
        }

        [Fact]
        public void ActualizarSalidas_RegistraElProgramaYElUsuario()
        {
            KFdInevp kactus = Ingresar("marta");
            kactus.ActualizarSalidas("PRG77");
            int recsOut;
            // SALIDAS records are built as code, a space, then the user. Filtering by "PRG77"
            // isolates this test's entry.
            Assert.Equal("PRG77 marta", GetRecords(kactus, "SALIDAS", -1, "PRG77", out recsOut));
        }

        [Fact]
        public void GenerarRMT_AgregaUnRegistroYDevuelveElTotal()
        {
            KFdInevp kactus = Ingresar("ana");
            // The values are joined with ';' into "R1;5". The result is the RMT provider's total
            // count after the append.
            int total = kactus.GenerarRMT(new object[] { "R1", 5 });
            int recsOut;
            Assert.Equal("R1;5", GetRecords(kactus, "RMT", -1, "R1;5", out recsOut));
            // Reads all RMT records, so recsOut equals the total while no other test writes RMT.
            GetRecords(kactus, "RMT", -1, "", out recsOut);
            Assert.Equal(recsOut, total);
        }

        [Fact]
        public void Dispose_CierraLaSesion()
        {
            KFdInevp kactus = Ingresar("ana");
            kactus.Dispose();
            // The closed session is expected to turn the next call into a COMException.
            Assert.Throws<COMException>(() => kactus.BuscarFechaServidor());
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMExceptionConSuMensaje()
        {
            KFdInevp kactus = Conectar();
            // Without a login the server faults. The client is expected to carry that fault's
            // text, which names ProgramLogin, in the COMException message.
            COMException ex = Assert.Throws<COMException>(() => kactus.BuscarFechaServidor());
            Assert.Contains("ProgramLogin", ex.Message);
        }

        [Fact]
        public void ParametrosDBNullOValorUnico_LleganAlServidor()
        {
            KFdInevp kactus = Ingresar("ana");
            ApplyUpdates(kactus, "BANCOS", "b1 norte\nb2 sur");
            int recsOut;
            object parametros = "valor", ownerData = null;
            // A single value is passed as Params. "sur" selects only b2, and the ref argument is
            // expected back as "".
            Assert.Equal("b2 sur", kactus.AS_GetRecords("BANCOS", -1, out recsOut, 0, "sur", ref parametros, ref ownerData));
            Assert.Equal("", parametros);
            // DBNull as Data is expected to arrive as a filter of "", which matches both records.
            Assert.Equal("b1 norte\nb2 sur", kactus.AS_DataRequest("BANCOS", DBNull.Value));
            object salida;
            Assert.Equal(1, kactus.Generic(DBNull.Value, out salida));
            // The expected output holds the user, a null company because AsignaEmpresa was never
            // called in this session, and the DBNull argument as "".
            Assert.Equal(new object[] { "ana", null, "" }, (object[])salida);
        }
    }
}
