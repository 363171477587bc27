/*
 * Links the application's profile model for the MOJO7 device to the native DriverApi. It reads
 * five onboard profiles from the hardware into local profile files and writes edited profiles
 * back. LoadProfiles builds the profile list, reads the firmware version, fills each profile
 * through LoadProfileData, picks the device's active profile, caches macros and reads the wake
 * mode. The stored firmware version then decides between per-part queries and one combined query,
 * and whether wake mode is used. Higher-level methods call Open_FeatureDevice before talking to
 * the driver, which keeps one handle tracked by IsOpen. Each Send and Query wrapper picks the
 * direct or dongle entry point from ConnectType and retries up to five times.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using obrenix.allinone.common;
using obrenix.allinone.common.Enum;
using obrenix.allinone.devices.MOJO7.Api;
using obrenix.allinone.devices.MOJO7.Model;
using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.interfaces.Model;
using obrenix.allinone.interfaces.View;
using obrenix.allinone.interfaces.ViewModel;
using obrenix.allinone.model;
using obrenix.allinone.resources.Languange;
using obrenix.allinone.view;
using obrenix.allinone.viewmodel;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using static obrenix.allinone.devices.MOJO7.Api.DriverApi;
using static obrenix.allinone.devices.MOJO7.Constant;
using DeviceView = obrenix.allinone.view.DevicePageView;

namespace obrenix.allinone.devices.MOJO7
{
    /// <summary>
    /// The device numbers its profiles 1 to 5, while ProfileModel.ProfileId starts at 0. Code here
    /// converts with +1 and -1, and it takes the item at position id - 1 in _profiles as device
    /// profile id. Profile switches, factory reset and uploads run on pool threads and set
    /// IsLoading around their work.
    /// </summary>
    public class Device : DeviceBase
    {
        /// <summary>
        /// Macros read from the device by LoadProfiles, at most one per macro Index. LoadProfiles
        /// skips any key index already in the list, so each distinct index is queried once. Nothing
        /// in this class clears the list.
        /// </summary>
        public List<MACRO> BoardMacros { get; set; } = new List<MACRO>();

        /// <summary>
        /// Backing field of CurProfile. SetProfileId writes it directly, so that path skips the
        /// device round trip the CurProfile setter performs.
        /// </summary>
        IProfileModelItem _curProfile;

        private Queue<int> _idQueue = new Queue<int>();

        /// <summary>
        /// Passes this device to a new AppLinkService. Pages, profiles and device data are set up
        /// later by Initialization and LoadProfiles.
        /// </summary>
        public Device(IHomePageView home) : base(home)
        {
            AppLinkService = new Service.AppLinkService(this);
        }

        public delegate void DeviceProfileChangedHandle(IProfileModelItem profile);
        public delegate void DeviceDpiLevelChangedHandle(int level);

        /// <summary>
        /// Raised with the newly selected profile. The CurProfile setter can raise it twice for one
        /// change: once synchronously after SetProperty and once at the end of its background task.
        /// </summary>
        public event DeviceProfileChangedHandle ProfileChanged;
        /// <summary>
        /// Raised by SetDpiLevel with the level exactly as given; no range check happens in this
        /// class.
        /// </summary>
        public event DeviceDpiLevelChangedHandle DpiLevelChanged;

        /// <summary>
        /// True while a driver handle is held. Open_FeatureDevice sets it, and only a successful
        /// Close_FeatureDevice clears it.
        /// </summary>
        public bool IsOpen { get; set; }

        public IProfileModelItem CurProfile
        {
            get => _curProfile;
            // When a profile was already current and a new non-null one is given, a pool task
            // switches the device. It reads the device's active id, sends the new one only if it
            // differs, reloads that profile's data, clears IsSelected on the other items and
            // raises ProfileChanged. The first assignment, where the old value is null, and a null
            // value skip the device entirely.
            set
            {
                if (value is not null && _curProfile is not null)
                {
                    value.IsSelected = true;
                    Task.Run(() =>
                    {
                        // Device ids are 1-based, so ProfileId 0 is sent as 1. ProfileCount is
                        // fixed at 5, the same count LoadProfiles pads the list to.
                        var profile = new PROFILE
                        {
                            ProfileId = (byte)(value.Value.ProfileId + 1),
                            ProfileCount = 5,
                        };
                        // 200-byte reply buffer. The PROFILE struct in the reply is read from byte
                        // 2 onward.
                        IntPtr pProfile = Marshal.AllocHGlobal(200);
                        try
                        {
                            IsLoading = true;
                            if (Open_FeatureDevice())
                            {
                                if (QueryProfileId(pProfile))
                                {
                                    var profileId = Marshal.PtrToStructure<PROFILE>(pProfile + 2);
                                    _logger.Debug($"Current Profile id is [{profileId.ProfileId}]");
                                    // The id is sent only on a mismatch. For example, if the
                                    // device reports 3 and the chosen model has ProfileId 2 (sent
                                    // as 3), nothing is sent, but the profile data below is still
                                    // reloaded.
                                    if (profile.ProfileId != profileId.ProfileId)
                                    {
                                        _logger.Debug($"Set Profile to id [{profile.ProfileId}]");
                                        // The reply buffer is swapped for a fresh one holding the
                                        // request struct, so the one pointer serves the send and
                                        // is freed once in finally.
                                        Marshal.FreeHGlobal(pProfile);
                                        pProfile = Marshal.AllocHGlobal(200);
                                        Marshal.StructureToPtr(profile, pProfile, true);

                                        // Two bytes of the marshalled PROFILE are sent. The result
                                        // is only logged, and the reload below runs whether or not
                                        // the send succeeded.
                                        var result = SendProfileId(pProfile, 2);
                                        _logger.Info($"Set profile result [{result}].");
                                    }

                                    // Reads the selected slot from the device into its model and
                                    // saves the file. It passes the same 1-based id that
                                    // LoadProfileData uses to index _profiles.
                                    LoadProfileData(profile.ProfileId);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex.Message);
                            _logger.Error(ex.StackTrace);
                            _logger.Debug("Set profile error [" + ex.Message + "].");
                        }
                        finally
                        {
                            // Frees whichever buffer pProfile holds at this point, the first one
                            // or its replacement. IsLoading is cleared here even after a failure.
                            Marshal.FreeHGlobal(pProfile);
                            IsLoading = false;
                        }

                        // Runs after the device work even when that work threw or the device could
                        // not be opened. Items are compared by Index, so only items with the new
                        // profile's Index stay selected.
                        foreach (var item in _profiles)
                        {
                            if (item.Index != value.Index)
                            {
                                item.IsSelected = false;
                            }
                        }

                        ProfileChanged?.Invoke(value);
                    });
                }

                // SetProperty reports no change when the same profile is assigned again. In that
                // case no synchronous event is raised, although the background switch above has
                // still been started.
                if (SetProperty(ref _curProfile, value))
                {
                    if (value is not null)
                    {
                        ProfileChanged?.Invoke(value);
                    }
                }
            }
        }

        ObservableCollection<IProfileModelItem> _profiles = new ObservableCollection<IProfileModelItem>();
        public ObservableCollection<IProfileModelItem> Profiles
        {
            get => _profiles;
            set => SetProperty(ref _profiles, value);
        }

        /// <summary>
        /// Returns a snapshot list, so later changes to Profiles do not show up in it.
        /// </summary>
        public IEnumerable<IProfileModelItem> GetOnBoardProfiles()
        {
            return _profiles.Where(p => p.IsOnBoard).ToList();
        }

        public IProfileModelItem GetCurrentProfile()
        {
            return CurProfile;
        }

        /// <summary>
        /// A profile not in the collection is ignored. A member goes through the CurProfile setter,
        /// which includes its device switch.
        /// </summary>
        public void SwitchToProfile(IProfileModelItem profile)
        {
            if (_profiles.Contains(profile))
            {
                CurProfile = profile;
            }
        }

        ObservableCollection<MacroItem> _macroItems = new ObservableCollection<MacroItem>();
        public ObservableCollection<MacroItem> MacroItems
        {
            get => _macroItems;
            set => SetProperty(ref _macroItems, value);
        }

        /// <summary>
        /// Builds the device page and its sub-pages. The page map and first navigation happen only
        /// when both the page view and MenuItems exist, and the key-assignment page is shown first.
        /// </summary>
        public override IDevice Initialization()
        {
            base.Initialization();
            Name = NAME;
            DeviceImage = DEVICE_IMAGE;
            ModelImage = MODEL_IMAGE;

            _devicePage = new DeviceView().Initialization() as IDevicePageView;
            if (_devicePage is not null && MenuItems != null)
            {
                _devicePage.DevicePageViewModel.MenuItems = new ObservableCollection<DeviceMenuItem>(MenuItems);

                // Each sub-page receives this device. Lookups such as _pageDic[KEY_ASSIGN] depend
                // on this exact set of page constants.
                _pageDic = new Dictionary<string, IPageView>
                {
                    { MACRO_SETTING, new View.MacroSettingPageView(this).Initialization() },
                    { PROFILE, new View.ProfilePageView(this).Initialization() },
                    { KEY_ASSIGN, new View.KeyAssignPageView(this).Initialization() },
                    { LIGHT_SETTING, new View.LightSettingPageView(this).Initialization() },
                    { FUNCTION_SETTING, new View.FunctionSettingPageView(this).Initialization() },
                    { POWER_SETTING, new View.PowerSettingPageView(this).Initialization() },
                };
                _devicePage.DevicePageViewModel.NavigateTo(_pageDic[KEY_ASSIGN]);
            }
            // Raised even when the page could not be built, so bindings re-read DevicePage and
            // MenuItems in every case.
            OnPropertyChanged(nameof(DevicePage));
            OnPropertyChanged(nameof(MenuItems));

            return this;
        }

        /// <summary>
        /// The application's UI dispatcher; without a WPF Application (tests) the calling thread's.
        /// </summary>
        private static Dispatcher UiDispatcher => System.Windows.Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

        /// <summary>
        /// Blocks the calling thread with sleeps and driver calls, and its steps must run in order.
        /// The list must exist before LoadProfileData indexes it. The firmware version must be read
        /// before LoadProfileData and LoadWakeMode test it. All five slots are loaded before the
        /// active one is chosen.
        /// </summary>
        public override void LoadProfiles()
        {
            IsLoading = true;
            // Reads this device's saved profiles from local storage and sorts them with
            // AgeComparer. The sorted order becomes the order of _profiles and so decides which
            // item sits at each position.
            var profiles = ProfileModel.Load(true, nameof(MOJO7));
            profiles.Sort(new ProfileModel.AgeComparer());
            // Pads the list to five profiles, giving each new one the lowest unused ProfileId. For
            // example, saved ids 0 and 2 produce new ids 1, 3 and 4. Each new profile is flagged
            // onboard and written to file immediately. More than five saved profiles are kept as
            // they are.
            while (profiles.Count < 5)
            {
                byte index = 0;
                while (profiles.Exists(p => p.ProfileId == index)) index++;

                var p = ProfileModel.New(index, $"{LanguangeManager.Instance.GetString("Onboard")}{index + 1}");
                p.IsOnBoard = true;
                p.SaveToFile();
                profiles.Add(p);

                Thread.Sleep(10);
            }

            // List changes are made through the UI's dispatcher because this method, run from a
            // pool thread, also writes to the bound collection.
            UiDispatcher.Invoke(() =>
            {
                // Clearing and refilling happen inside one dispatcher call, so the UI thread sees
                // the rebuild as a single step.
                _profiles.Clear();
                foreach (var profile in profiles)
                {
                    // A renamed profile keeps its own name. Any other profile shows the localized
                    // Onboard text followed by ProfileId + 1, so ProfileId 0 appears with the
                    // number 1.
                    var name = profile.IsRenamed ? profile.ProfileName : $"{LanguangeManager.Instance.GetString("Onboard")}{profile.ProfileId + 1}";
                    var item = new ProfileModelItem(profile.ProfileId, profile, name);
                    // Onboard, link and linked-program values are copied from the saved model onto
                    // the list item.
                    item.IsOnBoard = profile.IsOnBoard;
                    item.IsLinked = profile.IsLinked;
                    item.LinkedProgramInfo = profile.LinkedProgramInfo;
                    _profiles.Add(item);
                }
            });

            // The version read here is stored in _fwVersion. That value later selects the query
            // path in LoadProfileData and gates wake-mode support. A failed query leaves the
            // previous value in place.
            IntPtr ptrVersion = IntPtr.Zero;
            try
            {
                ptrVersion = Marshal.AllocHGlobal(200);
                if (Open_FeatureDevice())
                {
                    // Over a dongle each exchange waits 200 ms first. Direct connections query
                    // straight away.
                    if (ConnectType == ConnectType.Dongle)
                    {
                        Thread.Sleep(200);
                    }

                    if (QueryFWVersion(ptrVersion))
                    {
                        var fw = new byte[4];
                        Marshal.Copy(ptrVersion, fw, 0, 4);
                        // Bytes 2 and 3 are printed as two hex digits, leading zeros are removed,
                        // and the parts are joined by a dot. For example, 0x01 and 0x19 give
                        // "1.19", and 0x10 and 0x05 give "10.5". A zero byte becomes an empty
                        // part, which Version cannot parse.
                        _fwVersion = fw[2].ToString("X2").TrimStart('0') + "." + fw[3].ToString("X2").TrimStart('0');
                        _logger.Debug("Fw version is [" + _fwVersion + "].");
                        // The exact string "10.22" is replaced by "1.0". As a Version, "1.0" is
                        // below 1.19, so this firmware takes the per-part query path and skips
                        // wake mode.
                        if (_fwVersion == "10.22")
                        {
                            _fwVersion = "1.0";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                _logger.Error(ex.StackTrace);
                _logger.Debug("Query fw version error [" + ex.Message + "].");
            }
            finally
            {
                Marshal.FreeHGlobal(ptrVersion);
            }

            // Loads device slots 1 to 5. LoadProfileData returns at once for any id beyond the
            // list length.
            for (int i = 1; i <= 5; i++)
            {
                LoadProfileData(i);
            }

            // Defaults to device slot 1 when the query fails, so the first list item becomes
            // current.
            int profileId = 1;
            IntPtr ptr = IntPtr.Zero;
            try
            {
                ptr = Marshal.AllocHGlobal(200);
                if (Open_FeatureDevice())
                {
                    if (ConnectType == ConnectType.Dongle)
                    {
                        Thread.Sleep(200);
                    }

                    if (QueryProfileId(ptr))
                    {
                        var pf = Marshal.PtrToStructure<PROFILE>(ptr + 2);
                        _logger.Debug($"ProfileId is [{pf.ProfileId}].");
                        profileId = pf.ProfileId;
                    }
                    else
                    {
                        _logger.Debug("Load ProfileId fail.");
                    }

                    // Assigns through the setter. On the first load _curProfile is still null, so
                    // no device write happens; on later calls the setter's background switch also
                    // runs. This is reached only if the device opened. A reported id of 0 or above
                    // the list count throws, and the catch below logs it.
                    CurProfile = _profiles[profileId - 1];
                    CurProfile.IsSelected = true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                _logger.Error(ex.StackTrace);
                _logger.Debug("Query profileId error [" + ex.Message + "].");
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }

            // Collects macros used by any profile's keys. Only profiles whose Keys are loaded take
            // part, and the Exists check means each key index is queried once across all profiles.
            foreach (var item in _profiles)
            {
                if (item is not null)
                {
                    var profileItem = item as ProfileModelItem;
                    if (profileItem is not null)
                    {
                        var profile = profileItem.Value as ProfileModel;
                        if (profile is not null && profile.Keys is not null)
                        {
                            foreach (var button in profile.GetMacroButton())
                            {
                                if (!BoardMacros.Exists(p => p.Index == button.KeyIndex))
                                {
                                    IntPtr pMacro = IntPtr.Zero;
                                    try
                                    {
                                        pMacro = Marshal.AllocHGlobal(200);
                                        if (Open_FeatureDevice())
                                        {
                                            if (ConnectType == ConnectType.Dongle)
                                            {
                                                Thread.Sleep(200);
                                            }

                                            if (QueryMacro(pMacro, button.KeyIndex))
                                            {
                                                // The MACRO struct is read from byte 2 of the reply.
                                                // Its name bytes are decoded as UTF-8, with NUL
                                                // padding removed, only for the log line.
                                                var macro = Marshal.PtrToStructure<MACRO>(pMacro + 2);
                                                _logger.Info($"Macro loaded [{macro.Index}][{Encoding.UTF8.GetString(macro.MacroName).Replace("\0", "")}]");
                                                BoardMacros.Add(macro);
                                            }
                                            else
                                            {
                                                _logger.Debug("Load Macro fail.");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        _logger.Error(ex.Message);
                                        _logger.Error(ex.StackTrace);
                                        _logger.Debug("Query fw version error [" + ex.Message + "].");
                                    }
                                    finally
                                    {
                                        Marshal.FreeHGlobal(pMacro);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Called last because it depends on the _fwVersion read above.
            LoadWakeMode();
        }

        /// <summary>
        /// Reads the device's wake mode only on firmware 1.19 or later. An unparseable or older
        /// version returns without touching WakeMode, and so does a device that fails to open.
        /// </summary>
        public override void LoadWakeMode()
        {
            try
            {
                var firmware = new Version(_fwVersion);
                if (firmware < new Version("1.19"))
                {
                    return;
                }
            }
            catch
            {
                return;
            }

            if (Open_FeatureDevice())
            {
                var pWakeMode = IntPtr.Zero;
                try
                {
                    pWakeMode = Marshal.AllocHGlobal(200);

                    if (ConnectType == ConnectType.Dongle)
                    {
                        Thread.Sleep(200);
                    }

                    if (QueryWakeMode(pWakeMode))
                    {
                        // The mode is the single byte at offset 2 of the reply, cast straight to
                        // WakeMode without a range check.
                        WakeMode = (WakeMode)Marshal.PtrToStructure<byte>(pWakeMode + 2);
                    }
                    else
                    {
                        _logger.Debug("Load WakeMode fail.");
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex.Message);
                    _logger.Error(ex.StackTrace);
                    _logger.Debug("Query WakeMode error [" + ex.Message + "].");
                }
                finally
                {
                    Marshal.FreeHGlobal(pWakeMode);
                }
            }
        }

        /// <summary>
        /// On firmware below 1.19 nothing is sent and true is returned, so callers treat the change
        /// as done. WakeMode is updated only when the send returns a positive value. If the device
        /// cannot be opened, false is returned.
        /// </summary>
        public override bool SetWakeMode(WakeMode mode)
        {
            var firmware = new Version(_fwVersion);
            if (firmware < new Version("1.19"))
            {
                return true;
            }

            bool result = false;
            if (Open_FeatureDevice())
            {
                try
                {
                    _logger.Debug($"Send WakeMode:[{mode}].");
                    if (SendWakeMode((int)mode) > 0)
                    {
                        result = true;
                        WakeMode = mode;
                    }
                    else
                    {
                        _logger.Debug("Send WakeMode fail.");
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex.Message);
                    _logger.Error(ex.StackTrace);
                    _logger.Debug($"Send WakeMode:[{mode}] error [{ex.Message}].");
                }
            }

            return result;
        }

        /// <summary>
        /// Reads one device slot (1-based id) into the ProfileModel at position profileId - 1 and
        /// saves it to file. An id above the list count returns without work. Firmware below 1.19
        /// uses a separate query per part; newer or unparseable versions use one combined query.
        /// The file is saved even if every query failed, keeping the previous values.
        /// </summary>
        public void LoadProfileData(int profileId)
        {
            if (_profiles.Count < profileId) return;
            var item = _profiles[profileId - 1];
            if (item is not null)
            {
                var profileItem = item as ProfileModelItem;
                if (profileItem is not null)
                {
                    var profile = profileItem.Value as ProfileModel;
                    if (profile is not null)
                    {
                        if (Version.TryParse(_fwVersion, out var firmware) && firmware < new Version("1.19"))
                        {
                            if (profile.Keys is not null)
                            {
                                // Keys are read only when the model has both the Normal and Fn
                                // layouts. Normal comes from QueryKeys and Fn from QueryKeys_Fn,
                                // each into its own buffer.
                                if (profile.Keys.ContainsKey(LayoutType.Normal) && profile.Keys.ContainsKey(LayoutType.Fn))
                                {
                                    IntPtr pKeysLeft = IntPtr.Zero;
                                    IntPtr pKeysRight = IntPtr.Zero;
                                    try
                                    {
                                        pKeysLeft = Marshal.AllocHGlobal(200);
                                        pKeysRight = Marshal.AllocHGlobal(200);
                                        if (Open_FeatureDevice())
                                        {
                                            if (ConnectType == ConnectType.Dongle)
                                            {
                                                Thread.Sleep(200);
                                            }

                                            if (QueryKeys(pKeysLeft, profileId))
                                            {
                                                var keys_data = Marshal.PtrToStructure<KEYS>(pKeysLeft + 2);
                                                profile.Keys[LayoutType.Normal].SetValue(keys_data);
                                            }

                                            if (ConnectType == ConnectType.Dongle)
                                            {
                                                Thread.Sleep(200);
                                            }

                                            if (QueryKeys_Fn(pKeysRight, profileId))
                                            {
                                                var keys_data = Marshal.PtrToStructure<KEYS>(pKeysRight + 2);
                                                profile.Keys[LayoutType.Fn].SetValue(keys_data);
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        _logger.Error(ex.Message);
                                        _logger.Error(ex.StackTrace);
                                        _logger.Debug("Query keys error [" + ex.Message + "].");
                                    }
                                    finally
                                    {
                                        Marshal.FreeHGlobal(pKeysLeft);
                                        Marshal.FreeHGlobal(pKeysRight);
                                    }
                                }
                            }

                            // Rate and sensor are read as a pair, and only when both parts exist
                            // in the model.
                            if (profile.Sensor is not null && profile.Rate is not null)
                            {
                                IntPtr pRate = IntPtr.Zero;
                                IntPtr pSensor = IntPtr.Zero;
                                try
                                {
                                    pRate = Marshal.AllocHGlobal(200);
                                    pSensor = Marshal.AllocHGlobal(200);
                                    if (Open_FeatureDevice())
                                    {
                                        if (ConnectType == ConnectType.Dongle)
                                        {
                                            Thread.Sleep(200);
                                        }

                                        if (QueryPRate(pRate, profileId))
                                        {
                                            // Reply byte 2 is the profile id and byte 3 the rate
                                            // code. Codes 1, 2, 4 and 8 map to 1000, 500, 250 and
                                            // 125 Hz; any other code falls back to 250 Hz.
                                            var rate_data = new byte[4];
                                            Marshal.Copy(pRate, rate_data, 0, 4);
                                            var hz = rate_data[3] switch
                                            {
                                                1 => RATE_ENUM.HZ_1000,
                                                2 => RATE_ENUM.HZ_500,
                                                4 => RATE_ENUM.HZ_250,
                                                8 => RATE_ENUM.HZ_125,
                                                _ => RATE_ENUM.HZ_250,
                                            };
                                            var rate = new RATE
                                            {
                                                ProfileId = rate_data[2],
                                                HZ = hz,
                                            };
                                            profile.Rate.SetValue(rate);
                                        }

                                        if (ConnectType == ConnectType.Dongle)
                                        {
                                            Thread.Sleep(200);
                                        }

                                        if (QuerySensorSetting(pSensor, profileId))
                                        {
                                            var sensorData = Marshal.PtrToStructure<SENSOR>(pSensor + 2);
                                            // A current DPI level of 0 is raised to 1, so the
                                            // model never receives level 0 from this read.
                                            if (sensorData.CurrentDpiLevel == 0)
                                            {
                                                sensorData.CurrentDpiLevel = 1;
                                            }
                                            profile.Sensor.SetValue(sensorData);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _logger.Error(ex.Message);
                                    _logger.Error(ex.StackTrace);
                                    _logger.Debug("Query rate error [" + ex.Message + "].");
                                }
                                finally
                                {
                                    Marshal.FreeHGlobal(pRate);
                                    Marshal.FreeHGlobal(pSensor);
                                }
                            }
                            if (profile.Light is not null)
                            {
                                IntPtr pLight = IntPtr.Zero;
                                try
                                {
                                    pLight = Marshal.AllocHGlobal(200);
                                    if (Open_FeatureDevice())
                                    {
                                        if (ConnectType == ConnectType.Dongle)
                                        {
                                            Thread.Sleep(200);
                                        }

                                        if (QueryLight(pLight, profileId))
                                        {
                                            var light_data = Marshal.PtrToStructure<LIGHT>(pLight + 2);
                                            // The light struct is read from byte 2 of the reply
                                            // and applied as read.
                                            profile.Light.SetValue(light_data);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _logger.Error(ex.Message);
                                    _logger.Error(ex.StackTrace);
                                    _logger.Debug("Query light error [" + ex.Message + "].");
                                }
                                finally
                                {
                                    Marshal.FreeHGlobal(pLight);
                                }
                            }
                        }
                        else
                        {
                            // The combined reply goes into a 300-byte buffer. It holds id, rate,
                            // sensor, light and both key layouts, in that order.
                            IntPtr pData = IntPtr.Zero;
                            try
                            {
                                pData = Marshal.AllocHGlobal(300);
                                if (Open_FeatureDevice())
                                {
                                    if (ConnectType == ConnectType.Dongle)
                                    {
                                        Thread.Sleep(200);
                                    }

                                    if (QueryOneProfileData(pData, profileId))
                                    {
                                        // Parsing begins at byte 2, the profile id. Byte 3 is the
                                        // rate code, mapped as in the older path, and the SENSOR
                                        // struct starts at byte 4.
                                        var offset = 2;

                                        var id_data = Marshal.ReadByte(pData, offset);
                                        offset++;

                                        var rate_data = Marshal.ReadByte(pData, offset);
                                        RATE_ENUM hz;
                                        hz = rate_data switch
                                        {
                                            1 => RATE_ENUM.HZ_1000,
                                            2 => RATE_ENUM.HZ_500,
                                            4 => RATE_ENUM.HZ_250,
                                            8 => RATE_ENUM.HZ_125,
                                            _ => RATE_ENUM.HZ_250,
                                        };
                                        offset += 2;

                                        var sensorData = Marshal.PtrToStructure<SENSOR>(IntPtr.Add(pData, offset - 1));
                                        // The id from byte 2 overwrites the ProfileId field of
                                        // each parsed struct, so every part carries the reply's id
                                        // rather than whatever byte sits at that position.
                                        sensorData.ProfileId = id_data;
                                        if (sensorData.CurrentDpiLevel == 0)
                                        {
                                            sensorData.CurrentDpiLevel = 1;
                                        }
                                        // The light block starts two bytes after the end of the
                                        // sensor struct, at 6 + SizeOf<SENSOR>(). With a 48-byte
                                        // SENSOR, that is byte 54.
                                        offset += Marshal.SizeOf<SENSOR>() - 1;
                                        offset += 2;

                                        var lightData = Marshal.PtrToStructure<LIGHT>(IntPtr.Add(pData, offset));
                                        lightData.ProfileId = id_data;
                                        // Each key layout starts one byte after the end of the
                                        // struct before it. Normal keys start at the light start +
                                        // SizeOf<LIGHT>() + 1, and Fn keys at the Normal start +
                                        // SizeOf<KEYS>() + 1.
                                        offset += Marshal.SizeOf<LIGHT>() - 1;
                                        offset += 2;

                                        var keysLeftData = Marshal.PtrToStructure<KEYS>(IntPtr.Add(pData, offset));
                                        keysLeftData.ProfileId = id_data;
                                        offset += Marshal.SizeOf<KEYS>() - 1;
                                        offset += 2;


                                        var keysRightData = Marshal.PtrToStructure<KEYS>(IntPtr.Add(pData, offset));
                                        keysRightData.ProfileId = id_data;


                                        // Each part is applied only if the model has it, and a
                                        // missing key layout is skipped on its own. The per-part
                                        // path above instead requires both layouts before reading
                                        // keys.
                                        if (profile.Rate is not null)
                                        {
                                            profile.Rate.SetValue(new RATE { ProfileId = id_data, HZ = hz });
                                        }
                                        if (profile.Sensor is not null)
                                        {
                                            profile.Sensor.SetValue(sensorData);
                                        }
                                        if (profile.Light is not null)
                                        {
                                            profile.Light.SetValue(lightData);
                                        }
                                        if (profile.Keys is not null && profile.Keys.ContainsKey(LayoutType.Normal))
                                        {
                                            profile.Keys[LayoutType.Normal].SetValue(keysLeftData);
                                        }
                                        if (profile.Keys is not null && profile.Keys.ContainsKey(LayoutType.Fn))
                                        {
                                            profile.Keys[LayoutType.Fn].SetValue(keysRightData);
                                        }
                                    }
                                    else
                                    {
                                        _logger.Debug("Query one profile data fail.");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                _logger.Error(ex.Message);
                                _logger.Error(ex.StackTrace);
                                _logger.Debug("Query one profile data error [" + ex.Message + "].");
                            }
                            finally
                            {
                                Marshal.FreeHGlobal(pData);
                            }
                        }
                        // Saves whatever the model holds now, whether it was freshly read or left
                        // from before.
                        profile.SaveToFile();
                    }
                }
            }
        }

        /// <summary>
        /// Saves every profile. One file that fails is logged, and the remaining profiles are still
        /// saved.
        /// </summary>
        public override void SaveProfiles()
        {
            foreach (var item in _profiles)
            {
                try
                {
                    item.Value.SaveToFile();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
            }
        }

        /// <summary>
        /// Marks the item whose Index equals profileId as current and clears IsSelected on every
        /// other item, without the device round trip of the CurProfile setter. Index is compared
        /// directly with the argument. If that profile is already current, nothing is raised, but
        /// the popup below still appears when enabled.
        /// </summary>
        public override void SetProfileId(int profileId)
        {
            foreach (var item in _profiles)
            {
                if (item is not null && item.Index == profileId)
                {
                    if (SetProperty(ref _curProfile, item))
                    {
                        // Dispatcher.CurrentDispatcher belongs to the calling thread, so this runs
                        // synchronously on that thread rather than on UiDispatcher.
                        Dispatcher.CurrentDispatcher.Invoke(() =>
                        {
                            ProfileChanged?.Invoke(item);
                            _curProfile.IsSelected = true;
                            OnPropertyChanged(nameof(CurProfile));
                        });
                    }
                }
                else if (item is not null)
                {
                    item.IsSelected = false;
                }
            }

            if (_settingData.IsProfileNotify)
            {
                // The popup text falls back to an empty string when no profile is current.
                PopupMessageNotify(new NotifyData
                {
                    Title = GetString("SwitchProfile"),
                    Content = CurProfile?.Text ?? "",
                });
            }
        }

        public override void SetDpiLevel(int dpiLevel)
        {
            DpiLevelChanged?.Invoke(dpiLevel);
        }

        /// <summary>
        /// Base cleanup runs first, then the driver handle is closed, which clears IsOpen on
        /// success.
        /// </summary>
        public override void Close()
        {
            base.Close();
            Close_FeatureDevice();
        }

        /// <summary>
        /// Writes the built-in defaults into the current profile's slot on the device, then reads
        /// them back into the model. As async void, it tells the caller nothing about completion.
        /// The buffers are sized from the struct layouts and freed only after the awaited task and
        /// its continuation have finished.
        /// </summary>
        public override async void ResetToFactory()
        {
            if (CurProfile is null) return;
            IntPtr pKeys = default;
            IntPtr pLight = default;
            IntPtr pSensor = default;
            IntPtr pRate = default;

            pKeys = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(KEYS)));
            pLight = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(LIGHT)));
            pSensor = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SENSOR)));
            pRate = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(RATE)));

            try
            {
                // The 20-second token only keeps the task from starting late; it does not
                // interrupt the work once it is running.
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(20));
                await Task.Run(async () =>
                {
                    IsLoading = true;
                    if (Open_FeatureDevice())
                    {
                        // The profile at Index 0 resets device slot 1. The id overwrites the first
                        // byte of each default block before it is sent.
                        byte profileId = (byte)(CurProfile.Index + 1);
                        Marshal.Copy(KEYS_DEFAULT, 0, pKeys, Marshal.SizeOf(typeof(KEYS)));
                        Marshal.WriteByte(pKeys, profileId);

                        // The Normal layout is sent twice, with the dongle pause between the
                        // sends. The same default key block then goes to the Fn layout.
                        SendKeys(pKeys, 91);

                        if (ConnectType == ConnectType.Dongle)
                        {
                            await Task.Delay(200);
                        }

                        SendKeys(pKeys, 91);

                        if (ConnectType == ConnectType.Dongle)
                        {
                            await Task.Delay(200);
                        }

                        SendKeys_Fn(pKeys, 91);

                        if (ConnectType == ConnectType.Dongle)
                        {
                            await Task.Delay(200);
                        }

                        Marshal.Copy(LIGHT_DEFAULT, 0, pLight, Marshal.SizeOf(typeof(LIGHT)));
                        Marshal.WriteByte(pLight, profileId);

                        SendLight(pLight, 9);

                        if (ConnectType == ConnectType.Dongle)
                        {
                            await Task.Delay(200);
                        }

                        Marshal.Copy(SENSOR_DEFAULT, 0, pSensor, Marshal.SizeOf(typeof(SENSOR)));
                        Marshal.WriteByte(pSensor, profileId);
                        SendSensorSetting(pSensor, 48);

                        if (ConnectType == ConnectType.Dongle)
                        {
                            await Task.Delay(200);
                        }

                        Marshal.Copy(RATE_DEFAULT, 0, pRate, Marshal.SizeOf(typeof(RATE)));
                        Marshal.WriteByte(pRate, profileId);
                        SendPRate(pRate, 2);

                        if (ConnectType == ConnectType.Dongle)
                        {
                            await Task.Delay(200);
                        }

                        // Wake mode is reset along with the rest. SetWakeMode itself does nothing
                        // on firmware below 1.19.
                        SetWakeMode(WakeMode.Key);

                        if (ConnectType == ConnectType.Dongle)
                        {
                            await Task.Delay(200);
                        }

                        // Reloads the slot from the device, which also saves the profile file,
                        // before listeners receive ProfileChanged.
                        LoadProfileData(profileId);

                        ProfileChanged?.Invoke(CurProfile);
                    }
                }, cts.Token).ContinueWith(p =>
                {
                    if (p.IsFaulted)
                    {
                        Exception ex = p.Exception;
                        while (ex != null)
                        {
                            _logger.Error(ex);
                            ex = ex.InnerException;
                        }
                    }
                    IsLoading = false;
                    _stopwatch.Restart();
                });
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                _logger.Error(ex.StackTrace);
                _logger.Debug("ResetToFactory error [" + ex.Message + "].");
            }
            finally
            {
                Marshal.FreeHGlobal(pKeys);
                Marshal.FreeHGlobal(pLight);
                Marshal.FreeHGlobal(pSensor);
                Marshal.FreeHGlobal(pRate);
            }
        }

        /// <summary>
        /// Uploads a profile's keys, light, sensor and rate to the device, using each part's
        /// ToStruct with the profile's own ProfileId. It returns early for a null item or a value
        /// that is not a ProfileModel. Inside the task, it stops before setting IsLoading if any
        /// part is missing.
        /// </summary>
        public override async void SendProfile(IProfileModelItem profileItem)
        {
            if (profileItem is null) return;
            if (profileItem.Value is not ProfileModel profile) return;
            IntPtr keys_data = default;
            IntPtr light_data = default;
            IntPtr sensor_data = default;
            IntPtr rate_data = default;

            keys_data = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(KEYS)));
            light_data = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(LIGHT)));
            sensor_data = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SENSOR)));
            rate_data = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(RATE)));

            try
            {
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(20));
                await Task.Run(async () =>
                {
                    if (profile.Keys is null ||
                    profile.Light is null ||
                    profile.Sensor is null ||
                    profile.Rate is null)
                    {
                        return;
                    }

                    IsLoading = true;
                    if (Open_FeatureDevice())
                    {
                        // A model lacking the Normal or Fn layout throws here. The continuation
                        // logs that fault, and nothing has been sent at that point.
                        var keys = profile.Keys[LayoutType.Normal].ToStruct(profile.ProfileId);
                        var keys_fn = profile.Keys[LayoutType.Fn].ToStruct(profile.ProfileId);
                        var light = profile.Light.ToStruct(profile.ProfileId);
                        var sensor = profile.Sensor.ToStruct(profile.ProfileId);
                        var rate = profile.Rate.ToStruct(profile.ProfileId);

                        // Each buffer holds one struct sized by Marshal.SizeOf. keys_data is
                        // reused for the Fn layout after the Normal layout has been sent twice.
                        Marshal.StructureToPtr(keys, keys_data, true);
                        SendKeys(keys_data, 91);

                        if (ConnectType == ConnectType.Dongle)
                        {
                            await Task.Delay(200);
                        }

                        SendKeys(keys_data, 91);

                        if (ConnectType == ConnectType.Dongle)
                        {
                            await Task.Delay(200);
                        }

                        Marshal.StructureToPtr(keys_fn, keys_data, true);
                        SendKeys_Fn(keys_data, 91);

                        if (ConnectType == ConnectType.Dongle)
                        {
                            await Task.Delay(200);
                        }

                        Marshal.StructureToPtr(light, light_data, true);
                        SendLight(light_data, 9);

                        if (ConnectType == ConnectType.Dongle)
                        {
                            await Task.Delay(200);
                        }

                        Marshal.StructureToPtr(sensor, sensor_data, true);
                        SendSensorSetting(sensor_data, 48);

                        if (ConnectType == ConnectType.Dongle)
                        {
                            await Task.Delay(200);
                        }

                        Marshal.StructureToPtr(rate, rate_data, true);
                        SendPRate(rate_data, 2);

                        if (ConnectType == ConnectType.Dongle)
                        {
                            await Task.Delay(200);
                        }
                    }
                }, cts.Token).ContinueWith(p =>
                {
                    if (p.IsFaulted)
                    {
                        Exception ex = p.Exception;
                        while (ex != null)
                        {
                            _logger.Error(ex);
                            ex = ex.InnerException;
                        }
                    }
                    IsLoading = false;
                    _stopwatch.Restart();
                });
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
                _logger.Error(ex.StackTrace);
                _logger.Debug("SendProfile error [" + ex.Message + "].");
            }
            finally
            {
                Marshal.FreeHGlobal(keys_data);
                Marshal.FreeHGlobal(light_data);
                Marshal.FreeHGlobal(sensor_data);
                Marshal.FreeHGlobal(rate_data);
            }
        }

        /// <summary>
        /// Compares the published firmware version with _fwVersion. When isUpdate is true and the
        /// published version is newer, it downloads and applies the update and reports progress in
        /// FwUpdateInfo. UI-bound properties are set through UiDispatcher because code after an
        /// await may run on another thread. IsFwUpdating is cleared at the end whether or not an
        /// update was found.
        /// </summary>
        public override async void CheckFwNewUpdate(bool isUpdate)
        {
            var versionItem = await FwUpdateUtils.Instance
                .CheckForUpdatesAsync("https://firmware.example/allinone/MMO7+/fwupdate.json");
            // A device or published version that does not parse offers no update.
            if (versionItem != null && Version.TryParse(_fwVersion, out var deviceVersion) && Version.TryParse(versionItem.Version, out var updateVersion))
            {
                UiDispatcher.Invoke(() =>
                {
                    // True only for a strictly newer published version. For example, device 1.19
                    // against published 1.19 gives false, and against 1.20 gives true.
                    IsFwNewUpdate = updateVersion > deviceVersion;
                    DevicesManager.Instance.NewFwChecked();
                });
                if (updateVersion > deviceVersion && isUpdate)
                {
                    await FwUpdateUtils.Instance.ApplyUpdateAsync(
                        (double progress) =>
                        {
                            UiDispatcher.Invoke(() =>
                            {
                                // Progress is shown with one decimal after the localized
                                // Downloading text, so 42.37 appears as 42.4%.
                                FwUpdateInfo = $"{LanguangeManager.Instance.GetString("Downloading")} {progress:0.0}%";
                            });
                        },
                        (bool isSuccess, string msg) =>
                        {
                            UiDispatcher.Invoke(() =>
                            {
                                // The callback's message is looked up as a resource key. A null
                                // lookup result shows an empty string.
                                FwUpdateInfo = LanguangeManager.Instance.GetString(msg) ?? "";
                            });
                        },
                        versionItem);
                }
            }

            UiDispatcher.Invoke(() =>
            {
                IsFwUpdating = false;
            });
        }

        /// <summary>
        /// Once IsOpen is true, no reopen is attempted until Close_FeatureDevice closes the handle,
        /// even if ConnectType has changed since. A ConnectType other than DirectRF or Dongle
        /// leaves IsOpen unchanged.
        /// </summary>
        public bool Open_FeatureDevice()
        {
            if (IsOpen)
            {
                return true;
            }

            if (ConnectType == ConnectType.DirectRF)
            {
                IsOpen = DriverApi.Open_FeatureDevice();
            }

            if (ConnectType == ConnectType.Dongle)
            {
                IsOpen = DriverApi.Open_FeatureDevice_Dongle();
            }

            return IsOpen;
        }
        /// <summary>
        /// Tries the close up to five times through the driver entry for the current ConnectType. A
        /// handle already marked closed returns true at once.
        /// </summary>
        public bool Close_FeatureDevice()
        {
            if (!IsOpen)
            {
                return true;
            }

            bool result = false;
            for (int times = 5; result == false && times > 0; times--)
            {
                if (ConnectType == ConnectType.DirectRF)
                {
                    result = DriverApi.Close_FeatureDevice();
                }

                if (ConnectType == ConnectType.Dongle)
                {
                    result = DriverApi.Close_FeatureDevice_Dongle();
                }
            }

            // A closed handle is opened again by the next Open_FeatureDevice.
            IsOpen = !result;
            return result;
        }
        /// <summary>
        /// Every Send wrapper has this shape. It calls the direct or dongle driver entry for
        /// ConnectType, stops at the first result of exactly 1 or after five attempts, and returns
        /// the last result. A ConnectType other than DirectRF or Dongle returns 0. Length is the
        /// byte count handed to the driver, 48 by default for the sensor block.
        /// </summary>
        public int SendSensorSetting(IntPtr pbuffer, uint Length = 48)
        {
            int iresult = 0;
            for (int times = 5; iresult != 1 && times > 0; times--)
            {
                if (ConnectType == ConnectType.DirectRF)
                {
                    iresult = DriverApi.SendSensorSetting(pbuffer, Length);
                }

                if (ConnectType == ConnectType.Dongle)
                {
                    iresult = DriverApi.SendSensorSetting_Dongle(pbuffer, Length);
                }
            }

            return iresult;
        }
        /// <summary>
        /// Same retry pattern, with a 2-byte rate block by default.
        /// </summary>
        public int SendPRate(IntPtr pbuffer, uint Length = 2)
        {
            int iresult = 0;
            for (int times = 5; iresult != 1 && times > 0; times--)
            {
                if (ConnectType == ConnectType.DirectRF)
                {
                    iresult = DriverApi.SendPRate(pbuffer, Length);
                }

                if (ConnectType == ConnectType.Dongle)
                {
                    iresult = DriverApi.SendPRate_Dongle(pbuffer, Length);
                }
            }

            return iresult;
        }
        /// <summary>
        /// Same retry pattern. Here the length is a ulong, 127 by default.
        /// </summary>
        public int SendMacro(IntPtr pbuffer, ulong Length = 127)
        {
            int iresult = 0;
            for (int times = 5; iresult != 1 && times > 0; times--)
            {
                if (ConnectType == ConnectType.DirectRF)
                {
                    iresult = DriverApi.SendMacro(pbuffer, Length);
                }

                if (ConnectType == ConnectType.Dongle)
                {
                    iresult = DriverApi.SendMacro_Dongle(pbuffer, Length);
                }
            }

            return iresult;
        }
        /// <summary>
        /// Sends the Normal key layout, 91 bytes by default.
        /// </summary>
        public int SendKeys(IntPtr pbuffer, uint Length = 91)
        {
            int iresult = 0;
            for (int times = 5; iresult != 1 && times > 0; times--)
            {
                if (ConnectType == ConnectType.DirectRF)
                {
                    iresult = DriverApi.SendKeys(pbuffer, Length);
                }

                if (ConnectType == ConnectType.Dongle)
                {
                    iresult = DriverApi.SendKeys_Dongle(pbuffer, Length);
                }
            }

            return iresult;
        }
        /// <summary>
        /// Same as SendKeys but sends to the Fn layout.
        /// </summary>
        public int SendKeys_Fn(IntPtr pbuffer, uint Length = 91)
        {
            int iresult = 0;
            for (int times = 5; iresult != 1 && times > 0; times--)
            {
                if (ConnectType == ConnectType.DirectRF)
                {
                    iresult = DriverApi.SendKeys_Fn(pbuffer, Length);
                }

                if (ConnectType == ConnectType.Dongle)
                {
                    iresult = DriverApi.SendKeys_Fn_Dongle(pbuffer, Length);
                }
            }

            return iresult;
        }
        /// <summary>
        /// Same retry pattern, with a 9-byte light block by default.
        /// </summary>
        public int SendLight(IntPtr pbuffer, uint Length = 9)
        {
            int iresult = 0;
            for (int times = 5; iresult != 1 && times > 0; times--)
            {
                if (ConnectType == ConnectType.DirectRF)
                {
                    iresult = DriverApi.SendLight(pbuffer, Length);
                }

                if (ConnectType == ConnectType.Dongle)
                {
                    iresult = DriverApi.SendLight_Dongle(pbuffer, Length);
                }
            }

            return iresult;
        }
        /// <summary>
        /// Used by the CurProfile setter with the marshalled PROFILE struct.
        /// </summary>
        public int SendProfileId(IntPtr pbuffer, uint Length = 2)
        {
            int iresult = 0;
            for (int times = 5; iresult != 1 && times > 0; times--)
            {
                if (ConnectType == ConnectType.DirectRF)
                {
                    iresult = DriverApi.SendProfileId(pbuffer, Length);
                }

                if (ConnectType == ConnectType.Dongle)
                {
                    iresult = DriverApi.SendProfileId_Dongle(pbuffer, Length);
                }
            }

            return iresult;
        }

        /// <summary>
        /// The mode goes to the driver as an int, not a buffer. This loop stops early only on 1,
        /// while SetWakeMode counts any positive result as success.
        /// </summary>
        public int SendWakeMode(int iMode)
        {
            int iresult = 0;
            for (int times = 5; iresult != 1 && times > 0; times--)
            {
                if (ConnectType == ConnectType.DirectRF)
                {
                    iresult = DriverApi.SendWakeMode(iMode);
                }

                if (ConnectType == ConnectType.Dongle)
                {
                    iresult = DriverApi.SendWakeMode_Dongle(iMode);
                }
            }

            return iresult;
        }

        /// <summary>
        /// Every Query wrapper retries until the driver returns true, at most five times. The reply
        /// lands in pBuffer, and callers read their data from byte 2 onward. After five failures it
        /// returns false, and callers then ignore the buffer.
        /// </summary>
        public bool QueryProfileId(IntPtr pBuffer)
        {
            bool result = false;
            for (int times = 5; result == false && times > 0; times--)
            {
                if (ConnectType == ConnectType.DirectRF)
                {
                    result = DriverApi.QueryProfileId(pBuffer);
                }

                if (ConnectType == ConnectType.Dongle)
                {
                    result = DriverApi.QueryProfileId_Dongle(pBuffer);
                }
            }

            return result;
        }
        /// <summary>
        /// iProfileId is the 1-based device slot passed through from LoadProfileData.
        /// </summary>
        public bool QuerySensorSetting(IntPtr pBuffer, int iProfileId)
        {
            bool result = false;
            for (int times = 5; result == false && times > 0; times--)
            {
                if (ConnectType == ConnectType.DirectRF)
                {
                    result = DriverApi.QuerySensorSetting(pBuffer, iProfileId);
                }

                if (ConnectType == ConnectType.Dongle)
                {
                    result = DriverApi.QuerySensorSetting_Dongle(pBuffer, iProfileId);
                }
            }

            return result;
        }
        /// <summary>
        /// Fills pBuffer with the LIGHT reply for the given 1-based slot.
        /// </summary>
        public bool QueryLight(IntPtr pBuffer, int iProfileId)
        {
            bool result = false;
            for (int times = 5; result == false && times > 0; times--)
            {
                if (ConnectType == ConnectType.DirectRF)
                {
                    result = DriverApi.QueryLight(pBuffer, iProfileId);
                }

                if (ConnectType == ConnectType.Dongle)
                {
                    result = DriverApi.QueryLight_Dongle(pBuffer, iProfileId);
                }
            }

            return result;
        }
        /// <summary>
        /// Reply bytes 2 and 3 hold the profile id and rate code that LoadProfileData decodes.
        /// </summary>
        public bool QueryPRate(IntPtr pBuffer, int iProfileId)
        {
            bool result = false;
            for (int times = 5; result == false && times > 0; times--)
            {
                if (ConnectType == ConnectType.DirectRF)
                {
                    result = DriverApi.QueryPRate(pBuffer, iProfileId);
                }

                if (ConnectType == ConnectType.Dongle)
                {
                    result = DriverApi.QueryPRate_Dongle(pBuffer, iProfileId);
                }
            }

            return result;
        }
        /// <summary>
        /// Reads the Normal key layout. QueryKeys_Fn below reads the Fn layout.
        /// </summary>
        public bool QueryKeys(IntPtr pBuffer, int iProfileId)
        {
            bool result = false;
            for (int times = 5; result == false && times > 0; times--)
            {
                if (ConnectType == ConnectType.DirectRF)
                {
                    result = DriverApi.QueryKeys(pBuffer, iProfileId);
                }

                if (ConnectType == ConnectType.Dongle)
                {
                    result = DriverApi.QueryKeys_Dongle(pBuffer, iProfileId);
                }
            }

            return result;
        }
        public bool QueryKeys_Fn(IntPtr pBuffer, int iProfileId)
        {
            bool result = false;
            for (int times = 5; result == false && times > 0; times--)
            {
                if (ConnectType == ConnectType.DirectRF)
                {
                    result = DriverApi.QueryKeys_Fn(pBuffer, iProfileId);
                }

                if (ConnectType == ConnectType.Dongle)
                {
                    result = DriverApi.QueryKeys_Fn_Dongle(pBuffer, iProfileId);
                }
            }

            return result;
        }
        /// <summary>
        /// iMacroIndex is the key index of a macro button from a profile's keys.
        /// </summary>
        public bool QueryMacro(IntPtr pBuffer, int iMacroIndex)
        {
            bool result = false;
            for (int times = 5; result == false && times > 0; times--)
            {
                if (ConnectType == ConnectType.DirectRF)
                {
                    result = DriverApi.QueryMacro(pBuffer, iMacroIndex);
                }

                if (ConnectType == ConnectType.Dongle)
                {
                    result = DriverApi.QueryMacro_Dongle(pBuffer, iMacroIndex);
                }
            }

            return result;
        }
        /// <summary>
        /// Reply bytes 2 and 3 are the version parts that LoadProfiles formats into _fwVersion.
        /// </summary>
        public bool QueryFWVersion(IntPtr pBuffer)
        {
            bool result = false;
            for (int times = 5; result == false && times > 0; times--)
            {
                if (ConnectType == ConnectType.DirectRF)
                {
                    result = DriverApi.QueryFWVersion(pBuffer);
                }

                if (ConnectType == ConnectType.Dongle)
                {
                    result = DriverApi.QueryFWVersion_Dongle(pBuffer);
                }
            }

            return result;
        }
        /// <summary>
        /// Returns the combined block parsed by the newer-firmware path of LoadProfileData, whose
        /// buffer is 300 bytes.
        /// </summary>
        public bool QueryOneProfileData(IntPtr pBuffer, int iProfileId)
        {
            bool result = false;
            for (int times = 5; result == false && times > 0; times--)
            {
                if (ConnectType == ConnectType.DirectRF)
                {
                    result = DriverApi.QueryOneProfileData(pBuffer, iProfileId);
                }

                if (ConnectType == ConnectType.Dongle)
                {
                    result = DriverApi.QueryOneProfileData_Dongle(pBuffer, iProfileId);
                }
            }

            return result;
        }

        /// <summary>
        /// Reply byte 2 is the wake-mode value read by LoadWakeMode.
        /// </summary>
        public bool QueryWakeMode(IntPtr pBuffer)
        {
            bool result = false;
            for (int times = 5; result == false && times > 0; times--)
            {
                if (ConnectType == ConnectType.DirectRF)
                {
                    result = DriverApi.QueryWakeMode(pBuffer);
                }

                if (ConnectType == ConnectType.Dongle)
                {
                    result = DriverApi.QueryWakeMode_Dongle(pBuffer);
                }
            }

            return result;
        }

        /// <summary>
        /// After a language change, onboard profiles that were never renamed get the Onboard text
        /// in the new language plus ProfileId + 1. Their list text is updated to match. Renamed or
        /// non-onboard profiles keep their names.
        /// </summary>
        protected override void LanguageChangedNotiry()
        {
            base.LanguageChangedNotiry();
            foreach (var item in Profiles)
            {
                if (item.IsOnBoard && !item.Value.IsRenamed)
                {
                    item.Value.ProfileName = $"{LanguangeManager.Instance.GetString("Onboard")}{item.Value.ProfileId + 1}";
                    item.Text = item.Value.ProfileName;
                }
            }
        }
    }
}
