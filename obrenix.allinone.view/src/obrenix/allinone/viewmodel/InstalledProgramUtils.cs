using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace obrenix.allinone.viewmodel
{
    /// <summary>
    /// The programs installed on this machine, from the uninstall entries of the registry.
    /// </summary>
    public static class InstalledProgramUtils
    {
        private const string UNINSTALL_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr ExtractIcon(IntPtr hInst, string exeFileName, int iconIndex);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Each entry with a name whose icon is an existing exe, once per exe, sorted by name.
        /// </summary>
        public static Task<IEnumerable<ProgramInfo>> GetInstalledPrograms()
        {
            var programs = new Dictionary<string, ProgramInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var (hive, view) in new[] { (RegistryHive.LocalMachine, RegistryView.Registry64), (RegistryHive.LocalMachine, RegistryView.Registry32), (RegistryHive.CurrentUser, RegistryView.Default) })
            {
                using var uninstall = RegistryKey.OpenBaseKey(hive, view).OpenSubKey(UNINSTALL_KEY);
                foreach (var name in uninstall?.GetSubKeyNames() ?? [])
                {
                    using var entry = uninstall!.OpenSubKey(name);
                    var displayName = entry?.GetValue("DisplayName") as string;
                    // DisplayIcon reads like "C:\app\app.exe",0: the exe without quotes and index.
                    var exe = (entry?.GetValue("DisplayIcon") as string)?.Split(',')[0].Trim('"');
                    if (!string.IsNullOrWhiteSpace(displayName) && exe != null
                        && exe.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) && File.Exists(exe))
                    {
                        programs.TryAdd(exe, new ProgramInfo { Name = displayName, Path = exe, IconPath = exe });
                    }
                }
            }
            return Task.FromResult<IEnumerable<ProgramInfo>>(programs.Values.OrderBy(p => p.Name).ToList());
        }

        /// <summary>
        /// The first icon of the exe, frozen so any thread can show it; null where it has none.
        /// </summary>
        public static BitmapSource LoadExeIcon(string path)
        {
            var hIcon = ExtractIcon(IntPtr.Zero, path, 0);
            if (hIcon == IntPtr.Zero)
            {
                return null;
            }
            try
            {
                var icon = Imaging.CreateBitmapSourceFromHIcon(hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                icon.Freeze();
                return icon;
            }
            finally
            {
                DestroyIcon(hIcon);
            }
        }
    }
}
