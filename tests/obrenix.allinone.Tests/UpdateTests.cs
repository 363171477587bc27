/*
 * Runs the firmware update flow end to end against a throwaway local HTTP server that serves an
 * in-memory map of paths to bytes. The test publishes a manifest pointing back at that server,
 * checks that it yields a newer version, and checks that a missing manifest yields null. It then
 * applies a damaged package and expects a single failure message.
 */
using obrenix.allinone.devices;
using System.Net;
using System.Text;
using Xunit;

namespace obrenix.allinone.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// Serves the given paths on 127.0.0.1 until disposed.
        /// </summary>
        private sealed class LocalServer : IDisposable
        {
            private readonly HttpListener _listener = new();
            public string Prefix { get; }

            public LocalServer(Dictionary<string, byte[]> files)
            {
                // The port is drawn from 20000 to 59999 with no retry, so a clash makes Start
                // throw.
                var port = new Random().Next(20000, 60000);
                Prefix = $"http://127.0.0.1:{port}/";
                _listener.Prefixes.Add(Prefix);
                _listener.Start();
                Task.Run(async () =>
                {
                    while (_listener.IsListening)
                    {
                        var context = await _listener.GetContextAsync();
                        // The map is read on every request, so entries added after construction
                        // are still served.
                        var found = files.TryGetValue(context.Request.Url!.AbsolutePath, out var body);
                        context.Response.StatusCode = found ? 200 : 404;
                        if (found) await context.Response.OutputStream.WriteAsync(body);
                        context.Response.Close();
                    }
                });
            }

            public void Dispose() => _listener.Stop();
        }

        [Fact]
        public async Task UpdateCheck_FindsTheOfferedVersion_AndADamagedPackageFails()
        {
            var files = new Dictionary<string, byte[]> { ["/package.zip"] = Encoding.UTF8.GetBytes("not the package") };
            using var server = new LocalServer(files);
            // The manifest is added only after the server starts because its package URL needs the
            // chosen Prefix.
            files["/fwupdate.json"] = Encoding.UTF8.GetBytes(
                $"{{\"version\":\"1.25\",\"exec\":\"updater.exe\",\"bin\":\"fw.bin\",\"sha256\":\"{new string('0', 64)}\",\"url\":\"{server.Prefix}package.zip\"}}");

            var item = await FwUpdateUtils.Instance.CheckForUpdatesAsync(server.Prefix + "fwupdate.json");
            Assert.NotNull(item);
            Assert.True(new Version(item.Version) > new Version("1.19"));
            Assert.Null(await FwUpdateUtils.Instance.CheckForUpdatesAsync(server.Prefix + "missing.json"));

            var messages = new List<(bool, string)>();
            double lastProgress = 0;
            await FwUpdateUtils.Instance.ApplyUpdateAsync(p => lastProgress = p, (ok, msg) => messages.Add((ok, msg)), item);
            // Progress is expected to reach 100 even though the update fails.
            Assert.Equal(100, lastProgress);
            // Exactly one message is expected, and it must be a failure.
            Assert.Equal([(false, "UpdateFail")], messages);
        }
    }
}
