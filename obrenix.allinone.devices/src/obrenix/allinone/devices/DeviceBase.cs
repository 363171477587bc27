/*
 * Holds the state and plumbing shared by every device: bindable properties for the pages, the menu
 * of six pages, popup and lifecycle events, and the load and close sequence. Initialization must
 * run first, since it builds MenuItems and subscribes to language changes. LoadData then loads
 * profiles, raises OnDataLoaded and starts the app link service, and Close disposes that service,
 * unsubscribes and raises OnClosed. The driver work, from loading profiles to firmware checks, is
 * left to the abstract members a device implements.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using NLog;
using obrenix.allinone.common.Enum;
using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.interfaces.Model;
using obrenix.allinone.interfaces.View;
using obrenix.allinone.model;
using obrenix.allinone.resources.Languange;
using System.Diagnostics;

namespace obrenix.allinone.devices
{
    /// <summary>
    /// What every device shares: its state for the pages, its menu of pages, its popups and the
    /// data load. A device fills in the driver work.
    /// </summary>
    public abstract class DeviceBase : ObservableObject, IDevice
    {
        /// <summary>
        /// Each page key is both the language text key passed to GetString and, as a menu item's
        /// Value, the key into _pageDic; the array in Initialization sets the menu order.
        /// </summary>
        protected const string KEY_ASSIGN = "KeyAssign";
        protected const string LIGHT_SETTING = "LightSetting";
        protected const string FUNCTION_SETTING = "FunctionSetting";
        protected const string MACRO_SETTING = "MacroSetting";
        protected const string PROFILE = "Profile";
        protected const string POWER_SETTING = "PowerSetting";
        private const string NONE_ICON_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/None.png";

        protected readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Loaded once, when the device object is built.
        /// </summary>
        protected AppSettingData _settingData = AppSettingData.Load();
        /// <summary>Restarted after each write to the device.</summary>
        protected Stopwatch _stopwatch = Stopwatch.StartNew();
        /// <summary>
        /// Shown as the firmware version until a device sets a real one.
        /// </summary>
        protected string _fwVersion = "0.0";
        protected IDevicePageView _devicePage;
        /// <summary>
        /// Must hold an entry for every menu key before a menu item is selected; a missing key
        /// makes the indexer throw KeyNotFoundException.
        /// </summary>
        protected Dictionary<string, IPageView> _pageDic = new();

        private string _name = string.Empty;
        private string _deviceImage = string.Empty;
        private string _modelImage = string.Empty;
        private int _batteryCapacity;
        private bool _isFwUpdating;
        private bool _isFwNewUpdate;
        private string _fwUpdateInfo = string.Empty;
        private bool _isLoading = true;
        private bool _isSleep;
        private int _sleepTime;
        private WakeMode _wakeMode;
        private ConnectType _connectType;

        protected DeviceBase(IHomePageView home)
        {
            HomePage = home;
        }

        /// <summary>
        /// SetProperty raises PropertyChanged only when the new value differs from the old one.
        /// </summary>
        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public string DeviceImage { get => _deviceImage; set => SetProperty(ref _deviceImage, value); }
        public string ModelImage { get => _modelImage; set => SetProperty(ref _modelImage, value); }
        public string FwVersion { get => _fwVersion; set => SetProperty(ref _fwVersion, value); }
        public int BatteryCapacity { get => _batteryCapacity; set => SetProperty(ref _batteryCapacity, value); }
        public bool IsFwUpdating { get => _isFwUpdating; set => SetProperty(ref _isFwUpdating, value); }
        public bool IsFwNewUpdate { get => _isFwNewUpdate; set => SetProperty(ref _isFwNewUpdate, value); }
        public string FwUpdateInfo { get => _fwUpdateInfo; set => SetProperty(ref _fwUpdateInfo, value); }
        public bool IsLoading { get => _isLoading; set => SetProperty(ref _isLoading, value); }
        public bool IsSleep { get => _isSleep; set => SetProperty(ref _isSleep, value); }
        public int SleepTime { get => _sleepTime; set => SetProperty(ref _sleepTime, value); }
        public WakeMode WakeMode { get => _wakeMode; set => SetProperty(ref _wakeMode, value); }
        public ConnectType ConnectType { get => _connectType; set => SetProperty(ref _connectType, value); }
        public IHomePageView HomePage { get; }
        public IDevicePageView DevicePage => _devicePage;
        /// <summary>
        /// Null until Initialization runs.
        /// </summary>
        public List<DeviceMenuItem> MenuItems { get; private set; }
        /// <summary>
        /// Set by a device; if it is left null, LoadData and Close skip it.
        /// </summary>
        public IAppLinkService AppLinkService { get; protected set; }

        /// <summary>
        /// With several handlers, PopupDialog returns only the last handler's result.
        /// </summary>
        public event Func<NotifyData, bool>? OnPopupDialog;
        public event Action<NotifyData>? OnPopupMessageNotify;
        public event Action<IDevice>? OnDataLoaded;
        public event Action<IDevice>? OnClosed;
        public event Action<IDevice>? OnSleep;
        public event Action<bool>? OnDataSend;

        /// <summary>
        /// Builds the menu: one item a page, whose selection shows that page in the device page.
        /// </summary>
        public virtual IDevice Initialization()
        {
            // Index 0, KeyAssign, starts selected; IsSelected is set in the initializer before the
            // OnSelected handlers below are attached, so no handler here sees that first
            // selection.
            MenuItems = new[] { KEY_ASSIGN, LIGHT_SETTING, FUNCTION_SETTING, MACRO_SETTING, PROFILE, POWER_SETTING }
                .Select((page, index) => new DeviceMenuItem(index, page, GetString(page), NONE_ICON_PATH, NONE_ICON_PATH) { IsSelected = index == 0 })
                .ToList();
            foreach (var item in MenuItems)
            {
                // Before _devicePage is set, a selection does nothing; afterwards it navigates to
                // the page stored under the item's Value.
                item.OnSelected += sender => _devicePage?.DevicePageViewModel.NavigateTo(_pageDic[sender.Value]);
            }
            // Removing before adding keeps a repeated Initialization from subscribing twice.
            LanguangeManager.Instance.LanguageChangedNotiry -= LanguageChangedNotiry;
            LanguangeManager.Instance.LanguageChangedNotiry += LanguageChangedNotiry;
            return this;
        }

        /// <summary>
        /// Reads the device's data, tells the listeners it is loaded and starts its app link.
        /// </summary>
        public void LoadData()
        {
            // Profiles load before listeners are told and before the app link starts, so both see
            // the loaded data; an exception from LoadProfiles leaves the later steps undone.
            LoadProfiles();
            OnDataLoaded?.Invoke(this);
            AppLinkService?.Start();
        }

        public virtual void Close()
        {
            // Disposing the app link first stops profile switching before listeners learn of the
            // close.
            AppLinkService?.Dispose();
            LanguangeManager.Instance.LanguageChangedNotiry -= LanguageChangedNotiry;
            OnClosed?.Invoke(this);
        }

        /// <summary>
        /// A device woken from sleep keeps its data and its sleep setting; nothing is reloaded.
        /// </summary>
        public void Wakeup()
        {
        }

        public void PopupMessageNotify(NotifyData data)
        {
            OnPopupMessageNotify?.Invoke(data);
        }

        public bool PopupDialog(NotifyData data)
        {
            // False when nobody listens.
            return OnPopupDialog?.Invoke(data) ?? false;
        }

        public abstract void LoadProfiles();
        public abstract void LoadWakeMode();
        public abstract bool SetWakeMode(WakeMode mode);
        public abstract void SaveProfiles();
        public abstract void SetProfileId(int profileId);
        public abstract void SetDpiLevel(int dpiLevel);
        public abstract void ResetToFactory();
        public abstract void SendProfile(IProfileModelItem profile);
        public abstract void CheckFwNewUpdate(bool isUpdate);

        protected virtual void LanguageChangedNotiry()
        {
            // Relabels each item by looking up its Value again in the new language.
            MenuItems?.ForEach(item => item.Text = GetString(item.Value));
        }

        /// <summary>
        /// Returns string?, so callers must accept null text.
        /// </summary>
        protected static string? GetString(string key)
        {
            return LanguangeManager.Instance.GetString(key);
        }
    }
}
