/*
 * Runs WinService either directly, when a debugger is attached, or as a Windows service hosted by
 * Topshelf. Before either path, it widens the TLS versions allowed for outgoing connections and
 * registers a console close handler, so closing the console window stops the running instance.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using Topshelf;
using VellaRia.Desktop.DocuRec.Service.Common;

namespace VellaRia.Desktop.DocuRec.Service
{
    class Program
    {
        static private WinService service_;

        /// <summary>
        /// Held in a static field so the delegate handed to native code stays alive for as long as
        /// Windows may call it.
        /// </summary>
        static private ConsoleEventDelegate closeHandler_;

        delegate bool ConsoleEventDelegate(int eventType);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool SetConsoleCtrlHandler(ConsoleEventDelegate callback, bool add);

        static void Main(string[] args)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            SetupCloseHandler();

            if (System.Diagnostics.Debugger.IsAttached)
            {
                service_ = new WinService();
                service_.Start(true);

                // Blocks until console input arrives, then stops the service.
                Console.Read();
                service_.Stop();
            }
            else
            {
                HostFactory.Run(x =>
                {
                    x.Service<WinService>(s =>
                    {
                        // Storing the instance in service_ lets the close handler stop the
                        // instance Topshelf creates.
                        s.ConstructUsing(() => service_ = new WinService());
                        s.WhenStarted(tc =>
                        {
                            tc.Start(false);
                        });
                        s.WhenStopped(tc => tc.Stop());
                    });
                    x.RunAsLocalSystem();
                    x.SetDescription("DocuRec Sync for Accounting");
                    x.SetDisplayName("DocuRec Sync");
                    x.SetServiceName("DocuRecSync");
                    // Restarts one minute after each of the first three failures, only on crashes,
                    // and resets the failure count after 30 days.
                    x.EnableServiceRecovery(c =>
                    {
                        c.RestartService(1);
                        c.RestartService(1);
                        c.RestartService(1);
                        c.OnCrashOnly();
                        c.SetResetPeriod(30);
                    });
                });
            }
        }

        private static void SetupCloseHandler()
        {
            closeHandler_ = eventType =>
            {
                if (eventType == 2 && service_ != null) // 2 is CTRL_CLOSE_EVENT, stopping the service
                {
                    service_.Stop();
                }

                // called for all events; just return false, as it doesn't matter
                return false;

            };
            // Returning false passes each event on to the next handler, so default handling still
            // ends the process.
            SetConsoleCtrlHandler(closeHandler_, true);
        }
    } 
}
