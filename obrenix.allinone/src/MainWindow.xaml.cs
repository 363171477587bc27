using CommunityToolkit.Mvvm.DependencyInjection;
using obrenix.allinone.controls;
using obrenix.allinone.devices;
using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.interfaces.View;
using obrenix.allinone.model;
using obrenix.allinone.view;
using obrenix.allinone.viewmodel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Interop;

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
            // This window's frame, where pages sent through the shared container are shown.
            _container.PageContainer = PageFrame;
            DataContext = _container;

            // The home page's navigation requests go to this window's frame.
            _homePage = new HomePageView().Initialization(_container);
            DevicesManager.Instance.Devices.CollectionChanged += Devices_CollectionChanged;
            DevicesManager.Instance.HomePage = _homePage;
            // Shows the home page at start-up.
            _homePage.BackToHome();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The window handle exists only from here on, so the message hook and the handle are
            // given to DevicesManager here rather than in the constructor.
            var source = (HwndSource)PresentationSource.FromVisual(this);
            source.AddHook((IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) =>
                DevicesManager.Instance.WndMsgProc(hwnd, (uint)msg, wParam, lParam, ref handled));
            DevicesManager.Instance.WindowsHandleSetted(source.Handle);
        }

        private void Devices_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (IDevice device in e.NewItems ?? Array.Empty<IDevice>())
            {
                // Unsubscribe first, so a device added again gets only one handler of each kind.
                device.OnPopupDialog -= ShowDialog;
                device.OnPopupDialog += ShowDialog;
                device.OnPopupMessageNotify -= ShowMessage;
                device.OnPopupMessageNotify += ShowMessage;
            }
            // An unplugged device's page gives way to the home page.
            if (e.OldItems?.Cast<IDevice>().Any(device => device.DevicePage == _container.CurrentPageView) == true)
            {
                _homePage.BackToHome();
            }
        }

        private bool ShowDialog(NotifyData data)
        {
            // Invoke blocks the raising thread until the dialog closes and returns whether it
            // closed with true.
            return Dispatcher.Invoke(() => new DialogWindow { Owner = this, DataContext = data }.ShowDialog() == true);
        }

        private void ShowMessage(NotifyData data)
        {
            // Modal, as DialogWindow's buttons need, but queued so the caller does not wait.
            Dispatcher.BeginInvoke(() => new DialogWindow { Owner = this, DataContext = data }.ShowDialog());
        }

        private void Home_OnClick(CustomButton sender)
        {
            _homePage.BackToHome();
        }

        private void Setting_OnClick(CustomButton sender)
        {
            // Built on first use and reused on later clicks, so its Initialization runs only once.
            _settingPage ??= (SettingPageView)new SettingPageView().Initialization(_homePage, _container);
            _container.SetContainerPage(_settingPage);
        }
    }
}
