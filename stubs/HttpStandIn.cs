// Base of the stand-in servers for the remote services (Vensoft, Vendon): a small HTTP server on
// 127.0.0.1 (System.Net.HttpListener) that records every request and answers from the derived class.
// Start(0) takes a free port; the server stops by itself after its lifetime (default one minute).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIns
{
    public class StandInRequest
    {
        public string Method { get; set; }
        public string Path { get; set; }
        public Dictionary<string, string> Headers { get; set; }
        public string Body { get; set; }
    }

    public abstract class HttpStandIn : IDisposable
    {
        private HttpListener listener;
        private Thread thread;
        private Timer lifetime;
        private readonly Dictionary<string, Tuple<int, string>> answers = new Dictionary<string, Tuple<int, string>>();
        private readonly List<StandInRequest> requests = new List<StandInRequest>();

        public string BaseAddress { get; private set; }

        /// <summary>Every request received, in order.</summary>
        public IReadOnlyList<StandInRequest> Requests { get { lock (requests) return requests.ToArray(); } }

        /// <summary>Starts on 127.0.0.1:port (0 = a free port) and returns the base address.</summary>
        public string Start(int _Port = 0, TimeSpan? _Lifetime = null)
        {
            if (_Port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                _Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseAddress = "http://127.0.0.1:" + _Port + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(BaseAddress);
            listener.Start();
            thread = new Thread(Run) { IsBackground = true, Name = GetType().Name };
            thread.Start();
            lifetime = new Timer(_ => Stop(), null, _Lifetime ?? TimeSpan.FromMinutes(1), Timeout.InfiniteTimeSpan);
            return BaseAddress;
        }

        public void Stop()
        {
            var l = Interlocked.Exchange(ref listener, null);
            if (l == null) return;
            lifetime?.Dispose();
            try { l.Stop(); l.Close(); } catch (ObjectDisposedException) { }
        }

        public void Dispose() => Stop();

        /// <summary>Answers the next requests of this method and path with the given status and body.</summary>
        public void Answer(string _Method, string _Path, int _Status, string _Body = null)
        {
            lock (answers) answers[_Method.ToUpperInvariant() + " " + _Path] = Tuple.Create(_Status, _Body);
        }

        /// <summary>Answers a request: status and JSON body (null = empty).</summary>
        protected abstract Tuple<int, string> Handle(StandInRequest _Request);

        private void Run()
        {
            var l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext context;
                try { context = l.GetContext(); }
                catch (Exception) { return; }
                try { Serve(context); }
                catch (Exception) { }
            }
        }

        private void Serve(HttpListenerContext _Context)
        {
            var request = new StandInRequest
            {
                Method = _Context.Request.HttpMethod,
                Path = _Context.Request.Url.AbsolutePath,
                Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase),
            };
            foreach (string key in _Context.Request.Headers.AllKeys) request.Headers[key] = _Context.Request.Headers[key];
            using (var reader = new StreamReader(_Context.Request.InputStream, Encoding.UTF8))
                request.Body = reader.ReadToEnd();
            lock (requests) requests.Add(request);

            Tuple<int, string> answer;
            lock (answers) answers.TryGetValue(request.Method + " " + request.Path, out answer);
            if (answer == null)
            {
                try { answer = Handle(request); }
                catch (Exception ex) { answer = Tuple.Create(500, ex.Message); }
            }

            _Context.Response.StatusCode = answer.Item1;
            byte[] bytes = Encoding.UTF8.GetBytes(answer.Item2 ?? "");
            _Context.Response.ContentType = "application/json; charset=utf-8";
            _Context.Response.ContentLength64 = bytes.Length;
            _Context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            _Context.Response.OutputStream.Close();
        }

        protected static Tuple<int, string> Status(int _Status, string _Body = null) => Tuple.Create(_Status, _Body);
    }
}
