using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading;

namespace BioMetrixCore
{
    static class Program
    {
        /// <summary>
        /// Runs TransferDataService under the service host (Windows, or Mono's mono-service); with
        /// --console it runs in the console through TransferDataService.Start until the process ends.
        /// </summary>
        static void Main(string[] args)
        {
            if (args.Contains("--console"))
            {
                new TransferDataService().Start();
                Thread.Sleep(Timeout.Infinite);
            }
            else
            {
                ServiceBase.Run(new ServiceBase[] { new TransferDataService() });
            }
        }
    }
}
