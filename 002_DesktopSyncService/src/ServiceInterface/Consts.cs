/*
 * HttpListener prefixes must end in a slash; the client loads this address too.
 */
namespace VellaRia.Desktop.DocuRec.ServiceInterface
{
    public static class Consts
    {
        public const string DesktopHost = "http://localhost:8732/";
    }
}
