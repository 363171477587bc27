/*
 * Manages macros stored as indented JSON files ending in .macro, with one directory per folder
 * under the Macro directory in the application's base directory. LoadMacro reads every folder and
 * macro into list controls bound two-way to their models. It keeps them in MacroItems keyed by the
 * folder control and adds each loaded macro to the device. The folder and macro methods create,
 * rename, delete, import, export and save files by building paths from the folder name and macro
 * name. On failure they log the error and return false or null. The NewMacroAction overloads build
 * key, delay and text actions for a macro's action list.
 */
using obrenix.allinone.common.Enum;
using obrenix.allinone.common.Utils;
using obrenix.allinone.controls;
using obrenix.allinone.model;
using obrenix.allinone.resources.Languange;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace obrenix.allinone.devices.MOJO7.ViewModel
{
    public class MacroSettingPageViewModel : MOJO7ViewModelBase
    {
        private MacroItem _currMacro;
        private ObservableCollection<UserControl> _macroListItems = new ObservableCollection<UserControl>();
        private ObservableCollection<MacroAction> _macroActionListItems;
        private RecordStatus _recordStatus = RecordStatus.Stopping;
        private MacroActionType _macroActionType;
        /// <summary>
        /// Both delay amounts start at 50 with the fixed delay type.
        /// </summary>
        private DelayType _delayType = DelayType.Fixed;
        private int _delayValue = 50;
        private int _delayInsert = 50;

        /// <summary>
        /// Set by the page; NewMacro uses SelectedFolder.Text as the directory to create the macro
        /// in.
        /// </summary>
        public MacroListFolderItem SelectedFolder { get; set; }
        public MacroListItem SelectedMacro { get; set; }
        public MacroListActionItem SelectedAction { get; set; }

        /// <summary>
        /// 当前宏
        /// </summary>
        public MacroItem CurrMacro
        {
            get => _currMacro;
            set => SetProperty(ref _currMacro, value);
        }
        /// <summary>
        /// 宏列表
        /// </summary>
        public ObservableCollection<UserControl> MacroListItems
        {
            get => _macroListItems;
            set => SetProperty(ref _macroListItems, value);
        }
        /// <summary>
        /// 宏动作列表
        /// </summary>
        public ObservableCollection<MacroAction> MacroActionListItems
        {
            get => _macroActionListItems;
            set => SetProperty(ref _macroActionListItems, value);
        }
        /// <summary>
        /// 录制状态
        /// </summary>
        public RecordStatus RecordStatus
        {
            get => _recordStatus;
            set => SetProperty(ref _recordStatus, value);
        }
        /// <summary>
        /// 动作类型
        /// </summary>
        public MacroActionType MacroActionType
        {
            get => _macroActionType;
            set => SetProperty(ref _macroActionType, value);
        }

        public DelayType DelayType
        {
            get => _delayType;
            set => SetProperty(ref _delayType, value);
        }

        public int DelayValue
        {
            get => _delayValue;
            set => SetProperty(ref _delayValue, value);
        }

        public int DelayInsert
        {
            get => _delayInsert;
            set => SetProperty(ref _delayInsert, value);
        }

        /// <summary>
        /// Maps each folder list control to its macro list controls. LoadMacro clears it and
        /// rebuilds it from disk.
        /// </summary>
        public Dictionary<MacroListFolderItem, List<MacroListItem>> MacroItems { get; set; } = new Dictionary<MacroListFolderItem, List<MacroListItem>>();

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialization()
        {
            MacroItems.Clear();
            MacroListItems.Clear();
            // LoadMacro clears MacroItems again itself, so it can also be called alone to reload.
            LoadMacro();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public override void Refresh()
        {
        }

        public void LoadMacro()
        {
            MacroItems.Clear();

            // When the directory is missing it is created and marked as not content indexed, and
            // the loop below then finds no folders.
            var macroDir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Macro");
            if (!System.IO.Directory.Exists(macroDir))
            {
                System.IO.Directory.CreateDirectory(macroDir).Attributes |= System.IO.FileAttributes.NotContentIndexed;
            }
            Device device = Device as Device;
            // Only subdirectories become folders; files placed directly inside Macro are not read.
            foreach (var item in System.IO.Directory.GetDirectories(macroDir))
            {
                var dir = new System.IO.DirectoryInfo(item);
                var folder = new MacroFolderItem(0, new List<MacroItem>(), dir.Name);
                var folderItem = new MacroListFolderItem { ChildVisibility = Visibility.Collapsed };
                // The folder control's Text is bound two-way to the folder model, so editing the
                // name in the list changes the model's Text.
                folderItem.SetBinding(MacroListFolderItem.TextProperty, new Binding { Source = folder, Path = new PropertyPath("Text"), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                folderItem.DataContext = folder;
                MacroItems.Add(folderItem, new List<MacroListItem>());
                foreach (var file in dir.GetFiles())
                {
                    // Reads any file whose name contains .macro anywhere, not only names that end
                    // with it.
                    if (file.Name.Contains(".macro"))
                    {
                        try
                        {
                            using (FileStream fs = file.OpenRead())
                            {
                                byte[] bytes = new byte[fs.Length];
                                fs.Read(bytes, 0, bytes.Length);
                                // If the JSON holds null, the next line throws, and the catch logs
                                // it and skips the file. Unreadable JSON is skipped the same way,
                                // and the folder stays listed either way.
                                MacroItem macro = JsonSerializer.Deserialize<MacroItem>(bytes);
                                // The file it was read from, whatever Path the JSON holds.
                                macro.Path = file.FullName;

                                var macroItem = new MacroListItem { FolderItem = folderItem };
                                // Each macro control's visibility follows its folder's
                                // ChildVisibility, so the macros start hidden under their
                                // collapsed folder.
                                macroItem.SetBinding(MacroListItem.VisibilityProperty, folderItem.ChildVisibilityBinding);
                                macroItem.SetBinding(MacroListItem.TextProperty, new Binding { Source = macro, Path = new PropertyPath("Text"), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                                macroItem.DataContext = macro;
                                MacroItems[folderItem].Add(macroItem);
                                if (device != null && macro != null)
                                {
                                    // Loaded macros are also added to the device's own macro list.
                                    device.MacroItems.Add(macro);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex);
                        }
                    }
                }
            }
        }
        public MacroFolderItem NewMacroFolder()
        {
            // Tries localized names ending in 1, 2, 3 and so on, and creates the first that is not
            // an existing directory. With folders 1 and 2 present, it creates 3. An error stops
            // the loop and returns null.
            int num = 0;
            MacroFolderItem folder = null;
            do
            {
                try
                {
                    string name = $"{LanguangeManager.Instance.GetString("MacroFolder")} {++num}";
                    var path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Macro", name);
                    if (!System.IO.Directory.Exists(path))
                    {
                        System.IO.Directory.CreateDirectory(path).Attributes |= System.IO.FileAttributes.NotContentIndexed;
                        folder = new MacroFolderItem(0, new List<MacroItem>(), name);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                    break;
                }
            } while (folder == null);
            return folder;
        }
        public bool ChangeMacroFolderName(string oldName, string newName)
        {
            // Returns false if the old folder is missing, the new name has characters invalid in
            // file names, or a folder with the new name exists. Errors from the move itself are
            // not caught and reach the caller.
            var oldPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Macro", oldName);
            var newPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Macro", newName);
            if (System.IO.Directory.Exists(oldPath))
            {
                if (newName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
                {
                    return false;
                }
                if (System.IO.Directory.Exists(newPath))
                {
                    return false;
                }

                // CreateDirectory on an existing folder returns that folder's DirectoryInfo, which
                // is then moved to the new name.
                System.IO.Directory.CreateDirectory(oldPath).MoveTo(newPath);
                return true;
            }
            return false;
        }
        public bool DeleteMacroFolder(string name)
        {
            var path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Macro", name);
            if (System.IO.Directory.Exists(path))
            {
                try
                {
                    // Deletes recursively, removing every macro file in the folder with it.
                    System.IO.Directory.CreateDirectory(path).Delete(true);
                    return true;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
            }
            return false;
        }

        public MacroItem NewMacro()
        {
            // Without a selected folder, nothing is written and null is returned.
            if (SelectedFolder == null)
                return null;
            // Numbers names as NewMacroFolder does and writes the first free name as a macro with
            // no actions and its Path already set. It returns null if the folder directory is
            // missing or a write fails.
            int num = 0;
            MacroItem macro = null;
            do
            {
                try
                {
                    string name = $"{LanguangeManager.Instance.GetString("Macro")} {++num}";
                    var folderPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Macro", SelectedFolder.Text);
                    //宏目录是否存在
                    if (System.IO.Directory.Exists(folderPath))
                    {
                        var filePath = System.IO.Path.Combine(folderPath, name + ".macro");
                        if (!System.IO.File.Exists(filePath))
                        {
                            macro = new MacroItem(0, new List<MacroAction>(), name) { Path = filePath };
                            var json = JsonSerializer.Serialize(macro, new JsonSerializerOptions() { WriteIndented = true });
                            System.IO.File.WriteAllBytes(filePath, Encoding.UTF8.GetBytes(json));
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                    break;
                }
            } while (macro == null);
            return macro;
        }
        public bool DeleteMacro(string folder, string name)
        {
            // name is given without the .macro extension, as in the other methods here.
            var path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Macro", folder, name + ".macro");
            //宏文件是否已存在
            if (System.IO.File.Exists(path))
            {
                try
                {
                    System.IO.File.Delete(path);
                    return true;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
            }
            return false;
        }
        public bool ChangeMacroName(MacroItem item, string folder, string oldName, string newName)
        {
            var oldPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Macro", folder, oldName + ".macro");
            var newPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Macro", folder, newName + ".macro");
            if (System.IO.File.Exists(oldPath))
            {
                try
                {
                    // File.Move throws when the target exists, so a taken name is logged and
                    // returns false. item.Path changes only after a successful move, and item.Text
                    // is not changed here.
                    System.IO.File.Move(oldPath, newPath);
                    item.Path = newPath;
                    return true;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
            }
            return false;
        }
        public void ExportMacro(string path, MacroItem item)
        {
            try
            {
                // An existing file is replaced. Failures are only logged, and the caller gets no
                // result back.
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }

                string macro = JsonSerializer.Serialize(item, new JsonSerializerOptions { WriteIndented = true });
                System.IO.File.WriteAllBytes(path, Encoding.UTF8.GetBytes(macro));

            }
            catch (UnauthorizedAccessException ex) { _logger.Error($"权限不足: {ex.Message}"); }
            catch (IOException ex) { _logger.Error($"文件被占用: {ex.Message}"); }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }
        /// <summary>
        /// Copies a macro file into the folder under a free name and returns the stored macro.
        /// Returns null if the file is missing, holds null, can't be read or written, or its name
        /// would place it outside the folder.
        /// </summary>
        public MacroItem ImportMacro(string path, string folder)
        {
            MacroItem macro = null;
            try
            {
                if (File.Exists(path))
                {
                    using (FileStream fs = File.OpenRead(path))
                    {
                        byte[] bytes = new byte[fs.Length];
                        fs.Read(bytes, 0, bytes.Length);
                        macro = JsonSerializer.Deserialize<MacroItem>(bytes);

                        if (macro != null)
                        {
                            string filePath = string.Empty;
                            int i = 0;
                            filePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Macro", folder, macro.Text + ".macro");
                            // If Fire.macro exists, the name becomes Fire (1), then Fire (2), and
                            // the macro's Text takes the same suffix.
                            while (File.Exists(filePath))
                            {
                                i++;
                                filePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Macro", folder, $"{macro.Text} ({i}).macro");
                            }
                            // Runs after the name is chosen, on the resolved path. A Text holding
                            // separators or .. therefore fails even when the file name itself
                            // would be free.
                            if (!IsFileInFolder(filePath, System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Macro", folder)))
                            {
                                _logger.Error($"Invalid macro name: {macro.Text}");
                                return null;
                            }
                            if (i > 0)
                            {
                                macro.Text = $"{macro.Text} ({i})";
                            }
                            // Index is reset and Path points at the new copy before serializing,
                            // so the stored file matches the returned macro.
                            macro.Index = 0;
                            macro.Path = filePath;

                            // 序列化并写入新文件
                            string json = JsonSerializer.Serialize(macro, new JsonSerializerOptions { WriteIndented = true });
                            // If the folder directory does not exist, this throws and the catch
                            // returns null.
                            File.WriteAllBytes(filePath, Encoding.UTF8.GetBytes(json));
                        }
                    }
                }
            }
            catch (Exception ex) { _logger.Error(ex); macro = null; }
            return macro;
        }
        /// <summary>
        /// True only when the file's own directory equals the folder after both are made absolute,
        /// with trailing separators trimmed and case ignored. A file in a subfolder fails. For
        /// example, Macro/A/x.macro passes for Macro/A, while Macro/A/../B/x.macro resolves to
        /// Macro/B and fails.
        /// </summary>
        private static bool IsFileInFolder(string filePath, string folderPath)
        {
            var dir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(filePath));
            var baseDir = System.IO.Path.GetFullPath(folderPath).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            return string.Equals(dir, baseDir, StringComparison.OrdinalIgnoreCase);
        }
        public bool SaveMacro(string folder, string name, MacroItem item)
        {
            var path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Macro", folder, name + ".macro");
            // Only overwrites an existing macro file; if the file is missing, nothing is written
            // and false is returned.
            if (File.Exists(path))
            {
                try
                {
                    // Written in full beside the file first, so a failed write keeps the saved
                    // macro.
                    item.Path = path;
                    string json = JsonSerializer.Serialize(item, new JsonSerializerOptions { WriteIndented = true });
                    File.WriteAllBytes(path + ".tmp", Encoding.UTF8.GetBytes(json));
                    // Between this delete and the move, the saved content exists only in the .tmp
                    // file.
                    File.Delete(path);
                    File.Move(path + ".tmp", path);
                    return true;
                }
                catch (UnauthorizedAccessException ex) { _logger.Error($"权限不足: {ex.Message}"); }
                catch (IOException ex) { _logger.Error($"文件被占用: {ex.Message}"); }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
            }
            return false;
        }

        public MacroAction NewMacroAction(MacroActionType type, MacroKeyActType keyAct = 0, HidKey key = 0, string text = "")
        {
            // The label is the localized type name followed by the key name in brackets. Mouse
            // button, wheel and tilt keys get the fixed names below instead of their enum names,
            // so key_l_button shows as (L_Button).
            string sType = LanguangeManager.Instance.GetString(EnumUtility.GetName(type));
            string sKey = EnumUtility.GetName(key);
            switch (key)
            {
                case HidKey.key_l_button: sKey = "L_Button"; break;
                case HidKey.key_r_button: sKey = "R_Button"; break;
                case HidKey.key_m_button: sKey = "M_Button"; break;
                case HidKey.key_b4_button: sKey = "B4_Button"; break;
                case HidKey.key_b5_button: sKey = "B5_Button"; break;
                case HidKey.key_scrollup_button: sKey = "WheelUp"; break;
                case HidKey.key_scrolldn_button: sKey = "WheelDown"; break;
                case HidKey.key_tl_button: sKey = "TiltLeft"; break;
                case HidKey.key_tr_button: sKey = "TiltRight"; break;
            }
            // Every key action gets Delay 1, whatever its type.
            return new MacroAction(0, type, sType + " (" + sKey + ")")
            {
                Key = key,
                ActType = keyAct,
                Delay = 1
            };
        }
        public MacroAction NewMacroAction(MacroActionType type, int delay = 0, string text = "")
        {
            var key = HidKey.key_25M;
            // Key marks the unit of the delay: 25 ms up to 6375, 50 ms up to 12750 and 100 ms
            // above. The 25500 cap applies after that choice, so 30000 gives the 100 ms unit,
            // Delay 25500 and the label 25500ms.
            if (delay > 6375)
                key = HidKey.key_50M;
            // Each limit equals 255 times its unit: 6375 is 255 × 25, 12750 is 255 × 50 and 25500
            // is 255 × 100. A delay of 6375 keeps the 25 ms unit, while 6376 takes 50 ms. There is
            // no lower limit, so negative delays pass through unchanged.
            if (delay > 12750)
                key = HidKey.key_100M;
            if (delay > 25500)
            {
                delay = 25500;
            }
            return new MacroAction(0, type, $"{delay}ms")
            {
                Key = key,
                Delay = delay
            };
        }
        public MacroAction NewMacroAction(MacroActionType type, string text = "")
        {

            // Only the type and the label text are set; no key or delay is given here.
            return new MacroAction(0, type, text);
        }

        private void OnProfileChanged(interfaces.Model.IProfileModelItem profile)
        {
            Refresh();
        }
    }
}
