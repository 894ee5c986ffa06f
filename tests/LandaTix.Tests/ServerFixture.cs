using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// The tests that drive the program's windows run one at a time on the one UI thread.
    /// </summary>
    [CollectionDefinition("ui")]
    public class UiCollection
    {
    }

    /// <summary>
    /// The server stand-in (stubs/Server) on 127.0.0.1:8080, the port the client builds every
    /// server address with; each session gets a fresh one, so no test sees another's chats.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public const string Url = "http://127.0.0.1:8080";
        private readonly Process process;

        public ServerFixture()
        {
            // A stand-in left running by another process would answer in this one's place.
            try { Get("/ds/query?accountid=100100"); throw new InvalidOperationException("port 8080 is held by another process"); }
            catch (WebException) { }
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string exe = Path.GetFullPath(Path.Combine(dir, "..", "..", "..", "..", "stubs", "Server", "bin", "Debug", "LandaTix.Server.exe"));
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" 8080")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            process.OutputDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    Get("/ds/query?accountid=100100");
                    return;
                }
                catch (WebException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("server stand-in did not start");
        }

        public static JObject Get(string path)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
                return JObject.Parse(client.DownloadString(Url + path));
        }

        public static JObject Post(string path, object body)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                return JObject.Parse(client.UploadString(Url + path, JObject.FromObject(body).ToString()));
            }
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit(5000);
        }
    }
}
