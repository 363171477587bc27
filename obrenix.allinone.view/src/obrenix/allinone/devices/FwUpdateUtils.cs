/*
 * Checks a URL for firmware version metadata and installs the described update package on request.
 * CheckForUpdatesAsync reads camel-cased JSON into an FwVersionItem, or returns null after logging
 * any failure. The caller then hands that item to ApplyUpdateAsync. That method streams the
 * package to a fixed temp zip while reporting percent progress, then checks the file's SHA-256
 * against the item's Sha256. If the hash matches, it extracts the zip over the application's base
 * directory and runs the item's Exec. Results reach the caller through the messageNotify callback,
 * not through exceptions.
 */
using obrenix.allinone.resources.Languange;
using obrenix.allinone.viewmodel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace obrenix.allinone.devices
{
    public class FwUpdateUtils
    {
        /// <summary>
        /// Camel-case naming lets JSON keys such as "version" or "sha256" bind to the Version and
        /// Sha256 properties.
        /// </summary>
        private JsonSerializerOptions _options;
        public FwUpdateUtils()
        {
            _options = new()
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase
            };
        }

        private static FwUpdateUtils? _instance;
        /// <summary>
        /// Creates one shared instance on first access and returns it on every later call.
        /// </summary>
        public static FwUpdateUtils Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FwUpdateUtils();
                }
                return _instance;
            }
        }

        private NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Returns null when the status is not a success, when the body deserializes to null or has
        /// an empty Version, or when any exception is caught and logged, so callers must check for
        /// null.
        /// </summary>
        public async Task<FwVersionItem> CheckForUpdatesAsync(string url)
        {
            // The client is disposed when the method returns.
            using var httpClient = new HttpClient
            {
                Timeout = TimeSpan.FromMinutes(10)
            };
            try
            {
                var response = await httpClient.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsByteArrayAsync();
                    var item = JsonSerializer.Deserialize<FwVersionItem>(Encoding.UTF8.GetString(content), _options);
                    if (null != item && !string.IsNullOrEmpty(item.Version))
                    {
                        return item;
                    }
                }
            }
            catch (HttpRequestException ex)
            {
                _logger.Error($"无法获取更新信息，请检查您的网络连接。");
                _logger.Error(ex.Message);
                _logger.Error(ex.StackTrace);
            }
            catch (JsonException ex)
            {
                _logger.Error($"更新信息格式不正确。");
                _logger.Error(ex.Message);
                _logger.Error(ex.StackTrace);
            }
            catch (Exception ex)
            {
                _logger.Error($"获取新版本信息失败。");
                _logger.Error(ex.Message);
                _logger.Error(ex.StackTrace);
            }
            return null;
        }
        public async Task ApplyUpdateAsync(Action<double> progressNotify, Action<bool, string> messageNotify, FwVersionItem versionItem)
        {
            try
            {
                string tempFile = Path.Combine(Path.GetTempPath(), "fwupdate.zip");
                using (var httpClient = new HttpClient())
                {
                    // ResponseHeadersRead returns once the headers arrive, so the body is streamed
                    // in chunks below instead of being buffered whole.
                    var response = await httpClient.GetAsync(versionItem.Url, HttpCompletionOption.ResponseHeadersRead);
                    if (!response.IsSuccessStatusCode)
                    {
                        _logger.Error($"Get new version info fail。");
                        messageNotify.Invoke(false, "UpdateFail");
                        return;
                    }
                    using (var fileStream = new FileStream(tempFile, FileMode.Create, FileAccess.Write, FileShare.None))
                    using (var stream = await response.Content.ReadAsStreamAsync())
                    {
                        // When the server sends no Content-Length, this is 0; per-chunk progress
                        // is then skipped and only the final 100 is reported.
                        var totalBytes = response.Content.Headers.ContentLength ?? 0;
                        var buffer = new byte[8192];
                        var bytesRead = 0;
                        double totalBytesRead = 0;
                        while ((bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            await fileStream.WriteAsync(buffer, 0, bytesRead);
                            totalBytesRead += bytesRead;
                            if (totalBytes > 0)
                            {
                                // totalBytesRead is a double, so the division is not truncated:
                                // for example, 4096 of 16384 bytes gives 0.25 × 100 = 25.
                                var progressPercentage = (totalBytesRead / totalBytes) * 100;
                                progressNotify.Invoke(progressPercentage);
                            }
                        }
                        // The file must be closed before hashing, because it was opened with
                        // FileShare.None and File.OpenRead could not open it again while it stays
                        // open.
                        fileStream.Close();
                        fileStream.Dispose();
                        progressNotify.Invoke(100);
                        await Task.Delay(500);

                        // A mismatch returns before extraction, so the base directory is left
                        // unchanged.
                        if (!ValidateSHA256(tempFile, versionItem.Sha256))
                        {
                            _logger.Error($"Update zip package damaged。");
                            messageNotify.Invoke(false, "UpdateFail");
                            return;
                        }
                        else
                        {
                            messageNotify.Invoke(false, "Unziping");
                            // The overwrite flag replaces existing files of the same name in the
                            // application directory.
                            ZipFile.ExtractToDirectory(tempFile, AppDomain.CurrentDomain.BaseDirectory, true);
                            var execPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, versionItem.Exec);
                            if (File.Exists(execPath))
                            {
                                // The flag is true only here, right before the updater starts;
                                // every interim or failure message passes false.
                                messageNotify.Invoke(true, "Updating");
                                // Passes the current language, Bin and Version as space-separated
                                // arguments.
                                var process = Process.Start(new ProcessStartInfo()
                                {
                                    FileName = execPath,
                                    UseShellExecute = false,
                                    Verb = "runas",
                                    Arguments = $"{LanguangeManager.Instance.Languange} {versionItem.Bin} {versionItem.Version}"
                                });
                                if (process != null)
                                {
                                    // The returned task completes only after the launched updater
                                    // exits.
                                    await process.WaitForExitAsync();
                                }
                            }
                            else
                            {
                                _logger.Error($@"lost {versionItem.Exec}");
                                messageNotify.Invoke(false, "UpdateFail");
                            }
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from download, hashing, extraction or launch is reported as
                // "UpdateFail".
                messageNotify.Invoke(false, "UpdateFail");
                _logger.Error(ex.Message);
                _logger.Error(ex.StackTrace);
            }
        }
        /// <summary>
        /// Hashes the whole file and formats it as lowercase hex without dashes. For example, bytes
        /// 0xAB 0x01 become "AB-01" and then "ab01". The expected value is also lowercased, so the
        /// comparison ignores case.
        /// </summary>
        private bool ValidateSHA256(string filePath, string expectedHash)
        {
            using (var stream = File.OpenRead(filePath))
            using (var sha256 = SHA256.Create())
            {
                var hash = sha256.ComputeHash(stream);
                string fileHash = BitConverter.ToString(hash).Replace("-", "").ToLower();
                return fileHash == expectedHash.ToLower();
            }
        }
    }
}
