/*
 * Starts the InaCorsServer stub as a child dotnet process over a private copy of the data files on
 * a free loopback port, waits until it answers, then exports its address and the first user's
 * credentials as environment variables. Edit rewrites a data file in that copy for the length of a
 * test and returns a handle that writes the old text back. Dispose stops the process tree and
 * deletes the copy.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;

namespace InaCors.Tests
{
    // Runs stubs/InaCorsServer (built beside the tests) on a free loopback port over a copy of its data,
    // and points the app's settings at it.
    public sealed class InaCorsServerFixture : IDisposable
    {
        readonly Process server;

        /// <summary>
        /// A fresh directory per fixture keeps edits from touching the data beside the tests or
        /// another run.
        /// </summary>
        public string DataPath { get; } = Path.Combine(Path.GetTempPath(), "inacors-" + Guid.NewGuid().ToString("N"));

        public InaCorsServerFixture()
        {
            Directory.CreateDirectory(DataPath);
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data")))
            {
                File.Copy(file, Path.Combine(DataPath, Path.GetFileName(file)));
            }
            // Port 0 makes the system pick a free port; the listener is stopped so the server can
            // bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // DOTNET_HOST_PATH, when set, names the dotnet host running the tests; otherwise
            // "dotnet" is found on the PATH.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "InaCorsServer.dll"));
            start.ArgumentList.Add(port.ToString());
            start.ArgumentList.Add(DataPath);
            server = Process.Start(start);
            // Redirected output is read and discarded so full pipes cannot block the server.
            server.OutputDataReceived += (s, e) => { };
            server.ErrorDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();

            string address = "http://127.0.0.1:" + port;
            using (var client = new HttpClient())
            {
                // Polls every 100 ms, about 30 seconds at most; once 300 tries are used or the
                // server has exited, the exception escapes and the fixture fails.
                for (int i = 0; ; i++)
                {
                    try
                    {
                        client.GetStringAsync(address + "/mobilecors/nrtkserverhostname.txt").Wait();
                        break;
                    }
                    catch (AggregateException) when (i < 300 && !server.HasExited)
                    {
                        Thread.Sleep(100);
                    }
                }
            }

            // Takes the first entry of the users.json array.
            JsonElement user = JsonDocument.Parse(File.ReadAllText(Path.Combine(DataPath, "users.json"))).RootElement[0];
            Environment.SetEnvironmentVariable("INACORS_SERVER", address);
            Environment.SetEnvironmentVariable("INACORS_USER", user.GetProperty("username").GetString());
            Environment.SetEnvironmentVariable("INACORS_PASSWORD", user.GetProperty("password").GetString());
        }

        // Changes a data file for the length of a test; disposing puts it back.
        public IDisposable Edit(string name, string oldText, string newText)
        {
            // The old text is read before the write so Restore can put it back; Replace changes
            // every occurrence, and none if oldText is absent.
            string path = Path.Combine(DataPath, name), text = File.ReadAllText(path);
            File.WriteAllText(path, text.Replace(oldText, newText));
            return new Restore(() => File.WriteAllText(path, text));
        }

        sealed class Restore : IDisposable
        {
            readonly Action action;
            public Restore(Action action) { this.action = action; }
            public void Dispose() => action();
        }

        public void Dispose()
        {
            // Kill(true) ends the whole process tree, and waiting for exit lets the data directory
            // be deleted afterwards.
            server.Kill(true);
            server.WaitForExit();
            Directory.Delete(DataPath, true);
        }
    }
}
