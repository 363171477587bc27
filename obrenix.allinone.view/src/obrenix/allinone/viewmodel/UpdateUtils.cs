using obrenix.allinone.devices;
using System.Reflection;

namespace obrenix.allinone.viewmodel
{
    /// <summary>
    /// The program's own update, through the same steps as the firmware's (FwUpdateUtils).
    /// </summary>
    public class UpdateUtils
    {
        private const string APP_UPDATE_URL = "https://updates.example/allinone/MMO7+/appupdate.json";

        public static UpdateUtils Instance { get; } = new UpdateUtils();

        /// <summary>
        /// Downloads and runs the offered update when its version is newer than this program's.
        /// </summary>
        public async Task ApplyUpdateAsync(Action<double> progressNotify, Action<bool, string> messageNotify)
        {
            var versionItem = await FwUpdateUtils.Instance.CheckForUpdatesAsync(APP_UPDATE_URL);
            if (versionItem == null)
            {
                messageNotify.Invoke(false, "UpdateFail");
                return;
            }
            if (new Version(versionItem.Version) > Assembly.GetEntryAssembly()!.GetName().Version)
            {
                await FwUpdateUtils.Instance.ApplyUpdateAsync(progressNotify, messageNotify, versionItem);
            }
        }
    }
}
