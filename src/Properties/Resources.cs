/*
 * Each property reads a zip embedded in this assembly into a new byte array on every access, so
 * each read copies the whole package again.
 */
using System.IO;

namespace IOTClient.Properties
{
    /// <summary>
    /// The SSH upgrade packages, embedded from Resources/*.zip.
    /// </summary>
    internal class Resources
    {
        internal static byte[] node_red_replace => Read("node_red_replace");
        internal static byte[] webserver_replace => Read("webserver_replace");
        internal static byte[] capp_replace => Read("capp_replace");

        private static byte[] Read(string name)
        {
            // A resource name that is not in the assembly gives a null stream, and CopyTo then
            // throws.
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("IOTClient.Resources." + name + ".zip"))
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
