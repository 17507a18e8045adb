// Stands in for the words API server of the app's maker, which can't be had here. It answers the
// routes that ApiExchanger asks from a tab-separated file with the columns name, translation,
// language code, set name (may be empty) and transcriptions separated by commas.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace WordsApi
{
    public static class WordsApiServer
    {
        /// <summary>
        /// Arguments: the port to listen on at 127.0.0.1, then the data file (words.tsv beside the
        /// program by default).
        /// </summary>
        public static void Main(string[] args)
        {
            var dataPath = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "words.tsv");
            var listener = Start(int.Parse(args[0]), dataPath);
            Console.WriteLine($"Words API stand-in listening on {listener.Prefixes.Single()}");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(int port, string dataPath)
        {
            var words = File.ReadAllLines(dataPath).Select(line => line.Split('\t')).Where(columns => columns.Length == 5).ToList();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception) when (!listener.IsListening)
                    {
                        return;
                    }

                    Answer(context, words);
                }
            });
            return listener;
        }

        /// <summary>
        /// words/{code}/{name}, random/{code} and sets/{code}/{setName}/{index} (in file order); 404
        /// where there is no such word.
        /// </summary>
        private static void Answer(HttpListenerContext context, List<string[]> words)
        {
            var route = context.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            var ofLanguage = words.Where(columns => route.Length > 1 && columns[2] == route[1]).ToList();
            var word = route.Length == 3 && route[0] == "words" ? ofLanguage.FirstOrDefault(columns => columns[0] == route[2])
                : route.Length == 2 && route[0] == "random" && ofLanguage.Any() ? ofLanguage[Random.Shared.Next(ofLanguage.Count)]
                : route.Length == 4 && route[0] == "sets" && int.TryParse(route[3], out var index)
                    ? ofLanguage.Where(columns => columns[3] == route[2]).ElementAtOrDefault(index)
                : null;

            var body = word == null ? string.Empty : JsonSerializer.Serialize(new
            {
                Word = word[0],
                Translation = word[1],
                Transcription = word[4].Split(',', StringSplitOptions.RemoveEmptyEntries)
            });
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = word == null ? 404 : 200;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }
    }
}
