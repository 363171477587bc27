using obrenix.allinone.interfaces.View;
using obrenix.allinone.interfaces.ViewModel;
using obrenix.allinone.model;
using System.Collections.ObjectModel;

namespace obrenix.allinone.viewmodel
{
    /// <summary>
    /// A device page: its menu, and the sub-page chosen from it shown in PageContainer.
    /// </summary>
    public class DevicePageViewModel : PageContainerViewModel, IDevicePageViewModel
    {
        private ObservableCollection<DeviceMenuItem> _menuItems;

        public ObservableCollection<DeviceMenuItem> MenuItems
        {
            get => _menuItems;
            set => SetProperty(ref _menuItems, value);
        }

        public void NavigateTo(IPageView page)
        {
            SetContainerPage(page);
        }
    }
}
