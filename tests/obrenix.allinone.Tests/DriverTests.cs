using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using obrenix.allinone.common.Enum;
using obrenix.allinone.devices;
using obrenix.allinone.devices.MOJO7;
using obrenix.allinone.devices.MOJO7.Api;
using obrenix.allinone.devices.MOJO7.Model;
using obrenix.allinone.devices.MOJO7.Service;
using obrenix.allinone.viewmodel;
using System.Runtime.InteropServices;
using Xunit;

namespace obrenix.allinone.Tests
{
    /// <summary>
    /// The device jobs against the driver stand-in (one in-memory mouse, so these run in order).
    /// </summary>
    public class DriverTests
    {
        [Fact]
        public void MonitorSetUp_RegistersBothDrivers()
        {
            DeviceService.Instance.WndHandleSetted(new IntPtr(0x1234));

            Assert.True(DriverApi.Close_DevMonitor());
            Assert.True(DriverApi.Close_DevMonitor_Dongle());
            Assert.False(DriverApi.Close_DevMonitor());
        }

        [Fact]
        public async Task SwitchingTheProfile_SendsItToTheWiredMouse()
        {
            var device = new Device(null!) { ConnectType = ConnectType.DirectRF };
            var first = new ProfileModelItem(0, new ProfileModel { ProfileId = 0 }, "1");
            var second = new ProfileModelItem(1, new ProfileModel { ProfileId = 2 }, "3");
            device.Profiles.Add(first);
            device.Profiles.Add(second);

            device.CurProfile = first;
            Assert.Equal(1, CurrentProfileId());

            device.CurProfile = second;
            for (int i = 0; i < 100 && CurrentProfileId() != 3; i++)
            {
                await Task.Delay(50);
            }
            Assert.Equal(3, CurrentProfileId());

            // A closed device opens its handle again on the next driver call.
            device.Close();
            Assert.False(device.IsOpen);
        }

        [Fact]
        public void NewFirmwareMark_FollowsTheDevicesThatHaveIt()
        {
            Ioc.Default.ConfigureServices(new Microsoft.Extensions.DependencyInjection.ServiceCollection().AddSingleton<SettingPageViewModel>().BuildServiceProvider());
            var settings = Ioc.Default.GetRequiredService<SettingPageViewModel>();
            var device = new Device(null!) { IsFwNewUpdate = true };
            DevicesManager.Instance.Devices.Add(device);

            DevicesManager.Instance.NewFwChecked();
            Assert.True(settings.IsFwNewUpdate);

            DevicesManager.Instance.DeviceRemove(device);
            Assert.False(settings.IsFwNewUpdate);
        }

        private static byte CurrentProfileId()
        {
            var buffer = Marshal.AllocHGlobal(200);
            try
            {
                Assert.True(DriverApi.QueryProfileId(buffer));
                return Marshal.ReadByte(buffer, 2);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
