/*
 * View model owning a WPF Frame and tracking which page view and view model are currently shown in
 * it; SetContainerPage changes the page it shows.
 */
using obrenix.allinone.interfaces.View;
using System.Windows.Controls;

namespace obrenix.allinone.interfaces.ViewModel
{
    public interface IPageContainerViewModel: IViewModel
    {
        IPageView CurrentPageView { get; set; }
        IViewModel CurrentPageViewModel { get; set; }
        Frame PageContainer { get; set; }

        /// <summary>
        /// Set container Page.
        /// </summary>
        /// <param name="page"></param>
        void SetContainerPage(IPageView page);
    }
}
