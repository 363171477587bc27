using obrenix.allinone.model;
using System.Reflection;
using System.Text.Json;

namespace obrenix.allinone.resources.Languange
{
    /// <summary>
    /// Looks up the program's texts by key in the string table (Strings.json).
    /// </summary>
    public class LanguangeManager
    {
        public delegate void LanguageChangedNotiryHandler();

        private static readonly Lazy<LanguangeManager> _instance = new(() => new LanguangeManager());

        private readonly Dictionary<string, string> _strings;


        private LanguangeManager()
        {
            using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Strings.json")!;
            _strings = JsonSerializer.Deserialize<Dictionary<string, string>>(stream)!;
            Languange = AppSettingData.Load().CultureName;
        }

        public static LanguangeManager Instance => _instance.Value;

        public event LanguageChangedNotiryHandler? LanguageChangedNotiry;

        public string Languange { get; }

        /// <summary>
        /// The text of the key, or null where the table lacks it.
        /// </summary>
        public string? GetString(string key)
        {
            return _strings.TryGetValue(key, out var text) ? text : null;
        }
    }
}
