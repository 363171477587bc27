/*
 * Code-behind for the MOJO7 profile page, which keeps single selection among model types and
 * profile cards and passes create, delete, rename, import, export, on-board assignment and program
 * linking to ProfilePageViewModel. Two selections coexist: Profile_OnChoosed sets the device's
 * CurProfile from Device.Profiles, while Profile_OnClick sets the view model's SelectedProfile
 * from its Profiles list, which delete and toolbar export use. Linking acts on CurProfile:
 * ProfileLink_OnClick opens a program list dialog, and picking a listed app or an .exe links it
 * and closes the dialog. Initialization must be called after construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Win32;
using obrenix.allinone.controls;
using obrenix.allinone.interfaces;
using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.interfaces.View;
using obrenix.allinone.interfaces.ViewModel;
using obrenix.allinone.devices.MOJO7.Model;
using obrenix.allinone.devices.MOJO7.ViewModel;
using obrenix.allinone.viewmodel;
using obrenix.allinone.interfaces.Model;

namespace obrenix.allinone.devices.MOJO7.View
{
    /// <summary>
    /// ProfilePageView.xaml 的交互逻辑
    /// </summary>
    public partial class ProfilePageView : Page, IPageView
    {
        private ProfilePageViewModel _viewModel;

        public IViewModel? ViewModel => _viewModel;

        public ProfilePageView(IDevice device)
        {
            InitializeComponent();

            _viewModel = Ioc.Default.GetRequiredService<ProfilePageViewModel>();
            _viewModel.Device = device;

            DataContext = _viewModel;

            // Registered with handledEventsToo set to true, so OnMouseDown still runs when a child
            // control has already marked the mouse-down as handled.
            AddHandler(UIElement.MouseDownEvent, new System.Windows.Input.MouseButtonEventHandler(OnMouseDown), true);
        }

        public IPageView Initialization()
        {
            _viewModel.Initialization();
            return this;
        }

        /// <summary>
        /// Keeps one model type selected: when a control becomes selected, every other item in
        /// ModelTypeItems is cleared; a control becoming unselected changes nothing else, so zero
        /// selected items is possible.
        /// </summary>
        private void ModelType_OnChoosed(ISelectableControl sender)
        {
            if (sender.IsSelected && _viewModel.ModelTypeItems != null)
            {
                foreach (IModelType m in _viewModel.ModelTypeItems)
                {
                    if (!m.Equals(sender.DataContext))
                    {
                        m.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// A selection takes effect only when the view model's Device is a concrete Device; a
        /// deselect, or any other device, falls through to clearing the item's selection.
        /// </summary>
        private void Profile_OnChoosed(ISelectableControl sender)
        {
            if (sender.DataContext is ProfileModelItem m)
            {
                if (sender.IsSelected)
                {
                    if (_viewModel.Device is Device d)
                    {
                        foreach (IProfileModelItem p in d.Profiles)
                        {
                            if (!p.Equals(sender.DataContext))
                            {
                                p.IsSelected = false;
                            }
                        }

                        // CurProfile is the device's active profile that ProfileLink_OnClick later
                        // reads; the return skips the reset below.
                        d.CurProfile = sender.DataContext as ProfileModelItem;
                        return;
                    }
                }

                m.IsSelected = false;
            }
        }

        /// <summary>
        /// Same single-selection pattern as Profile_OnChoosed, but over the view model's Profiles
        /// and SelectedProfile, leaving CurProfile untouched; a deselect clears the item yet leaves
        /// SelectedProfile as it was.
        /// </summary>
        private void Profile_OnClick(ISelectableControl sender)
        {
            if (sender.DataContext is ProfileModelItem m)
            {
                if (sender.IsSelected)
                {
                    foreach (ProfileModelItem p in _viewModel.Profiles)
                    {
                        if (!p.Equals(sender.DataContext))
                        {
                            p.IsSelected = false;
                        }
                    }

                    _viewModel.SelectedProfile = sender.DataContext as ProfileModelItem;
                }
                else
                {
                    m.IsSelected = false;
                }
            }
        }

        private void Save_OnClick(CustomButton sender)
        {

        }

        private void Cancel_OnClick(CustomButton sender)
        {

        }

        private void ProfileNew_OnClick(ClickableImage sender)
        {
            _viewModel.NewProfile();
        }

        /// <summary>
        /// Deletes the card last chosen through Profile_OnClick; with nothing selected the click is
        /// ignored.
        /// </summary>
        private void ProfileDelete_OnClick(ClickableImage sender)
        {
            if (_viewModel.SelectedProfile != null)
            {
                _viewModel.DeleteProfile(_viewModel.SelectedProfile);
            }
        }

        /// <summary>
        /// Both arguments arrive as object, and SetProfileOnBoard is called only when both are
        /// ProfileModelItem; otherwise the click is dropped.
        /// </summary>
        private void ProfileCard_OnBoardProfileClick(object profile, object boardProfile)
        {
            if (profile is ProfileModelItem p)
            {
                if (boardProfile is ProfileModelItem m)
                {
                    _viewModel.SetProfileOnBoard(p, m);
                }
            }
        }

        /// <summary>
        /// Returns whether ChangeProfileName accepted the card's current Text as the new name.
        /// </summary>
        private bool ProfileCard_OnTextChanged(ProfileCard sender, string oldValue)
        {
            if (sender.DataContext is ProfileModelItem p)
            {
                // The edited name reaches the profile before it is saved; a refused name leaves
                // the profile its old one.
                var name = p.Text;
                p.Text = sender.Text;
                if (_viewModel.ChangeProfileName(p)) return true;
                p.Text = name;
                return false;
            }

            return false;
        }

        private void ProfileImport_OnClick(ClickableImage sender)
        {
            OpenFileDialog file = new()
            {
                Filter = "Profile (*.profile)|*.profile|所有文件 (*.*)|*.*",
                DefaultExt = ".profile"
            };

            // ShowDialog returns bool?, so comparing with true treats cancel and a null result
            // alike as no choice.
            if (file.ShowDialog() == true)
            {
                _viewModel.ImportProfile(file.FileName);
            }
        }

        private void ProfileExport_OnClick(ClickableImage sender)
        {
            // A selected profile is needed both for the suggested file name and for the Value
            // passed to ExportProfile.
            if (_viewModel.SelectedProfile == null)
            {
                return;
            }

            SaveFileDialog file = new()
            {
                Filter = "Profile (*.profile)|*.profile|所有文件 (*.*)|*.*",
                FileName = _viewModel.SelectedProfile.Text,
                DefaultExt = ".profile"
            };

            if (file.ShowDialog() == true)
            {
                _viewModel.ExportProfile(file.FileName, _viewModel.SelectedProfile.Value);
            }
        }

        private void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A press whose original target is the ScrollViewer itself, not a card inside it,
            // counts as a click on empty space and clears every profile's selection and
            // SelectedProfile.
            if (e.OriginalSource is ScrollViewer)
            {
                foreach (ProfileModelItem p in _viewModel.Profiles)
                {
                    p.IsSelected = false;
                }

                _viewModel.SelectedProfile = null;
            }
        }

        private void ProfileLink_OnClick(ClickableImage sender)
        {
            if (_viewModel.Device is Device d)
            {
                if (d.CurProfile != null)
                {
                    // Toggles linking for CurProfile, not SelectedProfile: an unlinked profile
                    // opens the dialog and loads the installed programs, and AppItem_OnClick or
                    // SelectApp_OnClick completes the link.
                    if (!d.CurProfile.IsLinked)
                    {
                        _viewModel.IsShowLinkDialog = true;
                        _viewModel.LoadInstalledPrograms();
                    }
                    else
                    {
                        // Unlinking clears the flag and program info on both the list item and its
                        // Value, then SaveToFile writes the Value so the unlink persists.
                        d.CurProfile.IsLinked = false;
                        d.CurProfile.LinkedProgramInfo = null;
                        d.CurProfile.Value.IsLinked = false;
                        d.CurProfile.Value.LinkedProgramInfo = null;
                        d.CurProfile.Value.SaveToFile();
                    }
                }
            }
        }

        /// <summary>
        /// Exporting from a card's own button uses that card's profile, so it works with no
        /// SelectedProfile, unlike ProfileExport_OnClick.
        /// </summary>
        private void ProfileCard_OnExportClick(object profile)
        {
            if (profile is ProfileModelItem p)
            {
                SaveFileDialog file = new()
                {
                    Filter = "Profile (*.profile)|*.profile|所有文件 (*.*)|*.*",
                    FileName = p.Text,
                    DefaultExt = ".profile"
                };

                if (file.ShowDialog() == true)
                {
                    _viewModel.ExportProfile(file.FileName, p.Value);
                }
            }
        }

        private void CloseLinkDialog_OnClick(object profile)
        {
            _viewModel.IsShowLinkDialog = false;
        }

        private void AppSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox tb)
            {
                // Each text change pushes the whole search text into AppSearchKeyword.
                _viewModel.AppSearchKeyword = tb.Text;
            }
        }

        private void AppItem_OnClick(obrenix.allinone.controls.ClickEffectGrid sender)
        {
            // Only rows bound to a ProgramInfo link anything; the dialog closes after
            // LinkProgramToProfile returns.
            if (sender.DataContext is ProgramInfo program)
            {
                _viewModel.LinkProgramToProfile(program);
                _viewModel.IsShowLinkDialog = false;
            }
        }

        private void SelectApp_OnClick(obrenix.allinone.controls.ClickEffectGrid sender)
        {
            // Links a program that the installed list lacks by letting the user pick an .exe
            // directly.
            var dlg = new OpenFileDialog
            {
                Filter = "应用程序 (*.exe)|*.exe",
                DefaultExt = ".exe",
                CheckFileExists = true,
                Multiselect = false
            };
            if (dlg.ShowDialog() != true)
                return;

            string path = dlg.FileName;
            // Checked again after the dialog even with CheckFileExists set, so an empty or
            // vanished path ends the click without linking.
            if (string.IsNullOrWhiteSpace(path) || !System.IO.File.Exists(path))
                return;

            // Built from the path alone: picking a file named app.exe gives Name app, Path and
            // IconPath are both the exe itself, and LoadExeIcon reads the icon from it.
            var program = new ProgramInfo
            {
                Name = System.IO.Path.GetFileNameWithoutExtension(path),
                Path = path,
                IconPath = path,
                Icon = InstalledProgramUtils.LoadExeIcon(path)
            };

            _viewModel.LinkProgramToProfile(program);
            _viewModel.IsShowLinkDialog = false;
        }
    }
}
