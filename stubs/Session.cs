// Stand-in for the decoder of the web service's secret, which is not in the source and is not to
// be had. It decodes nothing: gc hands its argument back unchanged.
namespace GalriLix
{
    internal static class Session
    {
        internal static string gc(string encoded)
        {
            return encoded;
        }
    }
}
