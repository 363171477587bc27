/*
 * Home page contract: initialised with a page container view model, then given the device
 * collection, a single device, or a return to home.
 */
using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.interfaces.ViewModel;
using System.Collections.ObjectModel;

namespace obrenix.allinone.interfaces.View
{
    public interface IHomePageView: IPageView
    {
        IHomePageView Initialization(IPageContainerViewModel container);
        void SetDevices(ObservableCollection<IDevice> devices);
        void BackToHome();
        void SetDevice(IDevice device, bool isInited = false);
    }
}
