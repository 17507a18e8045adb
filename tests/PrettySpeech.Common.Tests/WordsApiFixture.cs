using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using PrettySpeech.Common.Servicies.Api;
using WordsApi;

namespace PrettySpeech.Common.Tests
{
    /// <summary>
    /// Starts the words API stand-in on a free 127.0.0.1 port with its own data file.
    /// </summary>
    public class WordsApiFixture : IDisposable
    {
        private readonly HttpListener _listener;

        public WordsApiFixture()
        {
            _listener = WordsApiServer.Start(FreePort(), Path.Combine(AppContext.BaseDirectory, "words.tsv"));
            Api = new ApiExchanger(new HttpClient { BaseAddress = new Uri(_listener.Prefixes.Single()) });
        }

        public ApiExchanger Api { get; }

        /// <summary>
        /// An API on a free port where nothing listens.
        /// </summary>
        public static ApiExchanger Unreachable() =>
            new ApiExchanger(new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{FreePort()}/") });

        public void Dispose() => _listener.Close();

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
