// Stand-in for CefSharp (Chromium, a renderer, not served): the view shows the text that its address returns.
using System;
using System.Net;
using System.Windows.Forms;

namespace CefSharp
{
    public class Settings
    {
    }

    public static class CEF
    {
        /// <summary>
        /// Always true; CefSharp's real initialization can fail.
        /// </summary>
        public static bool Initialize(Settings settings)
        {
            return true;
        }
    }
}

namespace CefSharp.WinForms
{
    public class WebView : Label
    {
        public WebView(string address)
        {
            WebClient client = new WebClient();
            client.DownloadStringCompleted += (sender, e) => Text = e.Error == null ? e.Result : e.Error.Message;
            client.DownloadStringAsync(new Uri(address));
        }
    }
}
