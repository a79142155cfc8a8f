/*
 * Runs one client session against the application server. It logs in with the user and key from
 * the command line and stores two CLIENTES records. It then reads them back and prints them with
 * their count and the server's date. A failed login prints the server's error text and exits with
 * 1.
 */
using System;
using KFdInevpBD;

namespace Ejemplo
{
    // Hace la parte del cliente Delphi MIDAS: Ejemplo.exe host:puerto servicio usuario clave
    public static class Programa
    {
        public static int Main(string[] args)
        {
            KFdInevp servidor = new KFdInevp();
            servidor.Set_Appserver(args[0], args[1]);
            object datosLogin;
            string txtError;
            if (servidor.ProgramLogin(new object[] { args[2], args[3] }, out datosLogin, out txtError) != 0)
            {
                Console.WriteLine(txtError);
                return 1;
            }
            int errores;
            object ownerData = null;
            servidor.AS_ApplyUpdates("CLIENTES", "001 Ana Perez\n002 Luis Gomez", -1, out errores, ref ownerData);
            int recsOut;
            object parametros = DBNull.Value;
            // Count -1 asks for every record, and an empty CommandText sets no filter.
            object registros = servidor.AS_GetRecords("CLIENTES", -1, out recsOut, 0, "", ref parametros, ref ownerData);
            Console.WriteLine(registros);
            Console.WriteLine("RecsOut: " + recsOut);
            Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());
            // Dispose ends the server session, so calls on servidor after this line fail.
            servidor.Dispose();
            return 0;
        }
    }
}
