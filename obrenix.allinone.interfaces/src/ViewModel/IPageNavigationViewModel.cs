/*
 * View model that can navigate to a given page view.
 */
using obrenix.allinone.interfaces.View;

namespace obrenix.allinone.interfaces.ViewModel
{
    public interface IPageNavigationViewModel: IViewModel
    {
        void NavigateTo(IPageView page);
    }
}
