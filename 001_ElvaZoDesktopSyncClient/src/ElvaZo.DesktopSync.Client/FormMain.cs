/*
 * Hosts a web view of the given address in a window with a tray icon. When created with tray set,
 * the first show is suppressed. Closing only hides the form unless the tray menu's Exit has set
 * the shared exit flag first, and double-clicking the icon shows the form again.
 */
using System.Drawing;
using System.Windows.Forms;
using CefSharp.WinForms;

namespace VellaRia.Desktop.DocuRec.Client
{
    public class FormMain : Form
    {
        private readonly NotifyIcon notifyIcon_;

        private bool tray_;

        public FormMain(string host, bool tray)
        {
            tray_ = tray;
            Text = "DocuRec Sync";
            Controls.Add(new WebView(host) { Dock = DockStyle.Fill });

            notifyIcon_ = new NotifyIcon { Icon = SystemIcons.Application, Text = Text, Visible = true };
            notifyIcon_.ContextMenu = new ContextMenu(new[]
            {
                new MenuItem("Exit", (sender, e) =>
                {
                    // The flag must be set before Close so that OnFormClosing lets the close go
                    // through instead of hiding.
                    Program.IsApplicationExiting = true;
                    Close();
                })
            });
            notifyIcon_.DoubleClick += (sender, e) => Show();
        }

        protected override void SetVisibleCore(bool value)
        {
            // With tray true, the first Show reaches here with value true, the base call gets
            // false, and tray_ is cleared, so the next Show displays the form.
            base.SetVisibleCore(value && !tray_);
            if (value)
            {
                tray_ = false;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!Program.IsApplicationExiting)
            {
                // Cancelling keeps the form undisposed, so the tray icon can show it again.
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
