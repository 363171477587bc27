using CommunityToolkit.Mvvm.ComponentModel;
using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.interfaces.View;
using obrenix.allinone.interfaces.ViewModel;
using System.Windows.Controls;

namespace obrenix.allinone
{
    /// <summary>
    /// The main window's page container: shows each page it is given in the window's Frame.
    /// </summary>
    public class MainWindowViewModel : ObservableObject, IPageContainerViewModel
    {
        public IPageView CurrentPageView { get; set; }
        public IViewModel CurrentPageViewModel { get; set; }
        public Frame PageContainer { get; set; }
        public bool IsShown { get; set; }
        public IDevice Device { get; set; }

        public void SetContainerPage(IPageView page)
        {
            CurrentPageView = page;
            CurrentPageViewModel = page.ViewModel;
            PageContainer.Navigate(page);
        }

        public void SaveProfile()
        {
        }

        public void Dispose()
        {
        }
    }
}
