using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;

namespace obrenix.allinone
{
    public partial class App : Application
    {
        public App()
        {
            var services = new ServiceCollection();
            services.AddSingleton<MainWindowViewModel>();
            Ioc.Default.ConfigureServices(services.BuildServiceProvider());
        }
    }
}
