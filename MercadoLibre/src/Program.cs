using System.ServiceProcess;

namespace MercadoLibre
{
    static class Program
    {
        /// <summary>
        /// The main entry point of the Windows service.
        /// </summary>
        static void Main()
        {
            ServiceBase.Run(new MercadoLibreService());
        }
    }
}
