using obrenix.allinone.interfaces.View;
using obrenix.allinone.interfaces.ViewModel;
using System.Windows.Controls;

namespace obrenix.allinone.viewmodel
{
    /// <summary>
    /// Shows each page it is given in its Frame: the main window's and each device page's.
    /// </summary>
    public class PageContainerViewModel : ViewModelBase, IPageContainerViewModel
    {
        public IPageView CurrentPageView { get; set; }

        public IViewModel CurrentPageViewModel { get; set; }

        public Frame PageContainer { get; set; }

        public void SetContainerPage(IPageView page)
        {
            CurrentPageView = page;
            CurrentPageViewModel = page.ViewModel;
            PageContainer.Navigate(page);
        }
    }
}
