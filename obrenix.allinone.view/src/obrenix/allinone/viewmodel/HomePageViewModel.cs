using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.interfaces.View;
using obrenix.allinone.interfaces.ViewModel;
using System.Collections.ObjectModel;

namespace obrenix.allinone.viewmodel
{
    /// <summary>
    /// The home page: the connected devices; opening one asks the container for its page.
    /// </summary>
    public class HomePageViewModel : ViewModelBase, IPageNavigationViewModel
    {
        private ObservableCollection<IDevice> _devices;

        public ObservableCollection<IDevice> Devices
        {
            get => _devices;
            set => SetProperty(ref _devices, value);
        }

        public event Action<IPageView>? NavigateToPage;

        public void NavigateTo(IPageView page)
        {
            NavigateToPage?.Invoke(page);
        }
    }
}
