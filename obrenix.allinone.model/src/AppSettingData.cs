/*
 * Keeps the user's application settings as a plain object that is stored as an indented JSON file
 * under the roaming application data folder. Save writes the current instance to the Settings
 * subfolder, creating that folder when it is absent and deleting any older file first. The static
 * Load reads the same path and returns the deserialized instance, or a new default instance on any
 * error or on a null result. Each method builds the path separately, so a change to a folder or
 * file name must be made in both. Failures are logged instead of being thrown to the caller.
 */
using NLog;
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace obrenix.allinone.model
{
    public class AppSettingData
    {

        #region fields

        /// <summary>
        /// Shared by Save and the static Load; both report failures here.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        #endregion fields

        #region constructors

        public AppSettingData() { }

        #endregion constructors

        #region properties

        public bool IsStartWithSystem { get; set; }
        public bool IsStartToTaskIcon { get; set; }
        public bool IsCloseToTaskIcon { get; set; }
        /// <summary>
        /// Initializers set the defaults for a new instance and also for keys missing from the
        /// file, because the deserializer runs the parameterless constructor and then assigns only
        /// the properties it finds.
        /// </summary>
        public bool IsCloseWithExit { get; set; } = true;
        public bool IsSleepNotify { get; set; }
        public bool IsHighRateNotify { get; set; }
        public bool IsDpiNotify { get; set; } = true;
        public bool IsHighBrightnessNotify { get; set; } = true;
        public bool IsFwUpdateNotify { get; set; }
        public bool IsProfileNotify { get; set; } = true;
        public bool IsAppLinkEnabled { get; set; } = true;
        public bool IsFirstRun { get; set; } = true;
        public string CultureName { get; set; } = "zh-Hans";
        public long MainWndHanlder { get; set; }

        /// <summary>
        /// Neither written by Save nor read by Load, so after Load it keeps its default value of
        /// false.
        /// </summary>
        [JsonIgnore]
        public bool IsStartUp { get; set; }

        #endregion properties

        #region methods

        public void Save()
        {
            try
            {
                string name = "AppSettingData.json";
                string appName = "obrenix";
                string productName = "GalraZo H.U.D.";

                // The path is the roaming application data folder, then the two fixed folder
                // names, then Settings. Load must build exactly the same path to find the file.
                string productPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appName, productName);
                string settingsPath = Path.Combine(productPath, "Settings");

                if (!Directory.Exists(settingsPath))
                {
                    // CreateDirectory creates every missing folder in the chain. The
                    // not-content-indexed attribute goes only on the Settings folder, and only
                    // when this call creates it.
                    Directory.CreateDirectory(settingsPath).Attributes |= FileAttributes.NotContentIndexed;
                }

                string filePath = Path.Combine(settingsPath, name);
                if (File.Exists(filePath))
                {
                    // Removing the old file first makes the stream below start from an empty file.
                    // With OpenOrCreate alone, a shorter JSON text would leave old bytes after it.
                    File.Delete(filePath);
                }

                using (var fs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
                {
                    try
                    {
                        // The whole instance is serialized, so every public property except the
                        // ignored one ends up in the file.
                        var data = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(this, new JsonSerializerOptions()
                        {
                            WriteIndented = true
                        }));
                        fs.Write(data, 0, data.Length);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex);
                    }
                    finally
                    {
                        fs.Close();
                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // Access errors and I/O errors, such as a file held open elsewhere, get their own
                // log text. Any other exception is logged whole.
                _logger.Error("权限不足: " + ex.Message);
            }
            catch (IOException ex)
            {
                _logger.Error("文件被占用: " + ex.Message);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        public static AppSettingData Load()
        {
            try
            {
                string name = "AppSettingData.json";
                string appName = "obrenix";
                string productName = "GalraZo H.U.D.";

                string productPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appName, productName);
                string settingsPath = Path.Combine(productPath, "Settings");
                string filePath = Path.Combine(settingsPath, name);

                // When no settings file exists yet, as on a first run, FileMode.Open throws. The
                // catch below logs it and the method returns defaults.
                using (var fs = File.Open(filePath, FileMode.Open))
                {
                    byte[] data = new byte[fs.Length];
                    // The buffer is sized to the full file length and filled by one Read call.
                    fs.Read(data, 0, (int)fs.Length);

                    // A file holding just the JSON literal null deserializes to null, which falls
                    // through to the default object below.
                    var result = JsonSerializer.Deserialize<AppSettingData>(data);
                    fs.Close();

                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            // Reached after any exception or a null result, so callers always get an instance.
            return new AppSettingData();
        }

        #endregion methods
    }
}
