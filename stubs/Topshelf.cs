// Stand-in for Topshelf (not served): runs the service in the console until Control+C, as Topshelf does there.
// The Windows service manager's settings (account, recovery) are taken and do nothing: there is none here.
using System;
using System.Threading;

namespace Topshelf
{
    public static class HostFactory
    {
        /// <summary>
        /// Real Topshelf's Run reads the command line (install, uninstall, start and such) and
        /// returns an exit code; this stub ignores arguments and returns nothing.
        /// </summary>
        public static void Run(Action<HostConfigurator> configure)
        {
            HostConfigurator host = new HostConfigurator();
            configure(host);
            host.run_();
        }
    }

    public class HostConfigurator
    {
        internal Action run_;

        private string name_;

        public void Service<T>(Action<ServiceConfigurator<T>> configure)
        {
            ServiceConfigurator<T> service = new ServiceConfigurator<T>();
            configure(service);
            run_ = () =>
            {
                T instance = service.construct_();
                service.start_(instance);
                Console.WriteLine("The " + name_ + " service is now running, press Control+C to exit.");

                ManualResetEvent stopped = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stopped.Set();
                };
                stopped.WaitOne();
                service.stop_(instance);
            };
        }

        public void RunAsLocalSystem()
        {
        }

        public void SetDescription(string description)
        {
        }

        public void SetDisplayName(string name)
        {
        }

        public void SetServiceName(string name)
        {
            name_ = name;
        }

        public void EnableServiceRecovery(Action<ServiceRecoveryConfigurator> configure)
        {
            configure(new ServiceRecoveryConfigurator());
        }
    }

    public class ServiceConfigurator<T>
    {
        internal Func<T> construct_;

        internal Action<T> start_;

        internal Action<T> stop_;

        public void ConstructUsing(Func<T> construct)
        {
            construct_ = construct;
        }

        public void WhenStarted(Action<T> start)
        {
            start_ = start;
        }

        public void WhenStopped(Action<T> stop)
        {
            stop_ = stop;
        }
    }

    public class ServiceRecoveryConfigurator
    {
        public void RestartService(int delayInMinutes)
        {
        }

        public void OnCrashOnly()
        {
        }

        public void SetResetPeriod(int days)
        {
        }
    }
}
