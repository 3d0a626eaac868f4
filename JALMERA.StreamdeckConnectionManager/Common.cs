/*
 * Shared port numbers: main connection 9123, theme editor connection 9124.
 */
namespace JALMERA.StreamdeckConnectionManager
{
    internal static class Common
    {
        public static int Port => 9123;
        public static int EditorPort => 9124;
    }
}
