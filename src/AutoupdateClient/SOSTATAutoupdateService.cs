/*
 * Runs the service under a fixed application name, which the base class uses to build its service
 * name and registry paths; Main starts it.
 */
using System.ServiceProcess;

namespace AutoupdateClient
{
    public class SOSTATAutoupdateService : AutoupdateService
    {
        public SOSTATAutoupdateService() : base("SOSTAT")
        {
        }
    }

    internal static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        private static void Main()
        {
            ServiceBase.Run(new ServiceBase[]
            {
                new SOSTATAutoupdateService()
            });
        }
    }
}
