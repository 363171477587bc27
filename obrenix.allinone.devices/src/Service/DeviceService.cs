/*
 * Tracks one mouse reached over a USB cable or a wireless dongle by turning driver window messages
 * into device objects. WndHandleSetted registers both product IDs and asks the driver to post its
 * messages to a window. WndProc then handles each message under a static lock: plug and unplug
 * codes create, close or remove Device instances in DevicesManager, and popup codes pass battery,
 * DPI and profile readings to listed devices of the matching connection type. _curDevice holds the
 * live device, and _sleepDevice a dongle device that went to sleep, so the next dongle battery
 * message wakes it instead of building a new one.
 */
using obrenix.allinone.common.Enum;
using obrenix.allinone.devices.MOJO7.Api;
using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.devices.MOJO7.ViewModel;
using NLog;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using static obrenix.allinone.devices.MOJO7.Api.DriverApi;
using System.Threading.Tasks;

namespace obrenix.allinone.devices.MOJO7.Service
{
    public class DeviceService
    {
        /// <summary>
        /// The device currently shown. It is set to null on unplug, when a dongle device closes or
        /// when a dongle device sleeps.
        /// </summary>
        private static IDevice? _curDevice = null;

        /// <summary>
        /// 睡眠断连设备
        /// </summary>
        private static IDevice? _sleepDevice = null;

        /// <summary>
        /// Set by a dongle plug-in and cleared by a pull-out; a dongle battery message only creates
        /// or wakes a device while it is true.
        /// </summary>
        private bool _isDonglePlugged;

        private static DeviceService _deviceService;

        /// <summary>
        /// Created on first read and reused after that.
        /// </summary>
        public static DeviceService Instance
        {
            get
            {
                if (_deviceService == null)
                {
                    _deviceService = new DeviceService();
                }
                return _deviceService;
            }
        }

        private NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Static, so two WndProc calls never handle messages at the same time.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// USB接口Usage Page/标识
        /// </summary>
        private const uint WM_USER_MSG_DEV = 1041;

        /// <summary>
        /// USB接口Usage Page/标识-PopupMessage
        /// </summary>
        private const uint WM_USER_MSG_POPUP = 1042;

        /// <summary>
        /// Dongle接口Usage Page/标识
        /// </summary>
        private const uint WM_USER_MSG_DEV_DONGLE = 1057;

        /// <summary>
        /// Dongle接口Usage Page/标识-PopupMessage
        /// </summary>
        private const uint WM_USER_MSG_POPUP_DONGLE = 1058;

        /// <summary>
        /// Vendor ID
        /// </summary>
        private const uint VID = 0x0738;

        /// <summary>
        /// Product ID of USB
        /// </summary>
        private const uint PID_USB = 0x0C19;

        /// <summary>
        /// Product ID of Dongle
        /// </summary>
        private const uint PID_DONGLE = 0x1C02;

        /// <summary>
        /// 读取电池电量
        /// </summary>
        private const IntPtr MSG_BATTERY = 0x4010;

        /// <summary>
        /// Dpi开关切换
        /// </summary>
        private const IntPtr MSG_DPI_SWITCH = 0x1000;

        /// <summary>
        /// Profile切换
        /// </summary>
        private const IntPtr MSG_PROFILE_SWITCH = 0x8000;

        /// <summary>
        /// 设置驱动VIDPID, 设置USB接口监测
        /// </summary>
        /// <param name="hwnd"></param>
        public void WndHandleSetted(IntPtr hwnd)
        {
            // Both product IDs must be accepted before any monitor opens. If either Set_VIDPID
            // call fails, no monitor is opened and the same error text is logged as for a monitor
            // failure.
            if (DriverApi.Set_VIDPID(VID, PID_USB) && DriverApi.Set_VIDPID_Dongle(VID, PID_DONGLE))
            {
                // Each monitor gets the window handle and its own pair of message codes, which
                // WndProc later switches on. The dongle monitor is only opened if the USB one
                // succeeds.
                if (DriverApi.Open_DevMonitor(hwnd, WM_USER_MSG_POPUP, WM_USER_MSG_DEV) &&
                    DriverApi.Open_DevMonitor_Dongle(hwnd, WM_USER_MSG_POPUP_DONGLE, WM_USER_MSG_DEV_DONGLE))
                {
                    _logger.Debug($"MOJO7.Api DevMonitor success.");
                }
                else
                {
                    _logger.Error("MOJO7.Api DevMonitor fail.");
                }
            }
            else
            {
                _logger.Error("MOJO7.Api DevMonitor fail.");
            }
        }

        /// <summary>
        /// Hooked to each newly built device, so its loading mark clears once LoadData finishes on
        /// the worker task.
        /// </summary>
        private void OnDataLoaded(IDevice device)
        {
            device.IsLoading = false;
        }

        /// <summary>
        /// Unhooks all three handlers so a closed device no longer calls back here. _curDevice is
        /// cleared only when both the closing device and the current one are Dongle, so closing a
        /// dongle device leaves a USB device in place.
        /// </summary>
        private void OnClosed(IDevice device)
        {
            device.OnDataLoaded -= OnDataLoaded;
            device.OnClosed -= OnClosed;
            device.OnSleep -= OnSleep;
            if (device.ConnectType == ConnectType.Dongle && _curDevice != null && _curDevice.ConnectType == ConnectType.Dongle)
            {
                _curDevice = null;
            }

        }

        /// <summary>
        /// Only dongle devices are parked. An older parked device is closed first, so at most one
        /// sleeper is kept, and the sleeper then moves from _curDevice to _sleepDevice. USB devices
        /// are left untouched.
        /// </summary>
        private void OnSleep(IDevice device)
        {
            if (device.ConnectType == ConnectType.Dongle)
            {
                if (_sleepDevice != null)//关闭上次睡眠前保存的设备
                {
                    _sleepDevice.Close();
                }
                _curDevice = null;
                _sleepDevice = device;
            }
        }

        /// <summary>
        /// 消息回调
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam">
        /// 0： pull out
        /// 1：plug in
        /// 0x1000：Dpi switch
        /// 0x4010：Battery
        /// 0x8000：Profile switch
        /// </param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        public IntPtr WndProc(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            lock (_lock)
            {
                switch (msg)
                {
                    case WM_USER_MSG_DEV:
                        handled = true;
                        // On a cable pull-out, the current device is removed from the list and
                        // closed whatever its connection type, so a dongle device is dropped too.
                        if (wParam == 0)
                        {
                            if (_curDevice != null)
                            {
                                // Only a Device instance is removed and closed; _curDevice is
                                // cleared either way.
                                if (_curDevice is Device curDevice)
                                {
                                    DevicesManager.Instance.DeviceRemove(_curDevice);
                                    curDevice.Close();
                                }
                            }
                            _curDevice = null;
                            _logger.Debug("Device [MOJO7] via USB was pull out.");
                        }
                        else if (wParam == 1)
                        {
                            // Nothing is built before HomePage exists, though the plug-in is still
                            // logged.
                            if (DevicesManager.Instance.HomePage != null)
                            {
                                // A current dongle device is removed and closed so the cable takes
                                // over; a current USB device is only removed from the list.
                                if (_curDevice != null)
                                {
                                    if (_curDevice.ConnectType == ConnectType.Dongle)
                                    {
                                        if (_curDevice is Device curDevice)
                                        {
                                            DevicesManager.Instance.DeviceRemove(curDevice);
                                            curDevice.Close();
                                        }
                                    }
                                    DevicesManager.Instance.DeviceRemove(_curDevice);
                                }
                                _curDevice = null;
                                // ToList takes a snapshot, so the loop walks the entries as they
                                // were before any removal. Every DirectRF entry left is dropped
                                // before the new device is made.
                                var lDevices = DevicesManager.Instance.Devices.ToList();
                                foreach (var item in lDevices)
                                {
                                    if (item.ConnectType == ConnectType.DirectRF)
                                    {
                                        DevicesManager.Instance.DeviceRemove(item);
                                    }
                                }
                                // The new device is built and hooked inside Invoke on the current
                                // thread's dispatcher. SetDevice gets false for a freshly built
                                // device, as in the dongle path, while a woken device gets true.
                                Dispatcher.CurrentDispatcher.Invoke(() =>
                                {
                                    _curDevice = new Device(DevicesManager.Instance.HomePage);
                                    _curDevice.ConnectType = ConnectType.DirectRF;
                                    _curDevice.OnDataLoaded += OnDataLoaded;
                                    _curDevice.OnClosed += OnClosed;
                                    _curDevice.OnSleep += OnSleep;
                                    // LoadData runs off this thread, and OnDataLoaded clears
                                    // IsLoading when it finishes. The lambda loads this device,
                                    // even if _curDevice has changed by the time it runs.
                                    var device = _curDevice;
                                    Task.Run(() =>
                                    {
                                        device.LoadData();
                                    });
                                    if (DevicesManager.Instance.HomePage != null)
                                    {
                                        DevicesManager.Instance.HomePage.SetDevice(_curDevice, false);
                                    }
                                });
                            }
                            _logger.Debug("Device [MOJO7] via USB was plug in.");
                        }
                        break;
                    case WM_USER_MSG_POPUP:
                        handled = true;
                        switch (wParam)
                        {
                            // The battery value sits above the low 8 bits of lParam and counts in
                            // steps of ten: an lParam of 0x0500 gives 5 * 10 = 50.
                            case MSG_BATTERY:
                                var lDevicesIPC = DevicesManager.Instance.Devices.ToList();
                                foreach (var item in lDevicesIPC)
                                {
                                    if (item.ConnectType == ConnectType.DirectRF)
                                    {
                                        item.BatteryCapacity = (lParam.ToInt32() >> 8) * 10;
                                    }
                                }
                                break;
                            // The whole lParam is passed as the DPI level, and only DirectRF
                            // entries take it.
                            case MSG_DPI_SWITCH:
                                var lDevicesIPCDpi = DevicesManager.Instance.Devices.ToList();
                                foreach (var item in lDevicesIPCDpi)
                                {
                                    if (item.ConnectType == ConnectType.DirectRF)
                                    {
                                        item.SetDpiLevel(lParam.ToInt32());
                                    }
                                }
                                break;
                            // The whole lParam likewise goes to SetProfileId of each DirectRF
                            // entry.
                            case MSG_PROFILE_SWITCH:
                                var lDevicesIPCProfile = DevicesManager.Instance.Devices.ToList();
                                foreach (var item in lDevicesIPCProfile)
                                {
                                    if (item.ConnectType == ConnectType.DirectRF)
                                    {
                                        item.SetProfileId(lParam.ToInt32());
                                    }
                                }
                                break;
                        }
                        break;
                    case WM_USER_MSG_DEV_DONGLE:
                        handled = true;
                        // On a dongle pull-out, a parked sleeper is closed unless it is the
                        // current device. A current dongle device is then removed and closed,
                        // while a current USB device stays.
                        if (wParam == 0)
                        {
                            if (_curDevice != null)
                            {
                                if (_curDevice is Device curDevice)
                                {
                                    if (_sleepDevice != null)//关闭上次睡眠前保存的设备
                                    {
                                        // The current device is not closed here, because the check
                                        // just below handles it.
                                        if (!_sleepDevice.Equals(_curDevice))
                                        {
                                            _sleepDevice.Close();
                                        }
                                        _sleepDevice = null;
                                    }
                                    if (curDevice.ConnectType == ConnectType.Dongle)
                                    {
                                        DevicesManager.Instance.DeviceRemove(_curDevice);
                                        curDevice.Close();
                                        _curDevice = null;
                                    }
                                }
                            }
                            else if (_sleepDevice != null)
                            {
                                // A device asleep when the receiver goes is closed, so a new
                                // receiver gets a fresh device.
                                DevicesManager.Instance.DeviceRemove(_sleepDevice);
                                _sleepDevice.Close();
                                _sleepDevice = null;
                            }
                            // Cleared in every pull-out case, so no dongle device is created until
                            // a plug-in message arrives again.
                            _isDonglePlugged = false;
                            _logger.Debug("Device [MOJO7] via Dongle was pull out.");
                        }
                        else if (wParam == 1)
                        {
                            // A plug-in only records that the dongle is present; the device itself
                            // is created on the first dongle battery message.
                            _isDonglePlugged = true;
                            _logger.Debug("Device [MOJO7] via Dongle was plug in.");
                        }
                        break;
                    case WM_USER_MSG_POPUP_DONGLE:
                        handled = true;
                        switch (wParam)
                        {
                            case MSG_BATTERY:
                                // Same reading as in the USB case: the bits above the low 8, times
                                // ten.
                                var capacity = (lParam.ToInt32() >> 8) * 10;
                                // A dongle battery message doubles as the connect signal. When
                                // there is no current device, the dongle is plugged in and
                                // HomePage exists, the device is woken or built on the dispatcher.
                                if (_curDevice == null && _isDonglePlugged && DevicesManager.Instance.HomePage != null)
                                {
                                    Dispatcher.CurrentDispatcher.Invoke(() =>
                                    {
                                        // A parked device is reused instead of building a new one,
                                        // so no LoadData runs for it and SetDevice gets true.
                                        if (_sleepDevice != null)
                                        {
                                            _curDevice = _sleepDevice;
                                            _sleepDevice = null;
                                            _curDevice.Wakeup();
                                            if (DevicesManager.Instance.HomePage != null)
                                            {
                                                DevicesManager.Instance.HomePage.SetDevice(_curDevice, true);
                                            }
                                        }
                                        else
                                        {
                                            _curDevice = new Device(DevicesManager.Instance.HomePage);
                                            _curDevice.ConnectType = ConnectType.Dongle;
                                            _curDevice.OnDataLoaded += OnDataLoaded;
                                            _curDevice.OnClosed += OnClosed;
                                            _curDevice.OnSleep += OnSleep;
                                            var device = _curDevice;
                                            Task.Run(() =>
                                            {
                                                device.LoadData();
                                            });
                                            if (DevicesManager.Instance.HomePage != null)
                                            {
                                                DevicesManager.Instance.HomePage.SetDevice(_curDevice, false);
                                            }
                                        }
                                        // The home page adds the device later, so it gets this
                                        // reading here.
                                        _curDevice.BatteryCapacity = capacity;
                                    });
                                    _logger.Debug("Device [MOJO7] via Dongle was connected.");
                                }
                                // The battery value is still applied to every Dongle entry the
                                // list already holds.
                                var lDevicesIPCDongle = DevicesManager.Instance.Devices.ToList();
                                foreach (var item in lDevicesIPCDongle)
                                {
                                    if (item.ConnectType == ConnectType.Dongle)
                                    {
                                        item.BatteryCapacity = capacity;
                                    }
                                }
                                break;
                            // As in the USB case, the whole lParam goes to SetDpiLevel, but only
                            // for Dongle entries.
                            case MSG_DPI_SWITCH:
                                var lDevicesIPCDpiDongle = DevicesManager.Instance.Devices.ToList();
                                foreach (var item in lDevicesIPCDpiDongle)
                                {
                                    if (item.ConnectType == ConnectType.Dongle)
                                    {
                                        item.SetDpiLevel(lParam.ToInt32());
                                    }
                                }
                                break;
                            // The whole lParam goes to SetProfileId of each Dongle entry.
                            case MSG_PROFILE_SWITCH:
                                var lDevicesIPCProfileDongle = DevicesManager.Instance.Devices.ToList();
                                foreach (var item in lDevicesIPCProfileDongle)
                                {
                                    if (item.ConnectType == ConnectType.Dongle)
                                    {
                                        item.SetProfileId(lParam.ToInt32());
                                    }
                                }
                                break;
                        }
                       
                        break;
                }
            }

            // Always returns zero. Whether a message was taken is reported through handled, which
            // stays untouched for any other message code.
            return IntPtr.Zero;
        }
    }
}
