using obrenix.allinone.model;
using obrenix.allinone.resources.Languange;
using Xunit;

namespace obrenix.allinone.Tests
{
    public class SettingsTests
    {
        // AppSettingData lives under the user's application data folder: a temporary one here.
        private static readonly string ConfigHome = Directory.CreateTempSubdirectory().FullName;

        static SettingsTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
        }

        [Fact]
        public void AppSettingData_SavedIsLoadedBack_AndDefaultsWhenMissingOrBroken()
        {
            var missing = AppSettingData.Load();
            Assert.True(missing.IsCloseWithExit);
            Assert.Equal("zh-Hans", missing.CultureName);

            new AppSettingData { IsDpiNotify = false, CultureName = "en", MainWndHanlder = 42, IsStartUp = true }.Save();
            var loaded = AppSettingData.Load();
            Assert.False(loaded.IsDpiNotify);
            Assert.Equal("en", loaded.CultureName);
            Assert.Equal(42, loaded.MainWndHanlder);
            Assert.False(loaded.IsStartUp);

            var file = Assert.Single(Directory.GetFiles(ConfigHome, "AppSettingData.json", SearchOption.AllDirectories));
            File.WriteAllText(file, "{ not json");
            Assert.True(AppSettingData.Load().IsDpiNotify);
        }

        [Fact]
        public void LanguangeManager_FindsTheTableKeys_AndNullForAnUnknownKey()
        {
            Assert.Equal("Update failed", LanguangeManager.Instance.GetString("UpdateFail"));
            Assert.Equal("Keyboard", LanguangeManager.Instance.GetString("Macro.Keyboard"));
            Assert.Null(LanguangeManager.Instance.GetString("No.Such.Key"));
        }
    }
}
