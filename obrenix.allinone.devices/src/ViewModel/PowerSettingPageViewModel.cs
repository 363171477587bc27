/*
 * Holds the auto-sleep, sleep time and wake mode settings of the current device for a settings
 * page. Initialization hooks the device's ProfileChanged event and reads the values. Refresh,
 * Cancel and every profile change copy the values from the device again, and Save writes only the
 * wake mode back, on a worker task.
 */
using obrenix.allinone.common.Enum;
using NLog;
using System;
using System.Diagnostics;
using System.Threading;

namespace obrenix.allinone.devices.MOJO7.ViewModel
{
    public class PowerSettingPageViewModel : MOJO7ViewModelBase
    {
        private bool _isSleep;

        /// <summary>
        /// 自动休眠
        /// </summary>
        public bool IsSleep
        {
            get { return _isSleep; }
            set { SetProperty(ref _isSleep, value); }
        }

        /// <summary>
        /// 休眠时间
        /// </summary>
        private int _sleepTime = 5 * 1000;

        /// <summary>
        /// 休眠时间(毫秒)
        /// </summary>
        public int SleepTime
        {
            get { return _sleepTime; }
            set { SetProperty(ref _sleepTime, value); }
        }

        private WakeMode _wakeMode = WakeMode.Key;

        /// <summary>
        /// 唤醒模式
        /// </summary>
        public WakeMode WakeMode
        {
            get { return _wakeMode; }
            set { SetProperty(ref _wakeMode, value); }
        }

        public override void Initialization()
        {
            base.Initialization();             

            if (Device is Device device)
            {
                // Removing before adding keeps a single handler even when Initialization runs more
                // than once.
                device.ProfileChanged -= OnProfileChanged;
                device.ProfileChanged += OnProfileChanged;
            }

            Refresh();
        }

        public override void Refresh()
        {
            if (Device is Device device)
            {
                // Values are read through the base Device property; the pattern match only checks
                // that it is this model's Device type.
                IsSleep = Device.IsSleep;
                SleepTime = Device.SleepTime;
                WakeMode = Device.WakeMode;
            }
            // Raised even when nothing changed or no device is set, so the page rereads all three
            // values.
            OnPropertyChanged(nameof(WakeMode));
            OnPropertyChanged(nameof(SleepTime));
            OnPropertyChanged(nameof(IsSleep));
        }

        /// <summary>
        /// 保存
        /// </summary>
        public async System.Threading.Tasks.Task<bool> Save()
        {
            // Returns false with no device. If the task faults, ret stays false, because the
            // continuation logs the exception instead of rethrowing it to the await.
            if (_device == null) return false;
            bool ret = false;
            if (Device is Device device)
            {
                try
                {
                    // The token can only keep the task from starting if ten seconds pass first; it
                    // does not stop SetWakeMode once it runs.
                    using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10))) // 超时10秒
                    {
                        await System.Threading.Tasks.Task.Run(() =>
                        {
                            device.IsLoading = true;
                            ret = device.SetWakeMode(WakeMode);
                        }, cts.Token).ContinueWith(p =>
                        {
                            // Each nested inner exception is logged in turn, and IsLoading is
                            // cleared whether or not the call failed.
                            if (p.IsFaulted)
                            {
                                Exception? ex = p.Exception;
                                while (ex != null)
                                {
                                    _logger.Error(ex);
                                    ex = ex.InnerException;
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
                    _logger.Debug($"Set WakeMode error [{ex.Message}].");
                }
            }
            return ret;
        }

        /// <summary>
        /// 取消
        /// </summary>
        public void Cancel()
        {
            // Discards edits by reading the values from the device again.
            if (Device is Device)
            {
                Refresh();
            }
        }

        private void OnProfileChanged(obrenix.allinone.interfaces.Model.IProfileModelItem profile)
        {
            if (Device is Device)
            {
                Refresh();
            }
        }
    }
}
