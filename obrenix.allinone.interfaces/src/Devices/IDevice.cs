using obrenix.allinone.common.Enum;
using obrenix.allinone.interfaces.Model;
using obrenix.allinone.interfaces.View;
using obrenix.allinone.model;
using System;
using System.Collections.Generic;

namespace obrenix.allinone.interfaces.Devices
{
    /// <summary>
    /// Contract for one connected device. State properties such as FwVersion, BatteryCapacity and
    /// SleepTime are settable by any holder of the interface. Initialization returns IDevice so
    /// setup can be chained. OnPopupDialog is a Func, so with several subscribers only the last
    /// handler's result is returned. MenuItems is a plain List and raises no change notifications,
    /// unlike the ObservableCollection in IDevicePageViewModel.
    /// </summary>
    public interface IDevice
    {
        /// <summary>
        /// Device name.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Device image.
        /// </summary>
        string DeviceImage { get; }
        /// <summary>
        /// Model image.
        /// </summary>
        /// <remarks>
        /// For Exports.
        /// </remarks>
        string ModelImage { get; }
        /// <summary>
        /// Firmware version.
        /// </summary>
        string FwVersion { get; set; }
        /// <summary>
        /// Battery capacity value.
        /// </summary>
        int BatteryCapacity { get; set; }
        /// <summary>
        /// Is firmware update is updating.
        /// </summary>
        bool IsFwUpdating { get; set; }
        /// <summary>
        /// Is firmware update need update.
        /// </summary>
        bool IsFwNewUpdate { get; set; }
        /// <summary>
        /// Firmware update info.
        /// </summary>
        string FwUpdateInfo { get; set; }
        /// <summary>
        /// Is device data loading.
        /// </summary>
        bool IsLoading { get; set; }
        /// <summary>
        /// Is device sleep timer enabled.
        /// </summary>
        bool IsSleep { get; set; }
        /// <summary>
        /// Sleep time.
        /// </summary>
        int SleepTime { get; set; }
        /// <summary>
        /// Current wake mode. SetWakeMode takes the new mode and returns a bool result, unlike the
        /// other setters here, which return nothing.
        /// </summary>
        WakeMode WakeMode { get; set; }
        /// <summary>
        /// Connect type.
        /// </summary>
        ConnectType ConnectType { get; set; }
        /// <summary>
        /// Home page of device.
        /// </summary>
        IHomePageView HomePage { get; }
        /// <summary>
        /// Device page.
        /// </summary>
        IDevicePageView DevicePage { get; }
        /// <summary>
        /// Menu items.
        /// </summary>
        List<DeviceMenuItem> MenuItems { get; }
        /// <summary>
        /// Exposes a service with its own lifecycle: Initialize, Start and Stop, plus Dispose from
        /// IDisposable.
        /// </summary>
        IAppLinkService AppLinkService { get; }

        #region Initialization and shutdown

        /// <summary>
        /// Device initialization
        /// </summary>
        IDevice Initialization();


        /// <summary>
        /// Close device.
        /// </summary>
        void Close();


        /// <summary>
        /// Wake up device.
        /// </summary>
        void Wakeup();

        #endregion

        #region Message or Notify

        /// <summary>
        /// Popup dialog event.
        /// </summary>
        event Func<NotifyData, bool> OnPopupDialog;

        /// <summary>
        /// Popup message notify event.
        /// </summary>
        event Action<NotifyData> OnPopupMessageNotify;

        #endregion

        #region Save or Load

        /// <summary>
        /// Data loaded event.
        /// </summary>
        event Action<IDevice> OnDataLoaded;
        /// <summary>
        /// Closed event.
        /// </summary>
        event Action<IDevice> OnClosed;
        /// <summary>
        /// Sleep event.
        /// </summary>
        event Action<IDevice> OnSleep;
        /// <summary>
        /// Data send event.
        /// </summary>
        event Action<bool> OnDataSend;

        #endregion

        #region Button functions

        /// <summary>
        /// Set profile id.
        /// </summary>
        void SetProfileId(int profileId);

        /// <summary>
        /// Set dpi level.
        /// </summary>
        void SetDpiLevel(int dpiLevel);
        /// <summary>
        /// Load data from device.
        /// </summary>
        void LoadData();

        /// <summary>
        /// Load profiles.
        /// </summary>
        void LoadProfiles();

        /// <summary>
        /// Load wake mode.
        /// </summary>
        void LoadWakeMode();

        /// <summary>
        /// Set wake mode.
        /// </summary>
        bool SetWakeMode(WakeMode mode);

        /// <summary>
        /// Save profiles.
        /// </summary>
        void SaveProfiles();

        /// <summary>
        /// Popup a message notify to user.
        /// </summary>
        /// <param name="data"><seealso cref="NotifyData"/></param>
        void PopupMessageNotify(NotifyData data);

        /// <summary>
        /// Popup a dialog to user.
        /// </summary>
        /// <param name="data"><seealso cref="NotifyData"/></param>
        bool PopupDialog(NotifyData data);

        /// <summary>
        /// Reset profile to factory.
        /// </summary>
        void ResetToFactory();

        /// <summary>
        /// Send on board profiles to device.
        /// </summary>
        void SendProfile(IProfileModelItem profile);

        /// <summary>
        /// Check firmware update.
        /// </summary>
        void CheckFwNewUpdate(bool isUpdate);

        #endregion
    }
}
