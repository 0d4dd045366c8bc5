// Stand-in for the N-Genius card terminal: answers GET /information on localhost with {"merchantName": name},
// and anything else with 404 {"message"}. Run as `NGenius.Terminal.exe <port> <merchant name>`, or start it in-process.
using System;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace NGenius.Terminal
{
    public sealed class Terminal : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _merchantName;

        public Terminal(int port, string merchantName)
        {
            _merchantName = merchantName;
            _listener.Prefixes.Add($"http://localhost:{port}/");
            _listener.Start();
            _listener.BeginGetContext(Answer, null);
        }

        public static void Main(string[] args)
        {
            using (new Terminal(int.Parse(args[0]), args[1]))
            {
                Console.WriteLine($"N-Genius terminal \"{args[1]}\" listens on http://localhost:{args[0]}/ (Enter stops it)");
                Console.ReadLine();
            }
        }

        private void Answer(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(Answer, null);
            }
            catch (Exception) when (!_listener.IsListening)
            {
                return;
            }

            var request = context.Request;
            var found = request.HttpMethod == "GET" && request.Url.AbsolutePath == "/information";
            object body = found
                ? new { merchantName = _merchantName }
                : new { message = $"{request.HttpMethod} {request.Url.AbsolutePath} is not found" };
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            context.Response.StatusCode = found ? 200 : 404;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
