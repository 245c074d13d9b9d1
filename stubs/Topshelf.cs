// Stand-in for the Topshelf package, not served here: only what Program calls; it runs the service in the console.
using System;
using System.Threading;

namespace Topshelf
{
    public static class HostFactory
    {
        public static void Run(Action<HostConfigurator> configure)
        {
            var host = new HostConfigurator();
            configure(host);
            host.Start();
            Console.WriteLine(string.Format("The {0} service is now running, press Control+C to exit.", host.DisplayName));
            var stopping = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopping.Set();
            };
            stopping.WaitOne();
            host.Stop();
        }
    }

    public class HostConfigurator
    {
        internal string ServiceName, DisplayName;
        internal Action Start, Stop;

        public void Service<T>(Action<ServiceConfigurator<T>> configure)
        {
            var service = new ServiceConfigurator<T>();
            configure(service);
            T instance = default(T);
            Start = () => service.Start(instance = service.Construct(ServiceName));
            Stop = () => service.Stop(instance);
        }

        /// <summary>
        /// This and SetDescription are ignored in this stub, which runs only in the console, while
        /// real Topshelf uses them when installing the program as a Windows service.
        /// </summary>
        public void RunAsLocalSystem() { }
        public void SetDescription(string description) { }
        public void SetDisplayName(string displayName) => DisplayName = displayName;
        public void SetServiceName(string serviceName) => ServiceName = serviceName;
    }

    public class ServiceConfigurator<T>
    {
        internal Func<string, T> Construct;
        internal Action<T> Start, Stop;

        public void ConstructUsing(Func<string, T> construct) => Construct = construct;
        public void WhenStarted(Action<T> start) => Start = start;
        public void WhenStopped(Action<T> stop) => Stop = stop;
    }
}
