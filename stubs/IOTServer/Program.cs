// Stand-in for the IoT platform (not available here): one console program on 127.0.0.1 with the
// HTTP API on port 8086, the MQTT broker on port 1883, and the devices. State is seeded from
// data.json beside it and kept in memory only.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

namespace IOTServer
{
    public static class Program
    {
        public const int HttpPort = 8086;
        public const int MqttPort = 1883;

        public static async Task Main()
        {
            string file = Path.Combine(AppContext.BaseDirectory, "data.json");
            Seed seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(file));
            Platform platform = new Platform(seed);
            await new Devices(platform, seed).StartAsync(MqttPort);

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + HttpPort + "/");
            listener.Start();
            Console.WriteLine("IOTServer: HTTP on 127.0.0.1:" + HttpPort + ", MQTT on 127.0.0.1:" + MqttPort);
            while (true)
            {
                HttpListenerContext ctx = await listener.GetContextAsync();
                _ = Task.Run(() => Serve(platform, ctx));
            }
        }

        private static void Serve(Platform platform, HttpListenerContext ctx)
        {
            try
            {
                string text = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                JsonObject body = text.Length > 0 ? JsonNode.Parse(text) as JsonObject : null;
                JsonObject reply = platform.Handle(ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath,
                    HttpUtility.ParseQueryString(ctx.Request.Url.Query), body);
                Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " " + text + " -> " + (reply?.ToJsonString() ?? "404"));
                if (reply == null)
                    ctx.Response.StatusCode = 404;
                byte[] bytes = Encoding.UTF8.GetBytes(reply?.ToJsonString() ?? "{}");
                ctx.Response.ContentType = "application/json";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception ex)
            {
                Console.WriteLine("error: " + ex.Message);
                ctx.Response.StatusCode = 400;
            }
            finally
            {
                ctx.Response.Close();
            }
        }
    }
}
