/*
 * Starts and stops the self-hosted Web API that Startup configures, listening on an address built
 * from the Schema, HostName and Port app settings.
 */
using Microsoft.Owin.Hosting;
using System;
using System.Configuration;

namespace CashierService
{
    public class WebServer
    {
        private IDisposable _webapp;

        public void Start()
        {
            var endpoint = string.Format("{0}://{1}:{2}",
                ConfigurationManager.AppSettings["Schema"],
                ConfigurationManager.AppSettings["HostName"],
                ConfigurationManager.AppSettings["Port"]);

            _webapp = WebApp.Start<Startup>(endpoint);
            Console.WriteLine(string.Format("You can consume cashier service on: {0}\n", endpoint));
        }

        public void Stop()
        {
            // If Stop runs before Start, _webapp is still null and nothing happens.
            if (_webapp != null)
                _webapp.Dispose();
        }

    }
}
