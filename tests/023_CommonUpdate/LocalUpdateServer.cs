/*
 * Serves in-memory files over HTTP on a loopback port for the update tests. The constructor picks
 * a free port, starts an HttpListener on it and launches a background accept loop. Each request is
 * answered on its own task, but every answer waits on a gate that Open releases, so event handlers
 * can be wired up before any reply. Files may be registered at any time before Open; unknown paths
 * get 404, and Dispose ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Tests.CommonUpdate
{
    /// <summary>
    /// An HTTP listener on 127.0.0.1 that serves fixed files by path. Answers wait until Open is
    /// called, so a test can subscribe to a model before the model's request comes back.
    /// </summary>
    internal sealed class LocalUpdateServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();
        private readonly TaskCompletionSource<bool> _open = new TaskCompletionSource<bool>();

        public string BaseUrl { get; }

        public LocalUpdateServer()
        {
            // Binding to port 0 lets the OS choose a free port, which is read back and then
            // released so HttpListener can claim it.
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            var port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();

            BaseUrl = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            Task.Run(ServeAsync);
        }

        public void Serve(string path, string text) => Serve(path, Encoding.UTF8.GetBytes(text));

        public void Serve(string path, byte[] content) => _files[path] = content;

        public void Open() => _open.TrySetResult(true);

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // Closing the listener in Dispose makes this await throw, and that exception
                    // is what ends the loop.
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                // The answer is not awaited, so a request parked at the gate does not stop the
                // loop from accepting the next one.
                _ = Task.Run(() => AnswerAsync(context));
            }
        }

        private async Task AnswerAsync(HttpListenerContext context)
        {
            // Requests that arrived before Open stay parked here until the task completes;
            // TrySetResult makes a second Open call harmless.
            await _open.Task;
            var response = context.Response;

            if (_files.TryGetValue(context.Request.Url.AbsolutePath, out var content))
            {
                response.ContentLength64 = content.Length;
                // A HEAD request still gets the Content-Length header, so a client can learn the
                // size without receiving the body.
                if (context.Request.HttpMethod != "HEAD")
                {
                    await response.OutputStream.WriteAsync(content, 0, content.Length);
                }
            }
            else
            {
                response.StatusCode = 404;
            }

            response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
