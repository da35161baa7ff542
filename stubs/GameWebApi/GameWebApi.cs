// Stand-in for the game's web API: an HTTP server on 127.0.0.1 with the two TapTap endpoints the
// client calls. /oauth/taptap/user signs a TapTap account in and answers with a token it issues;
// /oauth/taptap/user/bind answers "绑定成功" for a bearer token it issued.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace GameWebApiStandIn
{
    public class GameWebApi : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();

        public string Address { get; }

        /// <summary>Serves at the address, such as http://127.0.0.1:5080.</summary>
        public GameWebApi(string address)
        {
            Address = address.TrimEnd('/');
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            Task.Run(Serve);
        }

        public static GameWebApi OnFreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return new GameWebApi("http://127.0.0.1:" + port);
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                Answer(context);
            }
        }

        void Answer(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            int status = 200;
            string body;
            switch (context.Request.Url.AbsolutePath)
            {
                case "/oauth/taptap/user" when !string.IsNullOrEmpty(query["code"]) && !string.IsNullOrEmpty(query["key"]):
                    string token = Guid.NewGuid().ToString("N");
                    tokens[token] = query["code"];
                    body = JsonConvert.SerializeObject(new { Token = token });
                    break;
                case "/oauth/taptap/user/bind":
                    string bearer = context.Request.Headers["Authorization"]?.Replace("Bearer ", "");
                    body = bearer != null && tokens.ContainsKey(bearer) ? "绑定成功" : "登录已失效,请重新登录";
                    break;
                default:
                    status = 400;
                    body = "bad request";
                    break;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose() => listener.Close();
    }
}
