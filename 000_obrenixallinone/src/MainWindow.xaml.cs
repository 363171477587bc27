using CommunityToolkit.Mvvm.DependencyInjection;
using System.Windows;

namespace obrenix.allinone
{
    public partial class MainWindow : Window
    {
        private readonly MainWindowViewModel _viewModel;

        public MainWindow()
        {
            InitializeComponent();
            _viewModel = Ioc.Default.GetRequiredService<MainWindowViewModel>();
            _viewModel.PageContainer = PageFrame;
            DataContext = _viewModel;
        }
    }
}
