/*
 * Device page view model that hosts and navigates pages and holds the device's menu items.
 */
using obrenix.allinone.model;
using System.Collections.ObjectModel;

namespace obrenix.allinone.interfaces.ViewModel
{
    public interface IDevicePageViewModel: IPageContainerViewModel, IPageNavigationViewModel
    {
        ObservableCollection<DeviceMenuItem> MenuItems { get; set; }
    }
}
