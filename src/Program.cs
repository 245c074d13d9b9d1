/*
 * Runs WebServer as a Windows service through Topshelf, which builds one instance, calls Start
 * when the service starts and Stop when it stops, and runs it under the local system account.
 */
using System;
using Topshelf;

namespace CashierService
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                HostFactory.Run(x =>
                {
                    x.Service<WebServer>(s =>
                    {
                        s.ConstructUsing(name => new WebServer());
                        s.WhenStarted(tc => tc.Start());
                        s.WhenStopped(tc => tc.Stop());
                    });
                    x.RunAsLocalSystem();
                    x.SetDescription("Cashier service to access cashier over web api (http client).");
                    x.SetDisplayName("Cashier Service");
                    x.SetServiceName("CashierService");
                });
            }
            catch (Exception ex)
            {
                // Setup or hosting failures are only written to the console, so Main still returns
                // normally.
                Console.WriteLine(string.Format("Exception: {0}", ex.Message));
            }
        }
    }
}
