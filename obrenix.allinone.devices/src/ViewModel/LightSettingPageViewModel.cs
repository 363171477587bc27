/*
 * Holds the lighting settings of the device's current profile for a settings page and writes them
 * back to the device. Initialization subscribes to profile changes, fills the five mode entries
 * and calls Refresh. Refresh copies the profile's light values straight into the fields, without
 * their setters, and then recomputes the visibility flags. Setting LightMode decides which of the
 * brightness, breath speed and color controls are shown. Save copies the properties back into the
 * profile, marshals the light structure into unmanaged memory, sends it on a worker task and saves
 * the profile to file, returning true only when the device answers 1.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using obrenix.allinone.common.Utils;
using obrenix.allinone.devices.MOJO7.Api;
using obrenix.allinone.devices.MOJO7.Model;
using obrenix.allinone.interfaces.Model;
using obrenix.allinone.model;
using obrenix.allinone.resources.Languange;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;

namespace obrenix.allinone.devices.MOJO7.ViewModel
{
    /// <summary>
    /// 灯光设置页面视图模型
    /// </summary>
    public class LightSettingPageViewModel : MOJO7ViewModelBase
    {
        #region 字段
        //灯光模式
        private List<LightModeItem> _lightModeData = new List<LightModeItem>();
        //灯光模式索引
        private byte _lightMode = 1;
        //灯光呼吸速度
        private byte _breathSpeed = 3;
        //灯光亮度
        private byte _lightBrightness = 4;
        //灯光亮色
        private Color _fixedColor;
        //休眠时间
        private byte _sleepTime = 1;
        //是否显示呼吸速度
        private bool _isShowBreathSpeed = false;
        //是否显示颜色拾取
        private bool _isShowColorPick = false;
        //是否显示亮度
        private bool _isShowBrightness = false;
        #endregion

        /// <summary>
        /// Resource keys for the mode names. Initialization and the language handler both look them
        /// up, so the labels stay the same after a language change.
        /// </summary>
        const string CLOSE = "LIGHT_MODE.Close";
        const string LIGHT = "LIGHT_MODE.Light";
        const string BREATHE = "LIGHT_MODE.Breathe";
        const string NEON = "LIGHT_MODE.Neon";
        const string COLORLOOP = "LIGHT_MODE.ColorLoop";

        #region 属性
        /// <summary>
        /// 灯光模式数据
        /// </summary>
        public List<LightModeItem> LightModeData
        {
            get => _lightModeData;
            set => SetProperty(ref _lightModeData, value);
        }

        /// <summary>
        /// 灯光模式索引
        /// </summary>
        public byte LightMode
        {
            get => _lightMode;
            set
            {
                // SetProperty raises a change only when the value differs, but the three flags
                // below are recomputed on every set.
                SetProperty(ref _lightMode, value);
                // Mode 0 hides all three controls. Mode 1 shows brightness and color, mode 2 shows
                // all three, and modes 3 and 4 show brightness and breath speed only. Any value
                // above 4 shows all three.
                IsShowBrightness = value != 0x00;
                IsShowBreathSpeed = value != 0 && value != 0x01;
                IsShowColorPick = value != 0 && value != 0x03 && value != 0x04;
            }
        }

        /// <summary>
        /// 呼吸速度
        /// </summary>
        public byte BreathSpeed
        {
            get => _breathSpeed;
            set => SetProperty(ref _breathSpeed, value);
        }

        /// <summary>
        /// 灯光亮度
        /// </summary>
        public byte LightBrightness
        {
            get => _lightBrightness;
            set
            {
                // The warning shows when the user raises the brightness to 7 or more and the notify
                // setting is on; Refresh writes the field, so a loaded profile shows none.
                var isRaisedHigh = _lightBrightness < 7 && value >= 7;
                SetProperty(ref _lightBrightness, value);
                if (isRaisedHigh && _device != null && _settingData.IsHighBrightnessNotify)
                {
                    // 创建并显示气泡消息
                    _device.PopupMessageNotify(new NotifyData
                    {
                        Title = GetString("Warning"),
                        Content = GetString("HighBrightnessWarning")
                    });
                }
            }
        }

        /// <summary>
        /// 灯光亮色
        /// </summary>
        public Color FixedColor
        {
            get => _fixedColor;
            set => SetProperty(ref _fixedColor, value);
        }

        /// <summary>
        /// 休眠时间
        /// </summary>
        public byte SleepTime
        {
            get => _sleepTime;
            set => SetProperty(ref _sleepTime, value);
        }

        /// <summary>
        /// 是否显示呼吸速度
        /// </summary>
        public bool IsShowBreathSpeed
        {
            get => _isShowBreathSpeed;
            set => SetProperty(ref _isShowBreathSpeed, value);
        }
        /// <summary>
        /// 是否显示颜色拾取
        /// </summary>
        public bool IsShowColorPick
        {
            get => _isShowColorPick;
            set => SetProperty(ref _isShowColorPick, value);
        }
        /// <summary>
        /// 是否显示亮度
        /// </summary>
        public bool IsShowBrightness
        {
            get => _isShowBrightness;
            set => SetProperty(ref _isShowBrightness, value);
        }
        #endregion

        #region 方法
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialization()
        {
            // The base call hooks the device's data-loaded event to Refresh.
            base.Initialization();
            if (Device is Device device)
            {
                // Removing the handler before adding it keeps a single subscription when
                // Initialization runs more than once.
                device.ProfileChanged -= OnProfileChanged;
                device.ProfileChanged += OnProfileChanged;
            }
            // Entries must stay in this order, because the language handler renames them by
            // position 0 to 4. The list is emptied first, so a second run does not append them again.
            LightModeData.Clear();
            LightModeData.AddRange(new[] {
                new LightModeItem(0,0x00,LanguangeManager.Instance.GetString(CLOSE)),
                new LightModeItem(1,0x01,LanguangeManager.Instance.GetString(LIGHT)),
                new LightModeItem(2,0x02,LanguangeManager.Instance.GetString(BREATHE)),
                new LightModeItem(3,0x03,LanguangeManager.Instance.GetString(NEON)),
                new LightModeItem(4,0x04,LanguangeManager.Instance.GetString(COLORLOOP)),
            });
            // Runs after the list is filled, so the loaded mode has entries to match.
            Refresh();
        }
        /// <summary>
        /// 刷新
        /// </summary>
        public override void Refresh()
        {
            // Does nothing unless the device has a current profile item whose value is a
            // ProfileModel with light data. Otherwise the previous values stay on the page.
            if (Device is Device device)
            {
                if (device.CurProfile is ProfileModelItem item)
                {
                    if (item.Value is ProfileModel profile)
                    {
                        if (profile.Light != null)
                        {
                            SetProperty(ref _lightMode, profile.Light.LightMode, nameof(LightMode));
                            // The profile stores breath speed reversed against the page value, as
                            // 6 minus it. A stored 1 shows as 5, and Save applies the same 6 minus
                            // to store 1 again. A stored value above 6 wraps through the byte
                            // cast, so 7 becomes 255.
                            SetProperty(ref _breathSpeed, (byte)(6 - profile.Light.BreathSpeed), nameof(BreathSpeed));
                            SetProperty(ref _lightBrightness, profile.Light.LightBrightness, nameof(LightBrightness));
                            SetProperty(ref _fixedColor, profile.Light.FixedColor, nameof(FixedColor));
                            SetProperty(ref _sleepTime, profile.Light.SleepTime, nameof(SleepTime));
                            SetProperty(ref _isShowBreathSpeed, profile.Light.LightMode != 0x01, nameof(IsShowBreathSpeed));
                            SetProperty(ref _isShowColorPick, profile.Light.LightMode != 0x03, nameof(IsShowColorPick));

                            // These setters recompute all three flags from the loaded mode with
                            // the LightMode rules, replacing what the two lines above wrote.
                            IsShowBrightness = _lightMode != 0x00;
                            IsShowBreathSpeed = _lightMode != 0 && _lightMode != 0x01;
                            IsShowColorPick = _lightMode != 0 && _lightMode != 0x03 && _lightMode != 0x04;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 保存配置
        /// </summary>
        public async Task<bool> Save()
        {
            // Returns false when there is no device of this type. It also returns false, with
            // nothing changed, when there is no current profile or no light data.
            if (_device == null) return false;

            bool ret = false;

            if (Device is Device device)
            {
                if (device.CurProfile is ProfileModelItem item)
                {
                    if (item.Value is ProfileModel profile)
                    {
                        if (profile.Light != null)
                        {
                            // The profile object takes the new values before the send, so it keeps
                            // them even if opening or sending fails later.
                            profile.Light.LightMode = LightMode;
                            // Reverses breath speed back to the stored form; a page value of 5 is
                            // stored as 1.
                            profile.Light.BreathSpeed = (byte)(6 - BreathSpeed);
                            profile.Light.LightBrightness = LightBrightness;
                            profile.Light.FixedColor = FixedColor;
                            profile.Light.SleepTime = SleepTime;
                            var light = profile.Light.ToStruct(profile.ProfileId);

                            // The buffer is freed in the finally block. That block runs only after
                            // the awaited work and its continuation finish, so the buffer stays
                            // valid during the send.
                            var data = Marshal.AllocHGlobal(Marshal.SizeOf(light));
                            try
                            {
                                // The token is passed to Task.Run, which can cancel the work only
                                // before the lambda starts; it does not interrupt a send already
                                // running.
                                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10)))
                                {
                                    await Task.Run(() => {
                                        // IsLoading is set on the worker and cleared in the
                                        // continuation. The continuation runs whether the work
                                        // completed, faulted or was cancelled.
                                        device.IsLoading = true;
                                        // If the feature device does not open, nothing is sent or
                                        // saved and ret stays false.
                                        if (_device.Open_FeatureDevice())
                                        {
                                            Marshal.StructureToPtr(light, data, true);
                                            _logger.Info($"Set light [Mode:{profile.Light.LightMode}] [Speed:{profile.Light.BreathSpeed}] [Brightness:{profile.Light.LightBrightness}] [R:{profile.Light.FixedColor.R} G:{profile.Light.FixedColor.G} B:{profile.Light.FixedColor.B}] [Sleep:{profile.Light.SleepTime}]");
                                            var result = _device.SendLight(data, 9);
                                            _logger.Info($"Set light result [{result}].");
                                            // The profile file is saved after every send that ran,
                                            // whatever the result.
                                            profile.SaveToFile();
                                            // Only a result of 1 counts as success.
                                            ret = result == 1;
                                        }
                                    }, cts.Token).ContinueWith((p) => {
                                        // A fault in the work is logged here, the outer exception
                                        // first and then each inner one. It is not rethrown, so
                                        // Save returns false instead of throwing.
                                        if (p.IsFaulted)
                                        {
                                            for (Exception error = p.Exception; error != null; error = error.InnerException)
                                            {
                                                _logger.Error(error);
                                            }
                                        }
                                        device.IsLoading = false;
                                    });
                                }
                            }
                            catch (Exception ex)
                            {
                                ret = false;
                                _logger.Error(ex.Message);
                                _logger.Error(ex.StackTrace);
                                _logger.Debug("Set light error [" + ex.Message + "].");
                            }
                            finally
                            {
                                Marshal.FreeHGlobal(data);
                            }
                        }
                    }
                }
            }

            return ret;
        }
        /// <summary>
        /// 当前配置改变通知回调
        /// </summary>
        /// <param name="profile"></param>
        private void OnProfileChanged(IProfileModelItem profile)
        {
            // Reloads the page fields whenever the device switches to another profile.
            Refresh();
        }
        //语言改变通知
        protected override void OnLanguageChangedNotifyHandler()
        {
            base.OnLanguageChangedNotifyHandler();

            // Renames the entries by position, so Initialization must have filled all five first;
            // with fewer entries the indexing throws.
            LightModeData[0].Text = GetString(CLOSE);
            LightModeData[1].Text = GetString(LIGHT);
            LightModeData[2].Text = GetString(BREATHE);
            LightModeData[3].Text = GetString(NEON);
            LightModeData[4].Text = GetString(COLORLOOP);
        }
        #endregion
    }
}
