/*
 * Backs a device settings page for lift, angle snap, enabled DPI levels, centre offset, per-level
 * DPI values and colours, polling rate and an aim DPI. Refresh copies the current profile into the
 * backing fields with SetProperty, so loading raises change notifications without running the
 * saving setters. Setters for Lift, AngleSnap and DpiOnOff start Save on a background task, and
 * Rate starts SaveRate. Both pack page state into the profile, marshal it to unmanaged memory,
 * send it to the device and write the profile file, one call at a time under _saveLock. AimDpi
 * only updates the profile and raises IsAimDpiChange; SaveAimDpi later rewrites the matching
 * button bindings and sends the key tables.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using obrenix.allinone.viewmodel;
using System.Collections.ObjectModel;
using obrenix.allinone.model;
using obrenix.allinone.devices.MOJO7.Api;
using System.Runtime.InteropServices;
using System.Diagnostics;
using obrenix.allinone.devices.MOJO7.Model;
using System.Windows;
using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.interfaces.Model;
using obrenix.allinone.common.Enum;
using obrenix.allinone.resources.Languange;
using static obrenix.allinone.devices.MOJO7.Device;
using System.Windows.Media;
using WindowsHookEx;
using System.ComponentModel;

namespace obrenix.allinone.devices.MOJO7.ViewModel {
    public class FunctionSettingPageViewModel : MOJO7ViewModelBase {
        /// <summary>
        /// Base position for the centre marker; CenterOffset moves only its Y coordinate.
        /// </summary>
        private static readonly Point DEFAULT_CENTER_POINT = new Point(107, 146);
        private byte _lift;
        /// <summary>
        /// Matches the fallback Refresh uses when the profile's AimDpi is 0.
        /// </summary>
        private int _aimDpi = 350;
        private bool _angleSnap = true;
        private byte _centerOffset = 2;
        private Point _centerPoint = DEFAULT_CENTER_POINT;
        /// <summary>
        /// Index of the highest enabled DPI level, not a bit mask: Save turns it into bits 0
        /// through this value.
        /// </summary>
        private byte _dpiOnOff = 1;
        /// <summary>
        /// Read as a 1-based level by the CurrentDpiLevel setter, Refresh and OnDpiLevelChanged.
        /// </summary>
        private byte _currentDpiLevel = 0;
        private byte _dpiIndicationType = 0;
        private ObservableCollection<DpiSettingItem> _dpiItems = new ObservableCollection<DpiSettingItem>();
        private DpiSettingItem _selectDpiItem;
        /// <summary>
        /// Cast straight to DriverApi.RATE_ENUM by SaveRate.
        /// </summary>
        private byte _rate = 0;

        /// <summary>
        /// Mirrors the IsValueSaved flag of the DPI item for the current level.
        /// </summary>
        private bool _isValueSaved = true;
        // Save and SaveRate run one at a time: each writes the profile file, and Save the sensor data.
        private readonly SemaphoreSlim _saveLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Saves only on a real change; Refresh writes _lift directly, so loading a profile never
        /// starts a send. The Save result is discarded.
        /// </summary>
        public byte Lift {
            get => _lift;
            set { 
                if (!SetProperty(ref _lift, value)) return;
                Task.Run(async () => {
                    return await Save();
                });
            }
        }

        /// <summary>
        /// The SetProperty result is ignored, so setting the same value still writes the profile
        /// file. Nothing reaches the device here; IsAimDpiChange tells the caller to run
        /// SaveAimDpi.
        /// </summary>
        public int AimDpi {
            get => _aimDpi; 
            set {
                SetProperty(ref _aimDpi, value);
                if(_device != null && _device.CurProfile != null) {
                    if(_device.CurProfile.Value is ProfileModel profile && profile.Keys != null) {
                        profile.AimDpi = value;
                        profile.SaveToFile();
                        IsAimDpiChange = true;
                    }
                }
            }
        }

        /// <summary>
        /// Set by the AimDpi setter once the profile file has been written, and cleared at the
        /// start of SaveAimDpi.
        /// </summary>
        public bool IsAimDpiChange {
            get; set;
        }

        /// <summary>
        /// Same pattern as Lift: a change starts a background Save whose result is dropped.
        /// </summary>
        public bool AngleSnap {
            get => _angleSnap; 
            set {
                if (!SetProperty(ref _angleSnap, value)) return;
                Task.Run(async () => { 
                    return await Save(); 
                });
            }
        }
        /// <summary>
        /// Sends nothing. It maps the level to a Y shift from the base point: 0 gives -30, 1 gives
        /// -10, 2 gives 0, 3 gives +10, 4 gives +30, and any other value keeps -30. For example, 3
        /// places the marker at Y 156.
        /// </summary>
        public byte CenterOffset {
            get => _centerOffset;
            set {
                SetProperty(ref _centerOffset, value);
                int offset = -30;
                switch (value) {
                    case 0:
                        break;
                    case 1:
                        offset += 20;
                        break;
                    case 2:
                        offset += 30;
                        break;
                    case 3:
                        offset += 40;
                        break;
                    case 4:
                        offset += 60;
                        break;
                }
                CenterPoint = new Point(DEFAULT_CENTER_POINT.X, DEFAULT_CENTER_POINT.Y + offset);
            }
        }

        public Point CenterPoint {
            get => _centerPoint;
            set => SetProperty(ref _centerPoint, value);
        }

        /// <summary>
        /// Same pattern as Lift; Save expands this index into the level bit mask.
        /// </summary>
        public byte DpiOnOff {
            get => _dpiOnOff; 
            set {
                if (!SetProperty(ref _dpiOnOff, value)) return;
                Task.Run(async () => {
                    return await Save();
                });
            }
        }
        /// <summary>
        /// Treated as 1-based: level 1 reads the saved flag of DpiItems[0].
        /// </summary>
        public byte CurrentDpiLevel {
            get => _currentDpiLevel;
            set {
                SetProperty(ref _currentDpiLevel, value);
                IsValueSaved = DpiItems[value - 1].IsValueSaved;
            }
        }
        public byte DpiIndicationType {
            get => _dpiIndicationType; 
            set => SetProperty(ref _dpiIndicationType, value);
        }

        public ObservableCollection<DpiSettingItem> DpiItems {
            get => _dpiItems; 
            set => SetProperty(ref _dpiItems, value);
        }
        public DpiSettingItem SelectDpiItem {
            get => _selectDpiItem; 
            set => SetProperty(ref _selectDpiItem, value);
        }

        /// <summary>
        /// Runs SaveRate rather than Save, because the rate is a separate device message.
        /// </summary>
        public byte Rate {
            get => _rate; 
            set {
                if (!SetProperty(ref _rate, value)) return;
                Task.Run(async () => {
                    return await SaveRate();
                });
            }
        }


        public bool IsValueSaved {
            get => _isValueSaved;
            set => SetProperty(ref _isValueSaved, value);
        }
        /// <summary>
        /// Rebuilds the four levels with defaults of 800, 1600, 3200 and 6400 and localized titles;
        /// Refresh then overwrites them from the profile. Each handler is removed before it is
        /// added, so repeated initialization leaves only one subscription.
        /// </summary>
        public override void Initialization() {
            base.Initialization();

            if (_dpiItems != null) {
                if (_dpiItems.Count > 0) {
                    _dpiItems.Clear();
                }
                _dpiItems.Add(new DpiSettingItem(0, new DpiValue(800, 800), LanguangeManager.Instance.GetString("Level1")) { IsReadOnly = false });
                _dpiItems.Add(new DpiSettingItem(1, new DpiValue(1600, 1600), LanguangeManager.Instance.GetString("Level2")) { IsReadOnly = false });
                _dpiItems.Add(new DpiSettingItem(2, new DpiValue(3200, 3200), LanguangeManager.Instance.GetString("Level3")) { IsReadOnly = false });
                _dpiItems.Add(new DpiSettingItem(3, new DpiValue(6400, 6400), LanguangeManager.Instance.GetString("Level4")) { IsReadOnly = false });
            }
            if (Device is Device device) {
                device.ProfileChanged -= OnProfileChanged;
                device.ProfileChanged += OnProfileChanged;

                device.DpiLevelChanged -= OnDpiLevelChanged;
                device.DpiLevelChanged += OnDpiLevelChanged;
            }
            Refresh();
        }

        /// <summary>
        /// Does nothing unless the profile has both Sensor and Rate data. Fields are set directly,
        /// so the saving setters, and the IsValueSaved sync in CurrentDpiLevel, do not run.
        /// </summary>
        public override void Refresh() {
            if (Device is Device device && device.CurProfile != null) {
                if (device.CurProfile is ProfileModelItem item) {
                    if (item.Value is ProfileModel profile && profile.Sensor != null && profile.Rate != null) {
                        SetProperty(ref _lift, profile.Sensor.Lift, "Lift");
                        // 0x11 means on, matching the byte Save writes; any other value reads as
                        // off.
                        SetProperty(ref _angleSnap, profile.Sensor.AngleSnap == 0x11, "AngleSnap");
                        for (int i = 0; i < 4; i++) {
                            // Keeps the index of the highest set bit, so a mask of 0b0111 gives 2;
                            // with no bits set the previous value stays.
                            SetProperty(ref _dpiOnOff, ((profile.Sensor.DpiOnOff & (1 << i)) > 0) ? (byte)i : _dpiOnOff, "DpiOnOff");
                        }
                        // The CenterOffset setter sends nothing; it also moves the centre marker.
                        CenterOffset = profile.Sensor.CenterOffset;
                        SetProperty(ref _currentDpiLevel, profile.Sensor.CurrentDpiLevel, "CurrentDpiLevel");
                        SetProperty(ref _rate, (byte)profile.Rate.HZ, "Rate");

                        // DpiX and DpiY each pack one byte per level in units of 200, read with
                        // the same BitConverter byte order Save uses to pack them. A byte of 8
                        // becomes 1600.
                        byte[] xs = BitConverter.GetBytes(profile.Sensor.DpiX);
                        byte[] ys = BitConverter.GetBytes(profile.Sensor.DpiY);
                        for (int i = 0; i < _dpiItems.Count; i++) {
                            // The mode goes first: its change copies X into Y on the page.
                            _dpiItems[i].IsEnableXYAxis = (profile.Sensor.IsSplitXY & (1 << i)) > 0;
                            _dpiItems[i].Value.X = xs[i] * 200;
                            _dpiItems[i].Value.Y = ys[i] * 200;
                            // The loaded level is what is saved, so its mode change is no edit.
                            _dpiItems[i].IsValueSaved = true;
                            // Colours are stored as three bytes per level in R, G, B order.
                            _dpiItems[i].DpiColor = Color.FromRgb(profile.Sensor.DpiColor[i * 3],
                                profile.Sensor.DpiColor[i * 3 + 1],
                                profile.Sensor.DpiColor[i * 3 + 2]);
                            _dpiItems[i].IsSelected = false;
                        }
                        // A stored level of 0 or above the item count is reset to level 1 before
                        // it is used as a 1-based index.
                        if (_currentDpiLevel == 0 || _currentDpiLevel > _dpiItems.Count)
                            _currentDpiLevel = 1;
                        SetProperty(ref _selectDpiItem, _dpiItems[_currentDpiLevel - 1], "SelectDpiItem");
                        _dpiItems[_currentDpiLevel - 1].IsSelected = true;
                        // A stored aim DPI of 0 falls back to 350.
                        SetProperty(ref _aimDpi, profile.AimDpi == 0 ? 350 : profile.AimDpi, "AimDpi");
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the device was opened and the sensor send returned 1. It returns
        /// false with no device, no profile or no sensor data, or when sending fails.
        /// </summary>
        public async Task<bool> Save() {
            if (_device == null) return false;
            bool ret = false;

            // Held until the finally below, so Save and SaveRate never interleave profile edits or
            // device writes.
            await _saveLock.WaitAsync();
            try {
                if (Device is Device device && device.CurProfile is ProfileModelItem item) {
                    if (item.Value is ProfileModel profile && profile.Sensor != null) {
                        profile.Sensor.Lift = Lift;
                        profile.Sensor.AngleSnap = AngleSnap ? (byte)0x11 : (byte)0x01;

                        // The bits are rebuilt from the index: _dpiOnOff of 2 sets bits 0, 1 and
                        // 2, giving 0x07.
                        profile.Sensor.DpiOnOff = 0;
                        for (int i = 0; i <= _dpiOnOff; i++) {
                            profile.Sensor.DpiOnOff |= (byte)(1 << i);
                        }
                        profile.Sensor.CenterOffset = CenterOffset;
                        profile.Sensor.CurrentDpiLevel = CurrentDpiLevel;

                        // Eight bytes, so each array converts to one 64-bit value; bytes past the
                        // item count stay zero.
                        byte[] xs = new byte[8], ys = new byte[8];
                        profile.Sensor.IsSplitXY = 0;
                        for (int i = 0; i < _dpiItems.Count; i++) {
                            // Rounds down to a multiple of 200 with a floor of 200: 1750 becomes
                            // 1600 and 150 becomes 200. The rounded values are written back so the
                            // page shows what is sent.
                            int x = Math.Max(_dpiItems[i].Value.X % 200 == 0 ? _dpiItems[i].Value.X : _dpiItems[i].Value.X - (_dpiItems[i].Value.X % 200), 200);
                            int y = Math.Max(_dpiItems[i].Value.Y % 200 == 0 ? _dpiItems[i].Value.Y : _dpiItems[i].Value.Y - (_dpiItems[i].Value.Y % 200), 200);
                            _dpiItems[i].Value.X = x;
                            _dpiItems[i].Value.Y = y;
                            xs[i] = (byte)(x / 200);
                            // When split X/Y is off, the Y byte copies the X byte.
                            ys[i] = (byte)(_dpiItems[i].IsEnableXYAxis ? y / 200 : x / 200);
                            if (_dpiItems[i].IsEnableXYAxis) {
                                profile.Sensor.IsSplitXY |= (byte)(1 << i);
                            }
                            profile.Sensor.DpiColor[i * 3] = _dpiItems[i].DpiColor.R;
                            profile.Sensor.DpiColor[i * 3 + 1] = _dpiItems[i].DpiColor.G;
                            profile.Sensor.DpiColor[i * 3 + 2] = _dpiItems[i].DpiColor.B;
                            // Marks the level saved once its values are packed, before the send
                            // result is known.
                            _dpiItems[i].IsValueSaved = true;
                        }

                        profile.Sensor.DpiX = BitConverter.ToUInt64(xs);
                        profile.Sensor.DpiY = BitConverter.ToUInt64(ys);

                        //构建传输结构体数据
                        DriverApi.SENSOR obj = profile.Sensor.ToStruct(profile.ProfileId);
                        // Unmanaged buffer sized to the struct; the finally below frees it after
                        // the awaited send completes.
                        IntPtr sensorData = Marshal.AllocHGlobal(Marshal.SizeOf(obj));
                        try {
                            using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10))) {
                                // The token is checked only before the delegate starts, so a send
                                // that is already running is not cut off after 10 seconds.
                                // Awaiting the continuation means a fault in the worker is logged
                                // there rather than reaching the catch below.
                                await Task.Run(() => {
                                    device.IsLoading = true;
                                    // If the feature device cannot be opened, nothing is sent, the
                                    // file is not written and the result stays false.
                                    if (_device.Open_FeatureDevice()) {
                                        Marshal.StructureToPtr(obj, sensorData, true);
                                        int ret_1 = _device.SendSensorSetting(sensorData, 48u);
                                        _logger.Info($"Set sensor result [{ret_1}].");
                                        // The profile file is written after every send attempt,
                                        // whatever the device returned.
                                        profile.SaveToFile();
                                        ret = ret_1 == 1;

                                    }
                                }, cts.Token).ContinueWith(p => {
                                    if (p.IsFaulted) {
                                        // Logs the AggregateException and then each inner
                                        // exception down the chain.
                                        for (Exception? ex = p.Exception; ex != null; ex = ex.InnerException) {
                                            _logger.Error(ex);
                                        }
                                    }
                                    // Runs whether the work completed, faulted or was cancelled,
                                    // so the loading flag is always cleared.
                                    device.IsLoading = false;
                                });
                            }
                        }
                        catch (Exception ex) {
                            ret = false;
                            _logger.Error(ex.Message);
                            _logger.Error(ex.StackTrace);
                            _logger.Debug($"Set sensor error [{ex.Message}].");
                        }
                        finally {
                            Marshal.FreeHGlobal(sensorData);
                        }
                    }
                }
            }
            finally {
                _saveLock.Release();
            }

            return ret;
        }

        /// <summary>
        /// Same flow as Save, but for the polling rate only: the byte Rate is cast to the enum,
        /// packed and sent, and the profile file is written after the send attempt.
        /// </summary>
        public async Task<bool> SaveRate() {
            if (_device == null) return false;
            bool ret = false;
            await _saveLock.WaitAsync();
            try {
                if (Device is Device device && device.CurProfile is ProfileModelItem item) {
                    if (item.Value is ProfileModel profile && profile.Rate != null) {
                        // No range check; the byte is cast directly to the enum.
                        profile.Rate.HZ = (DriverApi.RATE_ENUM)Rate;
                        DriverApi.RATE obj = profile.Rate.ToStruct(profile.ProfileId);
                        IntPtr data = Marshal.AllocHGlobal(Marshal.SizeOf(obj));
                        try {
                            using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10))) {
                                await Task.Run(() => {
                                    device.IsLoading = true;
                                    if (_device.Open_FeatureDevice()) {
                                        Marshal.StructureToPtr(obj, data, true);
                                        int ret_1 = _device.SendPRate(data, 2u);
                                        _logger.Info($"Set rate result [{ret_1}].");
                                        profile.SaveToFile();
                                        ret = ret_1 == 1;
                                    }
                                }, cts.Token).ContinueWith(p => {
                                    if (p.IsFaulted) {
                                        for (Exception? ex = p.Exception; ex != null; ex = ex.InnerException) {
                                            _logger.Error(ex);
                                        }
                                    }
                                    device.IsLoading = false;
                                });
                            }
                        }
                        catch (Exception ex) {
                            ret = false;
                            _logger.Error(ex.Message);
                            _logger.Error(ex.StackTrace);
                            _logger.Debug($"Set rate error [{ex.Message}].");
                        }
                        finally {
                            Marshal.FreeHGlobal(data);
                        }

                    }
                }
            }
            finally {
                _saveLock.Release();
            }
            return ret;
        }

        /// <summary>
        /// Returns true when there is no profile or key data, or when no button uses EasyAimDpi,
        /// since nothing needs sending. Otherwise it returns whether every key send returned 1. It
        /// reads profile.AimDpi, which the AimDpi setter has already updated.
        /// </summary>
        public async Task<bool> SaveAimDpi() {
            IsAimDpiChange = false;
            if(_device != null && _device.CurProfile != null) {
                if(_device.CurProfile.Value is ProfileModel profile && profile.Keys != null) {
                    bool isNeedSend = false;
                    foreach(var keysPair in profile.Keys) {
                        foreach (var btn in keysPair.Value.GetButtons()) {
                            if(btn.ButtonFunction == DriverApi.BUTTON_FUNCTION_TABLE.EasyAimDpi) {
                                // Clamped to 25500. Above 12750 the value is stored halved with
                                // type 1, so 20000 gives index 200. Otherwise it uses type 0 with
                                // steps of 50, so 12750 gives 255 and 350 gives 7. Either way the
                                // index fits in a byte.
                                int aimDpi = profile.AimDpi > 25500 ? 25500 : profile.AimDpi;
                                if(aimDpi > 12750) {
                                    btn.ModifyKeyCodeType = 1;
                                    btn.KeyIndex = (byte)(aimDpi / 2 / 50);
                                }
                                else {
                                    btn.ModifyKeyCodeType = 0;
                                    btn.KeyIndex = (byte)(aimDpi / 50);
                                }
                                isNeedSend = true;
                            }
                        }
                    }
                    if (!isNeedSend)
                        return true;
                    // One buffer is used for both layouts: Normal is marshalled first, then
                    // overwritten with Fn.
                    IntPtr keys_data = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DriverApi.KEYS)));
                    bool ret = false;
                    try {
                        // Allows 20 seconds, more than the other saves, because three key sends
                        // run here.
                        using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(20))) {
                            await Task.Run(async () => {
                                _device.IsLoading = true;
                                if (_device.Open_FeatureDevice()) {
                                    DriverApi.KEYS obj = profile.Keys[LayoutType.Normal].ToStruct(profile.ProfileId);
                                    DriverApi.KEYS keys_fn = profile.Keys[LayoutType.Fn].ToStruct(profile.ProfileId);
                                    Marshal.StructureToPtr(obj, keys_data, true);
                                    // The result is true only when the device was opened and every
                                    // send returned 1.
                                    ret = _device.SendKeys(keys_data, 91) == 1;
                                    // On a DirectRF connection each send is followed by a 200 ms
                                    // pause before the next message.
                                    if(_device.ConnectType == ConnectType.DirectRF) {
                                        await Task.Delay(200);
                                    }
                                    // The Normal layout is sent a second time before the Fn
                                    // layout.
                                    ret &= _device.SendKeys(keys_data, 91) == 1;
                                    if (_device.ConnectType == ConnectType.DirectRF) {
                                        await Task.Delay(200);
                                    }
                                    Marshal.StructureToPtr(keys_fn, keys_data, true);
                                    ret &= _device.SendKeys_Fn(keys_data, 91) == 1;
                                    if (_device.ConnectType == ConnectType.DirectRF) {
                                        await Task.Delay(200);
                                    }
                                }
                            }, cts.Token).ContinueWith(p => {
                                if (p.IsFaulted) {
                                    for (Exception? ex = p.Exception; ex != null; ex = ex.InnerException) {
                                        _logger.Error(ex);
                                    }
                                }
                                // Clears the loading flag even when the send faulted.
                                _device.IsLoading = false;
                            });
                        }
                    }
                    catch (Exception ex) {
                        _logger.Error(ex.Message);
                        _logger.Error(ex.StackTrace);
                        _logger.Debug($"SendKeys error [{ex.Message}].");
                    }
                    finally {
                        Marshal.FreeHGlobal(keys_data);
                    }
                    return ret;
                }
            }
            return true;
        }

        /// <summary>
        /// Reloads every field whenever the device switches profile.
        /// </summary>
        private void OnProfileChanged(IProfileModelItem profile) {
            Refresh();
        }

        /// <summary>
        /// level is 1-based. The field is set directly, so nothing is sent to the device. The item
        /// with Index level - 1 becomes the only selected one.
        /// </summary>
        private void OnDpiLevelChanged(int level) {
            SetProperty(ref _currentDpiLevel, (byte)level, "CurrentDpiLevel");
            foreach (var item in DpiItems) {
                if (item.Index == level - 1) {
                    SelectDpiItem = item;
                    item.IsSelected = true;
                    continue;
                }
                item.IsSelected = false;
            }
            // Shows "X:… Y:…" for a split level, only X otherwise, and 0 when no level is
            // selected.
            string content = $"{GetString("CurrDpi")} {(SelectDpiItem == null ? (object)0 : (SelectDpiItem.IsEnableXYAxis ? $"X:{SelectDpiItem.Value.X} Y:{SelectDpiItem.Value.Y}" : (object)SelectDpiItem.Value.X))}";
            // A popup appears only when DPI notifications are turned on in the settings.
            if (_device != null && _settingData.IsDpiNotify) {
                _device.PopupMessageNotify(new NotifyData {
                    Title = GetString("SwitchDpi"),
                    Content = content
                });
            }
        }

        /// <summary>
        /// Fires on every Rate change, including one loaded by Refresh, so loading a profile with a
        /// rate of 3 or more can also show the warning when high-rate notices are on.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e) {
            base.OnPropertyChanged(e);
            if (e.PropertyName == "Rate") {
                if (_rate >= 3 && _device != null) {
                    if (_settingData.IsHighRateNotify) {
                        _device.PopupMessageNotify(new NotifyData() {
                            Title = GetString("Warning"),
                            Content = GetString("HighRateWarning")
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Retitles the four levels built in Initialization so that their text follows the language
        /// switch.
        /// </summary>
        protected override void OnLanguageChangedNotifyHandler() {
            base.OnLanguageChangedNotifyHandler();
            _dpiItems[0].Text = LanguangeManager.Instance.GetString("Level1");
            _dpiItems[1].Text = LanguangeManager.Instance.GetString("Level2");
            _dpiItems[2].Text = LanguangeManager.Instance.GetString("Level3");
            _dpiItems[3].Text = LanguangeManager.Instance.GetString("Level4");
        }
    }
}
