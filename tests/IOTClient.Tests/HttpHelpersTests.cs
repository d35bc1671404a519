using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using HttpHelper;
using Xunit;

namespace IOTClient.Tests
{
    /// <summary>
    /// HttpHelpers against a real listener on 127.0.0.1. The view models read the platform's
    /// replies through these two calls and show "check the network" when they return null.
    /// </summary>
    public class HttpHelpersTests
    {
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Serves one request in the background: reply writes the answer. Returns the base URL.
        /// </summary>
        private static string ServeOnce(Action<HttpListenerContext> reply)
        {
            string prefix = "http://127.0.0.1:" + FreePort() + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(() =>
            {
                HttpListenerContext ctx = listener.GetContext();
                try { reply(ctx); ctx.Response.Close(); } catch { }
                listener.Stop();
            });
            return prefix.TrimEnd('/');
        }

        private static void Write(HttpListenerContext ctx, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.ContentType = "application/json";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        [Fact]
        public void GetHttpResponse_returns_the_body_of_the_requested_url()
        {
            string url = ServeOnce(ctx => Write(ctx, "{\"code\":0,\"path\":\"" + ctx.Request.Url.PathAndQuery + "\"}"));

            string body = HttpHelpers.GetHttpResponse(url + "/client/terminal/account/?user=U1", 6000);

            Assert.Equal("{\"code\":0,\"path\":\"/client/terminal/account/?user=U1\"}", body);
        }

        [Fact]
        public void Postdata_posts_the_json_body_and_returns_the_reply()
        {
            string seen = null, method = null, type = null;
            string url = ServeOnce(ctx =>
            {
                method = ctx.Request.HttpMethod;
                type = ctx.Request.ContentType;
                seen = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                Write(ctx, "{\"code\":3}");
            });

            string body = HttpHelpers.Postdata("{\"user\":\"U1\",\"psk\":\"secret\"}", url + "/client/terminal/login");

            Assert.Equal("{\"code\":3}", body);
            Assert.Equal("POST", method);
            Assert.StartsWith("application/json", type);
            Assert.Equal("{\"user\":\"U1\",\"psk\":\"secret\"}", seen);
        }

        [Fact]
        public void Both_return_null_when_the_server_cannot_be_reached()
        {
            string url = "http://127.0.0.1:" + FreePort();

            Assert.Null(HttpHelpers.GetHttpResponse(url + "/client/terminal/account/?user=U1", 6000));
            Assert.Null(HttpHelpers.Postdata("{}", url + "/client/terminal/login"));
        }

        [Fact]
        public void Both_return_null_when_the_server_answers_with_an_error_status()
        {
            string url = ServeOnce(ctx => { ctx.Response.StatusCode = 500; Write(ctx, "{\"code\":0}"); });
            Assert.Null(HttpHelpers.GetHttpResponse(url + "/x", 6000));

            url = ServeOnce(ctx => { ctx.Response.StatusCode = 404; Write(ctx, "{\"code\":0}"); });
            Assert.Null(HttpHelpers.Postdata("{}", url + "/x"));
        }

        [Fact]
        public void GetHttpResponse_returns_null_when_the_answer_comes_after_the_timeout()
        {
            string url = ServeOnce(ctx => { Thread.Sleep(1500); Write(ctx, "{\"code\":0}"); });

            string body = HttpHelpers.GetHttpResponse(url + "/slow", 300);

            Assert.Null(body);
        }
    }
}
