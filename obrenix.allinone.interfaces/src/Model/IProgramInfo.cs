/*
 * Describes a program by name, path and icon path; the loaded Icon bitmap is marked JsonIgnore.
 */
using System.Text.Json.Serialization;
using System.Windows.Media.Imaging;

namespace obrenix.allinone.interfaces.Model
{
    public interface IProgramInfo
    {
        string Name { get; set; }
        string Path { get; set; }
        string IconPath {  get; set; }

        [JsonIgnore]
        BitmapSource Icon {  get; set; }
    }
}
