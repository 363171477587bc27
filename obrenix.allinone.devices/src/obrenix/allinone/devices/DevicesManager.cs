using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.interfaces.View;
using CommunityToolkit.Mvvm.DependencyInjection;
using obrenix.allinone.viewmodel;
using System.Collections.ObjectModel;

namespace obrenix.allinone.devices
{
    /// <summary>
    /// The connected devices and the home page that shows them; passes the main window's handle
    /// and messages on to the device services.
    /// </summary>
    public class DevicesManager
    {
        public delegate IntPtr WndMsgProcHandler(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam, ref bool handled);

        private IHomePageView? _homePage;

        public static DevicesManager Instance { get; } = new DevicesManager();

        public event Action<IntPtr>? OnWindowsHandleSetted;

        public event WndMsgProcHandler? OnWndMsgProc;

        public ObservableCollection<IDevice> Devices { get; } = new();

        public ObservableCollection<IModelType> ModelTypes { get; } = new();

        /// <summary>
        /// The home page, which is handed the device list to show.
        /// </summary>
        public IHomePageView? HomePage
        {
            get => _homePage;
            set
            {
                _homePage = value;
                _homePage?.SetDevices(Devices);
            }
        }

        public void WindowsHandleSetted(IntPtr hwnd)
        {
            OnWindowsHandleSetted?.Invoke(hwnd);
        }

        public IntPtr WndMsgProc(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return OnWndMsgProc?.Invoke(hwnd, msg, wParam, lParam, ref handled) ?? IntPtr.Zero;
        }

        /// <summary>
        /// Takes the device off the list the home page shows.
        /// </summary>
        public void DeviceRemove(IDevice device)
        {
            Devices.Remove(device);
            NewFwChecked();
        }

        /// <summary>
        /// A device finished checking for new firmware (or left): the settings page marks the new
        /// firmware while some device has one.
        /// </summary>
        public void NewFwChecked()
        {
            Ioc.Default.GetRequiredService<SettingPageViewModel>().IsFwNewUpdate = Devices.Any(device => device.IsFwNewUpdate);
        }
    }
}
