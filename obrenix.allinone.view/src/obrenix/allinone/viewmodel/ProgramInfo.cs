using obrenix.allinone.interfaces.Model;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Media.Imaging;

namespace obrenix.allinone.viewmodel
{
    /// <summary>
    /// A program a profile can be linked to. The icon is read from IconPath when first shown.
    /// </summary>
    public class ProgramInfo : IProgramInfo
    {
        private BitmapSource? _icon;

        public string Name { get; set; } = string.Empty;
        public string Path { get; set; } = string.Empty;
        public string IconPath { get; set; } = string.Empty;

        [JsonIgnore]
        public BitmapSource Icon
        {
            get => _icon ??= InstalledProgramUtils.LoadExeIcon(IconPath);
            set => _icon = value;
        }

        /// <summary>
        /// Writes and reads a linked program as its name and paths; the icon is not stored.
        /// </summary>
        public class ProgramInfoJsonConverter : JsonConverter<IProgramInfo>
        {
            public override IProgramInfo? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                using var document = JsonDocument.ParseValue(ref reader);
                var root = document.RootElement;
                return new ProgramInfo
                {
                    Name = root.GetProperty(nameof(Name)).GetString() ?? string.Empty,
                    Path = root.GetProperty(nameof(Path)).GetString() ?? string.Empty,
                    IconPath = root.GetProperty(nameof(IconPath)).GetString() ?? string.Empty,
                };
            }

            public override void Write(Utf8JsonWriter writer, IProgramInfo value, JsonSerializerOptions options)
            {
                writer.WriteStartObject();
                writer.WriteString(nameof(Name), value.Name);
                writer.WriteString(nameof(Path), value.Path);
                writer.WriteString(nameof(IconPath), value.IconPath);
                writer.WriteEndObject();
            }
        }
    }
}
