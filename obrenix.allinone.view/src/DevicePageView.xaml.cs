/*
 * Shows one device's page. Its view model comes from the shared service container, receives the
 * page's frame as its PageContainer, and becomes the binding context. A menu click leaves the
 * clicked item as the only selected one and then calls its Select.
 */
using obrenix.allinone.interfaces.View;
using obrenix.allinone.controls;
using System.Windows;
using System.Windows.Controls;
using obrenix.allinone.interfaces.ViewModel;
using obrenix.allinone.viewmodel;
using CommunityToolkit.Mvvm.DependencyInjection;
using obrenix.allinone.interfaces.Devices;
using System.Windows.Media.Animation;
using obrenix.allinone.model;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;

namespace obrenix.allinone.view
{
    public partial class DevicePageView : Page, IDevicePageView
    {
        public IViewModel ViewModel => _viewModel;
        public IDevicePageViewModel DevicePageViewModel => _viewModel;
        DevicePageViewModel _viewModel;

        public DevicePageView()
        {
            InitializeComponent();
            _viewModel = Ioc.Default.GetRequiredService<DevicePageViewModel>();
            // This is set in the constructor, so the frame is already in place when Initialization
            // is called later.
            _viewModel.PageContainer = PageFrame;
            DataContext = _viewModel;
        }

        public IPageView Initialization()
        {
            _viewModel.Initialization();
            return this;
        }

        private void DeviceMenuBar_OnItemClick(controls.DeviceMenuItem sender)
        {
            if (_viewModel.MenuItems != null)
            {
                if (sender.DataContext is model.DeviceMenuItem currentItem)
                {
                    // Items equal to the clicked one keep their selection; every other item is
                    // cleared before the clicked one is selected.
                    foreach (var item in _viewModel.MenuItems!.Where(p => !p.Equals(currentItem)))
                    {
                        item.IsSelected = false;
                    }

                    currentItem.IsSelected = true;
                    currentItem.Select();
                }
            }
        }
    }
}
