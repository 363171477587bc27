/*
 * Manages the locally stored profiles for this device model and the installed-program list used to
 * link a profile to an application. Initialization loads the saved profiles into Profiles, each
 * pointing at the device's on-board list. The other methods change that list together with the
 * files behind it, or swap a local profile with an entry in the on-board list. Installed programs
 * load on a worker task into InstalledPrograms, and FilteredInstalledPrograms is the default view
 * over them, filtered by AppSearchKeyword.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Input;
using obrenix.allinone.devices.MOJO7.Api;
using obrenix.allinone.devices.MOJO7.Model;
using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.interfaces.Model;
using obrenix.allinone.model;
using obrenix.allinone.resources.Languange;
using obrenix.allinone.viewmodel;
using NLog;

namespace obrenix.allinone.devices.MOJO7.ViewModel
{
    public class ProfilePageViewModel : MOJO7ViewModelBase
    {
        private ObservableCollection<IModelType> _modelTypeItems = new ObservableCollection<IModelType>();

        public ObservableCollection<IModelType> ModelTypeItems
        {
            get { return _modelTypeItems; }
            set { SetProperty(ref _modelTypeItems, value); }
        }

        private ProfileModelItem _selectedProfile;

        public ProfileModelItem SelectedProfile
        {
            get { return _selectedProfile; }
            set { SetProperty(ref _selectedProfile, value); }
        }

        /// <summary>
        /// 配置文件列表
        /// </summary>
        private ObservableCollection<ProfileModelItem> _profiles = new ObservableCollection<ProfileModelItem>();

        public ObservableCollection<ProfileModelItem> Profiles
        {
            get { return _profiles; }
            set { SetProperty(ref _profiles, value); }
        }

        private bool _isShowLinkDialog;

        public bool IsShowLinkDialog
        {
            get { return _isShowLinkDialog; }
            set { SetProperty(ref _isShowLinkDialog, value); }
        }

        private bool _isProgramsLoading;

        public bool IsProgramsLoading
        {
            get { return _isProgramsLoading; }
            set { SetProperty(ref _isProgramsLoading, value); }
        }

        private ObservableCollection<ProgramInfo> _installedPrograms = new ObservableCollection<ProgramInfo>();

        public ObservableCollection<ProgramInfo> InstalledPrograms
        {
            get { return _installedPrograms; }
            set
            {
                // A new collection needs its own default view, so the filter is rebuilt only when
                // the instance actually changes.
                if (SetProperty(ref _installedPrograms, value))
                {
                    RefreshInstalledProgramsView();
                }
            }
        }

        private ICollectionView? _filteredInstalledPrograms;

        public ICollectionView? FilteredInstalledPrograms
        {
            get { return _filteredInstalledPrograms; }
            set { SetProperty(ref _filteredInstalledPrograms, value); }
        }

        private string _appSearchKeyword = string.Empty;

        public string AppSearchKeyword
        {
            get { return _appSearchKeyword; }
            set
            {
                if (SetProperty(ref _appSearchKeyword, value))
                {
                    // Refreshing reruns the filter with the new keyword; before a view exists,
                    // this does nothing.
                    FilteredInstalledPrograms?.Refresh();
                }
            }
        }

        /// <summary>
        /// Takes the WPF default view of the current collection and installs a filter. A blank
        /// keyword keeps every program; otherwise names containing the keyword, ignoring case, are
        /// kept, so "edit" matches "Text Editor".
        /// </summary>
        private void RefreshInstalledProgramsView()
        {
            FilteredInstalledPrograms = CollectionViewSource.GetDefaultView(InstalledPrograms);
            if (FilteredInstalledPrograms != null)
            {
                FilteredInstalledPrograms.Filter = item =>
                {
                    // Items that are not ProgramInfo are always hidden; programs with a blank name
                    // are hidden only once a keyword is set.
                    if (item is not ProgramInfo program)
                    {
                        return false;
                    }

                    if (string.IsNullOrWhiteSpace(AppSearchKeyword))
                    {
                        return true;
                    }

                    return !string.IsNullOrWhiteSpace(program.Name) &&
                           program.Name.Contains(AppSearchKeyword, StringComparison.OrdinalIgnoreCase);
                };
            }
        }

        public override void Initialization()
        {
            base.Initialization();
            RefreshInstalledProgramsView();

            // Assigned to the field directly, so no change notification is raised for
            // ModelTypeItems here.
            _modelTypeItems = DevicesManager.Instance.ModelTypes;
            if (Device is Device device)
            {
                // 配置文件
                _profiles.Clear();
                // Profiles load only when a device is present. Each item is editable and shares
                // the device's on-board list, so it can be placed on board later.
                var profiles = ProfileModel.Load(false, "MOJO7");
                foreach (var item in profiles)
                {
                    var profileItem = new ProfileModelItem(item.ProfileId, item, item.ProfileName)
                    {
                        IsOnBoard = item.IsOnBoard,
                        IsLinked = item.IsLinked,
                        IsEditable = true,
                        LinkedProgramInfo = item.LinkedProgramInfo,
                        OnBoardProfiles = device.Profiles
                    };
                    _profiles.Add(profileItem);
                }
            }
        }

        /// <summary>
        /// Does nothing for this page.
        /// </summary>
        public override void Refresh()
        {

        }

        /// <summary>
        /// 新建配置文件
        /// </summary>
        public ProfileModelItem? NewProfile()
        {
            // Tries "<Profile> 1", "<Profile> 2" and so on until a name no existing Text uses.
            // With 1 and 2 taken, the new profile is 3. The file is saved before the item is
            // added. Without a device, null is returned.
            int i = 0;
            ProfileModelItem? profile = null;
            do
            {
                try
                {
                    string name = $"{LanguangeManager.Instance.GetString("Profile")} {++i}";
                    if (!Profiles.Any(p => p.Text == name))
                    {     
                        // If the device goes away, the loop ends through its condition with
                        // profile still null.
                        if(Device is Device device)
                        {
                            var profileModel = ProfileModel.New(0, name);
                            // Marked renamed and saved at once, so the file exists before the item
                            // joins Profiles.
                            profileModel.IsRenamed = true;
                            profileModel.SaveToFile();
                            profile = new ProfileModelItem(0, profileModel, name)
                            {
                                IsOnBoard = false,
                                IsLinked = false,
                                IsEditable = true,
                                OnBoardProfiles = device.Profiles
                            };
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while building or saving ends the search, and null is returned.
                    _logger.Error(ex);
                    break;
                }
            } while (profile == null && Device is Device);

            if (profile != null)
            {
                Profiles.Add(profile);
            }
            return profile;
        }

        /// <summary>
        /// 删除配置文件
        /// </summary>
        public bool DeleteProfile(ProfileModelItem profile)
        {
            // After removal, the item at the same index is selected, or the last item if the
            // removed one was last: removing index 2 of 3 selects the new last item at index 1. An
            // empty list clears the selection, and the stored profile is deleted only after the
            // list update.
            if (Profiles.Contains(profile))
            {
                var index = Profiles.IndexOf(profile);
                Profiles.Remove(profile);
                if (Profiles.Count > 0)
                {
                    if(index >= Profiles.Count)
                    {
                        index = Profiles.Count - 1;
                    }
                    Profiles[index].IsSelected = true;
                    SelectedProfile = Profiles[index];
                }
                else
                {
                    SelectedProfile = null;
                }
                profile.Value.Delete();
                return true;
            }
            return false;
        }


        /// <summary>
        /// 更改配置文件名称
        /// </summary>
        /// <param name="profile"></param>
        public bool ChangeProfileName(ProfileModelItem profile)
        {
            bool duplicate = false;

            // A blank or whitespace-only name is refused. Otherwise the untrimmed Text is stored
            // as the name, marked renamed and saved.
            if (profile.Value != null && !string.IsNullOrEmpty(profile.Text.Trim()) && !duplicate)
            {
                profile.Value.ProfileName = profile.Text;
                profile.Value.IsRenamed = true;
                profile.Value.SaveToFile();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 板载Profile
        /// </summary>
        public void SetProfileOnBoard(ProfileModelItem profile, ProfileModelItem boardProfile)
        {
            // Swaps the two items. Both files are deleted, and each item moves to the other's list
            // at the other's old index. They trade ProfileIds along with their editable and
            // on-board marks, are saved again, and the new on-board item is sent to the device.
            if (Device is Device device &&
                device.Profiles.Contains(boardProfile) && Profiles.Contains(profile))
            {
                //删除本地配置
                var index = Profiles.IndexOf(profile);
                var boardProfileIndex = device.Profiles.IndexOf(boardProfile);

                profile.Value.Delete();
                boardProfile.Value.Delete();

                // Checked before the lists change, so the device's current profile follows the
                // swap when the replaced on-board profile was current.
                var isSelectedBoard = boardProfile.Equals(device.CurProfile);

                Profiles.Remove(profile);
                device.Profiles.Remove(boardProfile);

                profile.IsOnBoard = true;
                profile.IsSelected = boardProfile.IsSelected;
                profile.IsEditable = false;
                profile.OnBoardProfiles = null;
                profile.Index = boardProfileIndex;
                // The ids are swapped through a temporary: a local id of 0 and an on-board id of 2
                // become 2 and 0.
                var localProfileId = profile.Value.ProfileId;
                profile.Value.ProfileId = boardProfile.Value.ProfileId;

                boardProfile.IsOnBoard = false;
                boardProfile.IsSelected = false;
                boardProfile.IsEditable = true;
                boardProfile.Value.IsRenamed = true;
                boardProfile.OnBoardProfiles = device.Profiles;
                boardProfile.Index = index;
                boardProfile.Value.ProfileId = localProfileId;

                Profiles.Insert(index, boardProfile);
                device.Profiles.Insert(boardProfileIndex, profile);

                profile.Value.SaveToFile();
                boardProfile.Value.SaveToFile();

                device.SendProfile(profile);

                if (isSelectedBoard)
                {
                    device.CurProfile = profile;
                }

                // The selection is cleared after the swap.
                SelectedProfile = null;
            }
        }

        private void OnProfileChanged(IProfileModelItem profile)
        {
            Refresh();
        }

        /// <summary>
        /// 导出当前配置
        /// </summary>
        /// <param name="filePath"></param>
        public void ExportProfile(string filePath, IProfileModel profile)
        {
            // Writes the given profile to the path; the list is not changed.
            profile.SaveToFile(filePath);
        }

        /// <summary>
        /// 导入配置
        /// </summary>
        /// <param name="filePath"></param>
        public void ImportProfile(string filePath)
        {
            // If the file gives no model or no device is set, the invalid-format warning is shown
            // instead, through the device when there is one.
            var profileModel = ProfileModel.LoadFromFile(filePath);
            if (profileModel != null)
            {
                if (Device is Device device)
                {
                    Profiles.Add(new ProfileModelItem(0, profileModel, profileModel.ProfileName)
                    {
                        IsOnBoard = false,
                        OnBoardProfiles = device.Profiles,
                        IsEditable = true,
                    });
                    // Before saving, the import gets a serial built from the current local time
                    // down to milliseconds and is marked as not on board.
                    profileModel.ProfileSn = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                    profileModel.IsOnBoard = false;
                    profileModel.SaveToFile();
                    return;
                }
            }
            Device?.PopupMessageNotify(new NotifyData()
            {
                Title = LanguangeManager.Instance.GetString("Warning"),
                Content = LanguangeManager.Instance.GetString("Macro.Warning.InvalidFormat")
            });
        }

        /// <summary>
        /// 获取已安装程序
        /// </summary>
        public void LoadInstalledPrograms()
        {
            IsProgramsLoading = true;
            // The calling thread's dispatcher is captured here, because the continuation runs on a
            // pool thread and must post back to it.
            var dispatcher = Dispatcher.CurrentDispatcher;
            Task.Run(() =>
            {
                return InstalledProgramUtils.GetInstalledPrograms();
            }).ContinueWith(p =>
            {
                if (p.IsFaulted)
                {
                    // The error is logged and the loading mark cleared; the list stays as it was.
                    _logger.Error(p.Exception);
                    dispatcher.Invoke(() => IsProgramsLoading = false);
                }
                else
                {
                    dispatcher.Invoke(() =>
                    {
                        IsProgramsLoading = false;
                        // A new collection replaces the old one, and the setter then rebuilds the
                        // filtered view.
                        InstalledPrograms = new ObservableCollection<ProgramInfo>(p.Result);
                    });
                }
            });
        }

        internal void LinkProgramToProfile(ProgramInfo program)
        {
            // Only the device's current profile is linked; with no device or no current profile,
            // nothing happens.
            if (Device is Device device && device.CurProfile != null)
            {
                var profileModel = device.CurProfile.Value;
                profileModel.LinkToProgram(program);
                device.CurProfile.IsLinked = true;
                device.CurProfile.LinkedProgramInfo = program;
            }
        }
    }
}
