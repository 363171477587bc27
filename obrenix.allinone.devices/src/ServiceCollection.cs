/*
 * Registers the six settings-page view models for dependency injection and hooks the device
 * service's window-handle and window-message handlers onto the devices manager's events. It
 * returns the same collection so calls can be chained.
 */
using obrenix.allinone.devices.MOJO7.Service;
using obrenix.allinone.devices.MOJO7.ViewModel;
using Microsoft.Extensions.DependencyInjection;
namespace obrenix.allinone.devices.MOJO7
{
    
    public static class ServiceCollection
    {
        #region Public methods

        public static IServiceCollection  AddMOJO7(this IServiceCollection services)
        {
            services     
                        .AddTransient<KeyAssignPageViewModel>()
                        .AddTransient<LightSettingPageViewModel>()
                        .AddTransient<FunctionSettingPageViewModel>()
                        .AddTransient<MacroSettingPageViewModel>()
                        .AddTransient<ProfilePageViewModel>()
                        .AddTransient<PowerSettingPageViewModel>();


            // Each handler is removed before it is added, so running AddMOJO7 more than once still
            // leaves a single subscription and each window message reaches WndProc once.
            DevicesManager.Instance.OnWindowsHandleSetted -= DeviceService.Instance.WndHandleSetted;
            DevicesManager.Instance.OnWindowsHandleSetted += DeviceService.Instance.WndHandleSetted;
            DevicesManager.Instance.OnWndMsgProc -= DeviceService.Instance.WndProc;
            DevicesManager.Instance.OnWndMsgProc += DeviceService.Instance.WndProc;


            return services;
        }
        #endregion
    }
}
