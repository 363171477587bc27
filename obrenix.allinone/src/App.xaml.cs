using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using obrenix.allinone.devices;
using obrenix.allinone.viewmodel;
using System.Windows;

namespace obrenix.allinone
{
    public partial class App : Application
    {
        public App()
        {
            var services = new ServiceCollection();
            // The page container and the home and settings view models are shared singletons,
            // while each device page gets a new DevicePageViewModel.
            services.AddSingleton<PageContainerViewModel>()
                    .AddSingleton<HomePageViewModel>()
                    .AddSingleton<SettingPageViewModel>()
                    .AddTransient<DevicePageViewModel>()
                    .AddDevices();
            // Must run before any window resolves services through Ioc.Default.
            Ioc.Default.ConfigureServices(services.BuildServiceProvider());
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new MainWindow().Show();
        }
    }
}
