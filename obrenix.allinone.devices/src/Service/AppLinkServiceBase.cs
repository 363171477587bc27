/*
 * Polls the foreground window once a second while app link is enabled, and switches to the onboard
 * profile linked to that window's program. A System.Threading.Timer calls Check, which finds the
 * owning process's executable path, takes the first linked onboard profile with that path, and
 * applies it unless it is already current. A subclass supplies the profile list, the current
 * profile and the apply step. Start creates the timer, running Initialize first if needed, and
 * Stop or Dispose removes it.
 */
using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.interfaces.Model;
using obrenix.allinone.model;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace obrenix.allinone.devices.MOJO7.Service
{
    /// <summary>
    /// While app link is enabled, switches the device to the onboard profile linked to the program
    /// in front, checking once a second.
    /// </summary>
    public abstract class AppLinkServiceBase : IAppLinkService
    {
        private static readonly TimeSpan INTERVAL = TimeSpan.FromSeconds(1);

        private readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        private Timer? _timer;
        /// <summary>
        /// Read once in Initialize; a later settings change isn't seen until Initialize runs again,
        /// and while this is false the timer keeps ticking but Check returns at once.
        /// </summary>
        private bool _isEnabled;

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        protected AppLinkServiceBase(Device device)
        {
        }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// True from Start until Stop, whether or not app link is enabled.
        /// </summary>
        public bool IsRunning => _timer != null;

        public void Initialize()
        {
            _isEnabled = AppSettingData.Load().IsAppLinkEnabled;
            IsInitialized = true;
        }

        public void Start()
        {
            if (!IsInitialized) Initialize();
            // ??= makes a second Start a no-op; the callbacks run on thread-pool threads, so the
            // abstract members are called off the UI thread.
            _timer ??= new Timer(_ => Check(), null, INTERVAL, INTERVAL);
        }

        public void Stop()
        {
            // Disposing the timer stops new ticks, but a callback already under way still
            // finishes.
            _timer?.Dispose();
            _timer = null;
        }

        public void Dispose()
        {
            Stop();
        }

        protected abstract IEnumerable<IProfileModelItem> GetOnBoardProfiles();

        protected abstract IProfileModelItem? GetCurrentProfile();

        protected abstract void ApplyProfile(IProfileModelItem profile);

        private void Check()
        {
            if (!_isEnabled) return;
            try
            {
                GetWindowThreadProcessId(GetForegroundWindow(), out uint processId);
                using var process = Process.GetProcessById((int)processId);
                var path = process.MainModule?.FileName;
                // The first match wins; paths compare without regard to case, so APP.EXE and
                // app.exe match.
                var linked = GetOnBoardProfiles().FirstOrDefault(p => p.IsLinked
                    && string.Equals(p.LinkedProgramInfo?.Path, path, StringComparison.OrdinalIgnoreCase));
                // Profiles compare by reference, so GetCurrentProfile must return the very object
                // in the onboard list for the active profile to be left alone. With no match, the
                // current profile stays, even when it was switched to for another program.
                if (linked != null && linked != GetCurrentProfile())
                {
                    ApplyProfile(linked);
                }
            }
            catch (Exception ex)
            {
                // A process that ended or can't be read leaves the profile as it is.
                _logger.Debug(ex.Message);
            }
        }
    }
}
