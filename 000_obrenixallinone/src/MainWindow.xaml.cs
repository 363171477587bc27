using CommunityToolkit.Mvvm.DependencyInjection;
using obrenix.allinone.controls;
using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.interfaces.View;
using obrenix.allinone.view;
using obrenix.allinone.viewmodel;
using System.Collections.ObjectModel;
using System.Windows;

namespace obrenix.allinone
{
    public partial class MainWindow : Window
    {
        private readonly PageContainerViewModel _container;
        private readonly IHomePageView _homePage;
        private SettingPageView? _settingPage;

        public MainWindow()
        {
            InitializeComponent();
            _container = Ioc.Default.GetRequiredService<PageContainerViewModel>();
            _container.PageContainer = PageFrame;
            DataContext = _container;

            _homePage = new HomePageView().Initialization(_container);
            _homePage.SetDevices(new ObservableCollection<IDevice>());
            _homePage.BackToHome();
        }

        private void Setting_OnClick(CustomButton sender)
        {
            _settingPage ??= (SettingPageView)new SettingPageView().Initialization(_homePage, _container);
            _container.SetContainerPage(_settingPage);
        }
    }
}
