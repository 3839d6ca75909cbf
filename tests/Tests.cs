/*
 * Integration tests across the desktop pieces. One runs an installer helper and checks the
 * registry flags it writes. One starts the built service executable under mono and polls its page.
 * One hosts WinService in-process and waits for FormMain's view to show the page, and one checks
 * FormMain's tray start and close-to-hide behaviour. The extern alias reaches the client
 * assembly's types.
 */
extern alias client;

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using client::VellaRia.Desktop.DocuRec.Client;
using Microsoft.Win32;
using VellaRia.Desktop.DocuRec.Service.Common;
using VellaRia.Desktop.DocuRec.ServiceInterface;
using Xunit;

// One class: the service and client tests share the desktop host's port, and the registry test its keys.
public class Tests
{
    [Fact]
    public void InstallerHelperRecordsWhichRuntimesAreRequired()
    {
        string servicing = @"SOFTWARE\Microsoft\DevDiv\vc\Servicing\";
        Func<string> run = () =>
        {
            AppDomain.CurrentDomain.ExecuteAssembly("IsVC2012RedistInstalled.exe");
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\VELLARIA\ElvaZo\Installer"))
            {
                // Flags join in the order 2012 x86, 2012 x64, 2013 x86, 2013 x64; a missing value
                // gives null, which Concat treats as empty, so the string shortens.
                return string.Concat(new[] { "2012Redist86", "2012Redist64", "2013Redist86", "2013Redist64" }.Select(n => key.GetValue("IsVc" + n + "InstallRequired")));
            }
        };
        try
        {
            // Expects every runtime flagged as required before the test writes any Servicing
            // version key.
            Assert.Equal("1111", run());
            Registry.LocalMachine.CreateSubKey(servicing + @"11.0\RuntimeMinimum").SetValue("Version", "11.0.61030");
            Registry.LocalMachine.CreateSubKey(servicing + @"12.0\RuntimeMinimum").SetValue("Version", "12.0.40659");
            // With both version keys written, only the two 2012 flags are expected to clear.
            Assert.Equal("0011", run());
            Registry.LocalMachine.CreateSubKey(servicing + @"12.0\RuntimeMinimum").SetValue("Version", "abc");
            // A non-numeric 12.0 version must leave the result unchanged.
            Assert.Equal("0011", run());
        }
        finally
        {
            // The false argument keeps cleanup from throwing on absent keys; the whole VELLARIA
            // key is removed.
            Registry.LocalMachine.DeleteSubKeyTree(servicing + "11.0", false);
            Registry.LocalMachine.DeleteSubKeyTree(servicing + "12.0", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\VELLARIA", false);
        }
    }

    [Fact]
    public void ServiceServesTheDesktopHost()
    {
        string exe = Path.GetFullPath(@"../../../../002_DesktopSyncService/src/DesktopSyncService/bin/Debug/net48/DesktopSyncService.exe");
        Process service = Process.Start(new ProcessStartInfo("mono", exe) { UseShellExecute = false, RedirectStandardOutput = true });
        try
        {
            // Each WebException is retried after 200 ms while i is below 100, so the 101st failed
            // attempt, about 20 seconds in, fails the test; a page lacking the text fails at once.
            for (int i = 0; ; i++)
            {
                try
                {
                    Assert.Contains("DocuRec Sync", new WebClient().DownloadString(Consts.DesktopHost));
                    return;
                }
                catch (WebException) when (i < 100)
                {
                    System.Threading.Thread.Sleep(200);
                }
            }
        }
        finally
        {
            // Runs on success too, freeing the port for the other tests.
            service.Kill();
            service.WaitForExit();
        }
    }

    [Fact]
    public void ClientShowsTheDesktopHost()
    {
        WinService service = new WinService();
        service.Start(false);
        try
        {
            using (FormMain form = new FormMain(Consts.DesktopHost, false))
            {
                form.Show();
                Stopwatch watch = Stopwatch.StartNew();
                // Controls[0] is the view FormMain adds first; DoEvents pumps messages so its
                // asynchronous load can set the text, giving up after 10 seconds.
                while (!form.Controls[0].Text.Contains("DocuRec Sync") && watch.ElapsedMilliseconds < 10000)
                {
                    Application.DoEvents();
                }
                Assert.Contains("DocuRec Sync", form.Controls[0].Text);
            }
        }
        finally
        {
            service.Stop();
        }
    }

    [Fact]
    public void ClientStartsInTrayAndClosesToIt()
    {
        using (FormMain form = new FormMain(Consts.DesktopHost, true))
        {
            form.Show();
            // The first Show is suppressed because tray is set, and it clears the tray flag for
            // the second Show.
            Assert.False(form.Visible);
            form.Show();
            // Without the exit flag, Close is cancelled and hides the form, so it ends hidden but
            // undisposed.
            form.Close();
            Assert.False(form.Visible);
            Assert.False(form.IsDisposed);
        }
    }
}
