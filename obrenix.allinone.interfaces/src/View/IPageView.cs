/*
 * Base page contract: exposes a view model and an initialiser returning the page.
 */
using obrenix.allinone.interfaces.ViewModel;

namespace obrenix.allinone.interfaces.View
{
    public interface IPageView
    {
        IViewModel ViewModel { get; }
        IPageView Initialization();
    }
}
