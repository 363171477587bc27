/*
 * A page view that also exposes its device-page view model.
 */
namespace obrenix.allinone.interfaces.View
{
    using obrenix.allinone.interfaces.ViewModel;

    public interface IDevicePageView : IPageView
    {
        IDevicePageViewModel DevicePageViewModel { get; }
    }
}
