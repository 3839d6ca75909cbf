/*
 * Starts the desktop client by allowing TLS 1.0 to 1.2, sending all NLog output to a Logentries
 * target, and initializing CefSharp and Windows Forms. It then runs FormMain against the desktop
 * host. Setup errors are logged and shown in a message box, and the form still runs.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using CefSharp;
using VellaRia.Desktop.DocuRec.ServiceInterface;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace VellaRia.Desktop.DocuRec.Client
{
    static class Program
    {
        public static string AssemblyDirectory
        {
            get
            {
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(codeBase);
                // CodeBase is a file URI, so it is parsed and unescaped into a local path, turning
                // %20 into a space, before the directory is taken.
                string path = Uri.UnescapeDataString(uri.Path);
                return System.IO.Path.GetDirectoryName(path);
            }
        }

        [STAThread]
        static void Main(params string[] args)
        {
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                // Runs before CEF setup, so the catch below logs through the configured target.
                ConfigureNLog();

                CefSharp.Settings settings = new CefSharp.Settings();

                CEF.Initialize(settings);

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                MessageBox.Show(e.Message);
            }

            // The argument must be exactly "/tray", matched case-sensitively, to start in tray
            // mode.
            bool tray = args.Contains("/tray");

            Application.Run(new FormMain(ServiceInterface.Consts.DesktopHost,tray));
        }

        private static void ConfigureNLog()
        {
            LoggingConfiguration logConfig = new LoggingConfiguration();

            LogentriesTarget logent = new LogentriesTarget() { Token = "YOUR_LOGENTRIES_TOKEN", Ssl = true };

            NullTarget nullTarget = new NullTarget();

            logConfig.AddTarget("null", nullTarget);

            logConfig.AddTarget("le", logent);

            // Any logger at Trace or above writes to the Logentries target only.
            logConfig.LoggingRules.Add(new LoggingRule("*", LogLevel.Trace, logent));
            LogManager.Configuration = logConfig;
        }

        public static bool IsApplicationExiting = false;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
