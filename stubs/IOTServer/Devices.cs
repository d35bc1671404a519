// Stand-in for the platform's MQTT broker and for the devices behind it (neither is available
// here). A device hears client/device/eg8000/<sn>/data/down; on devRemoteCtl an online device
// opens its web, flow-editor, SCADA and VPN ports on this machine and, about a second later,
// answers on .../data/up. Heartbeats get no answer, and an offline device never answers.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Protocol;
using MQTTnet.Server;

namespace IOTServer
{
    public class Devices
    {
        private const string TopicPrefix = "client/device/eg8000/";
        private readonly Platform platform;
        private readonly Seed seed;
        private readonly HashSet<int> openPorts = new HashSet<int>();
        private MqttServer broker;

        public Devices(Platform platform, Seed seed)
        {
            this.platform = platform;
            this.seed = seed;
        }

        public async Task StartAsync(int port)
        {
            MqttServerFactory factory = new MqttServerFactory();
            MqttServerOptions options = factory.CreateServerOptionsBuilder()
                .WithDefaultEndpoint()
                .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback)
                .WithDefaultEndpointBoundIPV6Address(IPAddress.IPv6Loopback)
                .WithDefaultEndpointPort(port)
                .Build();
            broker = factory.CreateMqttServer(options);
            broker.ValidatingConnectionAsync += e =>
            {
                if (e.UserName != seed.mqttUser || e.Password != seed.mqttPassword)
                    e.ReasonCode = MqttConnectReasonCode.BadUserNameOrPassword;
                return Task.CompletedTask;
            };
            broker.InterceptingPublishAsync += e =>
            {
                OnPublish(e.ApplicationMessage.Topic, Encoding.UTF8.GetString(e.ApplicationMessage.Payload));
                return Task.CompletedTask;
            };
            await broker.StartAsync();
        }

        private void OnPublish(string topic, string payload)
        {
            if (!topic.StartsWith(TopicPrefix) || !topic.EndsWith("/data/down"))
                return;
            string sn = topic.Substring(TopicPrefix.Length, topic.Length - TopicPrefix.Length - "/data/down".Length);
            Device device = platform.FindDevice(sn);
            JsonNode request;
            try { request = JsonNode.Parse(payload); } catch { return; }
            Console.WriteLine("device " + sn + " <- " + payload);
            if (device == null || device.online != 1 || request?["msgType"]?.ToString() != "devRemoteCtl")
                return;
            string id = request["mesID"]?.ToString() ?? "";
            OpenPort(device.webPort, device, true);
            OpenPort(device.noderedPort, device, true);
            OpenPort(device.fuxaPort, device, true);
            OpenPort(device.vpnPort, device, false);
            Task.Delay(1000).ContinueWith(_ => Reply(TopicPrefix + sn + "/data/up",
                "{\"msgID\":\"" + id + "\",\"data\":{\"nodeRedState\":\"0\",\"vpnState\":\"0\"}}"));
        }

        private void Reply(string topic, string payload)
        {
            Console.WriteLine("device -> " + topic + " " + payload);
            MqttApplicationMessage message = new MqttApplicationMessageBuilder().WithTopic(topic).WithPayload(payload).Build();
            broker.InjectApplicationMessage(new InjectedMqttApplicationMessage(message) { SenderClientId = "devices" }, CancellationToken.None);
        }

        /// <summary>
        /// Listens on 127.0.0.1:port once. A page port answers any request with a one-line page
        /// naming the device and port; the VPN port only accepts the connection.
        /// </summary>
        private void OpenPort(int port, Device device, bool page)
        {
            lock (openPorts)
            {
                if (port <= 0 || !openPorts.Add(port))
                    return;
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("device " + device.sn + " opened port " + port);
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(client, port, device, page));
                }
            });
        }

        private static void Serve(TcpClient client, int port, Device device, bool page)
        {
            using (client)
            {
                if (!page)
                {
                    Thread.Sleep(1000);
                    return;
                }
                try
                {
                    NetworkStream stream = client.GetStream();
                    byte[] buffer = new byte[4096];
                    stream.ReadTimeout = 2000;
                    stream.Read(buffer, 0, buffer.Length);
                    string body = "<html><body>" + WebUtility.HtmlEncode(device.name + " (" + device.sn + ") on port " + port) + "</body></html>\n";
                    string head = "HTTP/1.1 200 OK\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: " + Encoding.UTF8.GetByteCount(body) + "\r\nConnection: close\r\n\r\n";
                    byte[] answer = Encoding.UTF8.GetBytes(head + body);
                    stream.Write(answer, 0, answer.Length);
                }
                catch
                {
                }
            }
        }
    }
}
