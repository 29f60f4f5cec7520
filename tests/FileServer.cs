/*
 * Runs a small in-process HTTP server for tests. Put stores a UTF-8 body under a path, and a
 * background loop answers each request with that body and status 200, or with 404 and no body.
 * FreePort and TempDir give tests an unused local port and a fresh temporary folder. Dispose
 * closes the listener, which ends the serving loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace MeldeRen.Tests
{
    /// <summary>
    /// Serves the files put into it from this process on 127.0.0.1 and a free port, 404 for any other path.
    /// </summary>
    public sealed class FileServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Bodies keyed by absolute request path, such as "/launcher/launcher.xml"; locked because
        /// Put and the serving loop can run on different threads.
        /// </summary>
        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();

        public string Url { get; }

        public FileServer()
        {
            // The probed port is free at this moment, so the listener started next can bind it.
            Url = "http://127.0.0.1:" + FreePort();
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            // Serve runs on the thread pool, so the constructor returns as soon as the listener is
            // started.
            Task.Run(Serve);
        }

        /// <summary>A port that nothing listens on, so a connection to it is refused.</summary>
        public static int FreePort()
        {
            // Port 0 asks the operating system for any unused port; stopping the probe leaves that
            // port free.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public static string TempDir()
        {
            // A GUID-named folder gives each test its own empty directory.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }

        public void Put(string path, string text)
        {
            lock (_files) _files[path] = Encoding.UTF8.GetBytes(text);
        }

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                // GetContextAsync throws once Dispose closes the listener, and that exception ends
                // the loop.
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                byte[] body;
                // The key is AbsolutePath, so a query string in the request does not change the
                // lookup.
                lock (_files) _files.TryGetValue(context.Request.Url.AbsolutePath, out body);
                context.Response.StatusCode = body == null ? 404 : 200;
                if (body != null)
                    context.Response.OutputStream.Write(body, 0, body.Length);
                // Closing the response sends it even when no body was written, as for a 404.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
