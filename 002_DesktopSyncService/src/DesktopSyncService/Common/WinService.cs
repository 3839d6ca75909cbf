/*
 * Serves a small HTML page on the desktop host address, stating when Start was called, to every
 * request. Start creates and starts the listener and queues the first asynchronous accept; each
 * Answer callback queues the next accept before replying, which keeps requests flowing. Stop
 * closes the listener, after which callbacks stop answering.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using VellaRia.Desktop.DocuRec.ServiceInterface;

namespace VellaRia.Desktop.DocuRec.Service.Common
{
    public class WinService
    {
        private HttpListener listener_;

        private DateTime started_;

        public void Start(bool console)
        {
            started_ = DateTime.Now;
            listener_ = new HttpListener();
            listener_.Prefixes.Add(Consts.DesktopHost);
            listener_.Start();
            listener_.BeginGetContext(Answer, null);

            if (console)
            {
                Console.WriteLine("DocuRec Sync listens on " + Consts.DesktopHost + "; press a key to stop.");
            }
        }

        public void Stop()
        {
            listener_.Close();
        }

        private void Answer(IAsyncResult result)
        {
            // A callback that runs after Stop returns here; if Close happens just after this
            // check, EndGetContext throws and the catch absorbs it.
            if (!listener_.IsListening) return;

            HttpListenerResponse response = null;
            try
            {
                response = listener_.EndGetContext(result).Response;
                // The next accept is queued before this reply is written, so a failed write
                // doesn't stop the service from listening.
                listener_.BeginGetContext(Answer, null);

                // started_ is rendered with DateTime's default, culture-dependent format.
                byte[] page = Encoding.UTF8.GetBytes("<html><body><h1>DocuRec Sync</h1><p>Service started " + started_ + "</p></body></html>");
                response.ContentType = "text/html; charset=utf-8";
                response.OutputStream.Write(page, 0, page.Length);
                response.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is IOException)
            {
                // response is still null if EndGetContext itself threw.
                response?.Abort();
            }
        }
    }
}
