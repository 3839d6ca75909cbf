// Stand-in for the Logentries NLog plug-in (not served; the Logentries service can't be reached here):
// writes each rendered event, behind its token, to standard error.
using System;

namespace NLog.Targets
{
    public class LogentriesTarget : TargetWithLayout
    {
        public string Token { get; set; }

        /// <summary>
        /// Ignored here, unlike the plug-in.
        /// </summary>
        public bool Ssl { get; set; }

        protected override void Write(LogEventInfo logEvent)
        {
            Console.Error.WriteLine(Token + " " + Layout.Render(logEvent));
        }
    }
}
