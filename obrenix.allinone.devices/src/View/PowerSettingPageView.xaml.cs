/*
 * Code-behind for the MOJO7 power settings page: the constructor resolves a
 * PowerSettingPageViewModel from Ioc.Default, hands it the device and makes it the data context,
 * and the Save and Cancel buttons forward to it. Initialization must be called after construction
 * so the view model can load, and it returns the page itself.
 */
using System.Windows.Controls;
using obrenix.allinone.controls;
using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.interfaces.View;
using obrenix.allinone.devices.MOJO7.ViewModel;
using obrenix.allinone.interfaces.ViewModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using System.Windows.Input;

namespace obrenix.allinone.devices.MOJO7.View
{
    /// <summary>
    /// PowerSettingPageView.xaml 的交互逻辑
    /// </summary>
    public partial class PowerSettingPageView : Page, IPageView
    {
        private PowerSettingPageViewModel _viewModel;

        public IViewModel? ViewModel => _viewModel;

        public PowerSettingPageView(IDevice device)
        {
            InitializeComponent();

            _viewModel = Ioc.Default.GetRequiredService<PowerSettingPageViewModel>();
            // Device is set before DataContext, so the first binding pass already sees a view
            // model that has its device.
            _viewModel.Device = device;

            DataContext = _viewModel;
        }

        public IPageView Initialization()
        {
            _viewModel.Initialization();
            return this;
        }

        //---------------------------------------------------
        private async void Save_OnClick(CustomButton sender)
        {
            await _viewModel.Save();
        }

        private void Cancel_OnClick(CustomButton sender)
        {
            _viewModel.Cancel();
        }
    }
}
