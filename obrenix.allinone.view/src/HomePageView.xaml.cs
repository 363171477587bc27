/*
 * Shows the list of devices and sends navigation requests to a page host. After construction,
 * Initialization with a container connects the view model's NavigateToPage event to the
 * container's SetContainerPage. Widget clicks and BackToHome then go through the view model's
 * NavigateTo. Devices arrive either as a whole collection through SetDevices or one at a time
 * through SetDevice, which adds to that collection.
 */
using obrenix.allinone.controls;
using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.interfaces.View;
using obrenix.allinone.viewmodel;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using CommunityToolkit.Mvvm.DependencyInjection;
using obrenix.allinone.interfaces.ViewModel;

namespace obrenix.allinone.view
{
    public partial class HomePageView : Page, IHomePageView
    {
        public IViewModel ViewModel => _viewModel;
        HomePageViewModel _viewModel;

        public HomePageView()
        {
            InitializeComponent();
            _viewModel = Ioc.Default.GetRequiredService<HomePageViewModel>();
            DataContext = _viewModel;
        }

        public IHomePageView Initialization(IPageContainerViewModel container)
        {
            Initialization();
            // Removing the handler before adding it keeps a single subscription when
            // Initialization is called more than once.
            _viewModel.NavigateToPage -= container.SetContainerPage;
            _viewModel.NavigateToPage += container.SetContainerPage;

            return this;
        }

        public void SetDevices(ObservableCollection<IDevice> devices)
        {
            _viewModel.Devices = devices;
        }

        public void BackToHome()
        {
            _viewModel.NavigateTo(this);
        }

        private void DeviceWidget_OnClick(DeviceWidget sender)
        {
            // Only a device that has a page and has finished loading opens; other clicks do
            // nothing.
            if (sender.DataContext is IDevice { DevicePage: not null, IsLoading: false } device)
            {
                _viewModel.NavigateTo(device.DevicePage);
            }
        }

        public IPageView Initialization()
        {
            _viewModel.Initialization();
            return this;
        }
        
        public void SetDevice(IDevice? device, bool isInited = false)
        {
            // BeginInvoke queues the work on the UI thread without waiting, so callers on any
            // thread can add devices while the addition itself happens on the UI thread.
            Dispatcher.BeginInvoke(() =>
            {
                if (device == null) return;
                if (!isInited)
                {
                    device.Initialization();
                }

                // If no collection has been set yet, the device is still initialized but is not
                // added.
                _viewModel.Devices?.Add(device);
            });
        }
    }
}
