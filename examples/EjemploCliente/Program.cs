/*
 * Runs one client session from the command line. It points a KNmActhe at the server and port in
 * the first two arguments and logs in with the next two. Only when login returns 0 does it print
 * the server date and run the fifth argument as SQL, printing each code, data and error.
 */
using System;
using KNmActheBD;

namespace EjemploCliente
{
    /// <summary>
    /// Hace la parte del cliente COM: mono EjemploCliente.exe servidor puerto usuario clave sql
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            KNmActhe acthe = new KNmActhe();
            acthe.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            int codigo = acthe.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("ProgramLogin: {0}, datos: {1}, error: {2}", codigo, Texto(datos), error);
            if (codigo == 0)
            {
                Console.WriteLine("BuscarFechaServidor: {0}", acthe.BuscarFechaServidor());
                codigo = acthe.EjecutarSQL(new object[] { args[4] }, out datos, out error);
                Console.WriteLine("EjecutarSQL: {0}, datos: {1}, error: {2}", codigo, Texto(datos), error);
            }
            acthe.Dispose();
        }

        private static string Texto(object valor)
        {
            // Arrays print as {a, b}; anything else goes through Convert.ToString.
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(", ", arreglo) + "}";
        }
    }
}
