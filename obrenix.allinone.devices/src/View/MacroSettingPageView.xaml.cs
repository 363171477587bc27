/*
 * Code-behind for a device macro editor page. It keeps folders of macros, each macro's ordered
 * list of steps and the macro's loop settings, and stores changes through the view model's save,
 * rename, delete, import and export calls. The same data is mirrored in several collections that
 * must change together: the flat MacroListItems display list (each folder followed by its macros),
 * the MacroItems map from folder row to macro rows, the device's MacroItems, and, for the selected
 * macro, both MacroActionListItems and the macro's own Value list, kept at matching indices. Steps
 * come from a global keyboard hook while recording, from horizontal wheel window messages and from
 * the insert button. Initialization must run after construction to fill the lists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Win32;
using NLog;
using WindowsHookEx;
using obrenix.allinone.common.Enum;
using obrenix.allinone.controls;
using obrenix.allinone.interfaces;
using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.interfaces.View;
using obrenix.allinone.interfaces.ViewModel;
using obrenix.allinone.model;
using obrenix.allinone.resources.Languange;
using obrenix.allinone.devices.MOJO7.ViewModel;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace obrenix.allinone.devices.MOJO7.View
{
    public partial class MacroSettingPageView : Page, IPageView
    {
        /// <summary>
        /// Global keyboard and mouse hook from WindowsHookEx. Only its KeyDown and KeyUp events are
        /// used, to record key steps while RecordStatus is Recording; being global, it sees keys
        /// system wide and not just inside this page.
        /// </summary>
        private IKeyboardMouseEvents _globalHook;

        /// <summary>
        /// View model resolved in the constructor; the handlers read and write page state through
        /// it, such as SelectedFolder, SelectedMacro, SelectedAction, CurrMacro and RecordStatus.
        /// </summary>
        private MacroSettingPageViewModel _viewModel;

        /// <summary>
        /// Choices for InsertEventComboBox, set as its ItemsSource in Initialization; their texts
        /// are reloaded when the language changes.
        /// </summary>
        public List<MacroInsertEvenyItem> MacroInsertEventData { get; set; }

        public IViewModel ViewModel => _viewModel;

        /// <summary>
        /// Clock reading of the previous recorded step, or of the last record button click, held as
        /// ticks in a TimeSpan. Auto delays are the gap in milliseconds between this value and the
        /// current key event.
        /// </summary>
        private TimeSpan _lastAction = TimeSpan.Zero;

        /// <summary>
        /// Builds the page for one device. The view model comes from the CommunityToolkit Ioc
        /// container, receives the device and becomes the DataContext, and the key hooks and window
        /// message callback are attached here, so they exist before Initialization loads the macro
        /// list.
        /// </summary>
        public MacroSettingPageView(IDevice device)
        {
            // InitializeComponent must run first, because the language handler and Initialization
            // use InsertEventComboBox and the other named controls it creates.
            InitializeComponent();
            // The order matters: item 0 is After and item 1 is Before, and EventInsert treats
            // SelectedIndex 1 as insert-before. The resource keys are used as written.
            MacroInsertEventData = new List<MacroInsertEvenyItem>(2)
            {
                new MacroInsertEvenyItem(0, ActionInsertEvent.After, LanguangeManager.Instance.GetString("MacroInsertAfter")),
                new MacroInsertEvenyItem(1, ActionInsertEvent.Before, LanguangeManager.Instance.GetString("MacroInsertBefor")),
            };

            //注意次序，一定要在组件初始完成后赋值，否则界面会出现空内容的现象   
            _viewModel = Ioc.Default.GetRequiredService<MacroSettingPageViewModel>();

            // The device handed to the view model here is read back later by PopupDialog,
            // PopupMessageNotify and the edits to the device's MacroItems.
            _viewModel.Device = device;
            DataContext = _viewModel;

            // On a language switch the two choice texts are replaced in place on the existing
            // items and the combo box is reset to index 0, the After choice.
            LanguangeManager.Instance.LanguageChangedNotiry += delegate
            {
                MacroInsertEventData[0].Text = LanguangeManager.Instance.GetString("MacroInsertAfter");
                MacroInsertEventData[1].Text = LanguangeManager.Instance.GetString("MacroInsertBefor");

                InsertEventComboBox.SelectedIndex = 0;
            };

            // 初始化Keyboard Mouse钩子
            _globalHook = Hook.GlobalEvents();
            // KeyDown records a press step and KeyUp a release step; both handlers do nothing
            // unless RecordStatus is Recording.
            _globalHook.KeyDown += GlobalHook_KeyDown;
            _globalHook.KeyUp += GlobalHook_KeyUp;

            // 注册鼠标水平滚动捕获
            DevicesManager.Instance.OnWndMsgProc -= HwndHook;
            // The handler is removed before it is added, so this page's HwndHook is never attached
            // twice to the shared DevicesManager message callback. It catches horizontal wheel
            // (tilt) messages for the mouse input box.
            DevicesManager.Instance.OnWndMsgProc += HwndHook;
        }

        /// <summary>
        /// Fills the macro list after construction. The view model loads its data first, then the
        /// insert choices are bound and the first is selected, and each folder from MacroItems is
        /// added to the flat list followed directly by its macros. That folder-then-children order
        /// is what the new, copy and import handlers rely on when they compute an insert position.
        /// Returns this page so the call can be chained.
        /// </summary>
        public IPageView Initialization()
        {
            _viewModel.Initialization();

            InsertEventComboBox.ItemsSource = MacroInsertEventData;
            InsertEventComboBox.SelectedIndex = 0;

            // Each entry maps a folder row (the key) to the list of its macro rows.
            foreach (var item in _viewModel.MacroItems)
            {
                _viewModel.MacroListItems.Add(item.Key);
                // Each handler is detached before it is attached, so no row ends up with the same
                // handler twice.
                item.Key.OnTextChanged -= MacroFolderItem_OnTextChanged;
                item.Key.OnTextChanged += MacroFolderItem_OnTextChanged;
                item.Key.OnSelected -= MacroFolderItem_OnChoosed;
                item.Key.OnSelected += MacroFolderItem_OnChoosed;

                foreach (var macroItem in item.Value)
                {
                    _viewModel.MacroListItems.Add(macroItem);
                    // The macro row's Visibility is bound to its folder's child visibility
                    // binding, so showing or hiding a folder's children shows or hides this row.
                    macroItem.SetBinding(VisibilityProperty, item.Key.ChildVisibilityBinding);
                    macroItem.OnTextChanged -= MacroItem_OnTextChanged;
                    macroItem.OnTextChanged += MacroItem_OnTextChanged;
                    macroItem.OnSelected -= MacroItem_OnChoosed;
                    macroItem.OnSelected += MacroItem_OnChoosed;
                }
            }

            return this;
        }

        /// <summary>
        /// When a mouse button goes down in the page while an EditModeTextBox has keyboard focus
        /// and the click's original source is not that box, edit mode stays on only if the click
        /// landed on a ClickableText and is turned off otherwise. Example: while renaming a macro,
        /// clicking empty page space sets IsEditMode to false.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            var ele = Keyboard.FocusedElement as UIElement;

            if (ele != null)
            {
                var txtbox = ele as EditModeTextBox;
                if (txtbox != null)
                {
                    if (!txtbox.Equals(e.OriginalSource))
                    {
                        var isEditMode = e.OriginalSource is ClickableText;
                        txtbox.IsEditMode = isEditMode;
                    }
                }
            }
        }

        /// <summary>
        /// Window message callback registered with DevicesManager. Only WM_MOUSEHWHEEL (0x020E, the
        /// horizontal wheel or tilt) is acted on. Example: a wParam high word of 0x0078 gives delta
        /// 120, so TiltRight and button code 8; 0xFF88 gives -120, so TiltLeft and code 7. Every
        /// other message returns IntPtr.Zero.
        /// </summary>
        private IntPtr HwndHook(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const uint WM_MOUSEHWHEEL = 0x020E;
            switch (msg)
            {
                case WM_MOUSEHWHEEL:
                    {
                        // Shifting right by 16 and masking keeps the high word of wParam, and the
                        // short cast makes it signed, so values above 0x7FFF become negative. A
                        // delta of 0 counts as right.
                        var delta = (short)((wParam.ToInt64() >> 16) & 0xffff);
                        if (MouseEvent.IsChecked.HasValue)
                        {
                            if (MouseEvent.IsChecked.Value)
                            {
                                // The tilt is taken only while the mouse event type is chosen and
                                // the mouse input box is selected. Codes 8 and 7 get no release
                                // step when inserted, because insertion adds a release only to the
                                // click buttons 0 to 4.
                                if (MouseInput.IsSelected)
                                {
                                    // The box shows the tilt name and keeps the button code that
                                    // EventInsert later maps to a HID key.
                                    MouseInput.SetText(delta >= 0 ? "TiltRight" : "TiltLeft");
                                    MouseInput.MouseButton = delta >= 0 ? 8 : 7;
                                    // handled is set only when the tilt was put into the input
                                    // box, while the value 1 is returned for every horizontal
                                    // wheel message.
                                    handled = true;
                                }
                            }
                        }

                        return new IntPtr(1);
                    }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Records one key press while recording. The virtual key code is cut to a byte and mapped
        /// to a HID key. A delay step may be added before the press, but only when the step list
        /// already holds a step: in Auto mode its value is the milliseconds since _lastAction, and
        /// otherwise DelayValue gets its own step only when it is above 127. Steps always go to the
        /// displayed list; they reach the macro's Value list and are saved only when a folder and a
        /// macro are selected.
        /// </summary>
        private void GlobalHook_KeyDown(object sender, WindowsHookEx.KeyEventArgs e)
        {
            if (_viewModel.RecordStatus == RecordStatus.Recording)
            {
                if (_viewModel.MacroActionListItems != null)
                {
                    var act = _viewModel.NewMacroAction(MacroActionType.Keyboard, MacroKeyActType.Press, HidKeyMap.VirtualKeyToHidKey((byte)e.KeyCode), "");

                    if (_viewModel.MacroActionListItems != null && act != null)
                    {
                        // Current clock as ticks in a TimeSpan, the same form as _lastAction, so
                        // subtracting the two gives the elapsed time.
                        var currTime = new TimeSpan(DateTime.Now.Ticks);
                        MacroAction lastDelayAct = null;
                        if (_viewModel.MacroActionListItems.Count > 0 && _viewModel.DelayType == DelayType.Auto)
                        {
                            // Example: _lastAction at 10.000 s and this key at 10.350 s give a 350
                            // ms delay step. The int cast drops fractions of a millisecond.
                            var delay = (int)currTime.Subtract(_lastAction).TotalMilliseconds;
                            lastDelayAct = _viewModel.NewMacroAction(MacroActionType.Delay, delay, "");
                            _viewModel.MacroActionListItems.Add(lastDelayAct);
                        }
                        else if (_viewModel.MacroActionListItems.Count > 0 && _viewModel.DelayValue > 127)
                        {
                            // Without Auto mode a delay of 127 or less adds no delay step; it is
                            // carried only in the encoded act.Delay set below.
                            lastDelayAct = _viewModel.NewMacroAction(MacroActionType.Delay, _viewModel.DelayValue, "");
                            _viewModel.MacroActionListItems.Add(lastDelayAct);
                        }

                        _viewModel.MacroActionListItems.Add(act);

                        // Each recorded key saves the whole macro file again through SaveMacro.
                        if (_viewModel.SelectedFolder != null && _viewModel.SelectedMacro != null)
                        {
                            if (_viewModel.SelectedMacro.DataContext is MacroItem macroItem)
                            {
                                if (lastDelayAct != null)
                                {
                                    macroItem.Value.Add(lastDelayAct);
                                }
                                // act.Delay stores DelayValue in tens, capped at 127: DelayValue
                                // 50 gives 5, 1270 gives 127, and anything above 1270 also gives
                                // 127. The step is the same object already in the displayed list,
                                // so the list sees this value too.
                                act.Delay = _viewModel.DelayValue > 1270 ? 127 : _viewModel.DelayValue / 10;
                                macroItem.Value.Add(act);
                                _viewModel.SaveMacro(_viewModel.SelectedFolder.Text, _viewModel.SelectedMacro.Text, macroItem);
                            }
                        }

                        // The clock moves on only after a step was added, so the next auto delay
                        // is measured from this step.
                        _lastAction = currTime;
                    }
                }
            }
        }

        /// <summary>
        /// Same path as GlobalHook_KeyDown, but the step is a Release of the key. In Auto mode,
        /// holding a key for 200 ms puts a 200 ms delay step between its press and its release,
        /// because the press set _lastAction.
        /// </summary>
        private void GlobalHook_KeyUp(object sender, WindowsHookEx.KeyEventArgs e)
        {
            if (_viewModel.RecordStatus == RecordStatus.Recording)
            {
                if (_viewModel.MacroActionListItems != null)
                {
                    var act = _viewModel.NewMacroAction(MacroActionType.Keyboard, MacroKeyActType.Release, HidKeyMap.VirtualKeyToHidKey((byte)e.KeyCode), "");

                    if (_viewModel.MacroActionListItems != null && act != null)
                    {
                        var currTime = new TimeSpan(DateTime.Now.Ticks);

                        MacroAction lastDelayAct = null;
                        if (_viewModel.MacroActionListItems.Count > 0 && _viewModel.DelayType == DelayType.Auto)
                        {
                            var delay = (int)currTime.Subtract(_lastAction).TotalMilliseconds;
                            lastDelayAct = _viewModel.NewMacroAction(MacroActionType.Delay, delay, "");
                            _viewModel.MacroActionListItems.Add(lastDelayAct);
                        }
                        else if (_viewModel.MacroActionListItems.Count > 0 && _viewModel.DelayValue > 127)
                        {
                            lastDelayAct = _viewModel.NewMacroAction(MacroActionType.Delay, _viewModel.DelayValue, "");
                            _viewModel.MacroActionListItems.Add(lastDelayAct);
                        }

                        _viewModel.MacroActionListItems.Add(act);

                        if (_viewModel.SelectedFolder != null && _viewModel.SelectedMacro != null)
                        {
                            if (_viewModel.SelectedMacro.DataContext is MacroItem macroItem)
                            {
                                if (lastDelayAct != null)
                                {
                                    macroItem.Value.Add(lastDelayAct);
                                }
                                // The release step stores DelayValue in tens, capped at 127, as
                                // the press step does.
                                act.Delay = _viewModel.DelayValue > 1270 ? 127 : _viewModel.DelayValue / 10;
                                macroItem.Value.Add(act);
                                _viewModel.SaveMacro(_viewModel.SelectedFolder.Text, _viewModel.SelectedMacro.Text, macroItem);
                            }
                        }

                        _lastAction = currTime;
                    }
                }
            }
        }

        /// <summary>
        /// Runs when a folder row changes selection, and acts only when the row became selected.
        /// Every other folder in MacroItems is deselected and this folder becomes SelectedFolder.
        /// </summary>
        private void MacroFolderItem_OnChoosed(ISelectableControl sender)
        {
            if (sender.IsSelected)
            {
                if (_viewModel.MacroItems != null)
                {
                    foreach (var item in _viewModel.MacroItems)
                    {
                        if (!item.Key.Equals(sender))
                        {
                            item.Key.IsSelected = false;
                        }
                    }

                    if (sender is MacroListFolderItem folderItem)
                    {
                        _viewModel.SelectedFolder = folderItem;
                        // A macro selected in another folder is dropped, so no action combines
                        // this folder with its name, and its recording stops.
                        if (_viewModel.SelectedMacro != null && !folderItem.Equals(_viewModel.SelectedMacro.FolderItem))
                        {
                            _viewModel.RecordStatus = RecordStatus.Stopping;
                            _viewModel.SelectedMacro.IsSelected = false;
                            _viewModel.SelectedMacro = null;
                            // A null MacroActionListItems also stops the key hooks and the step
                            // buttons, which each check it for null before doing anything.
                            _viewModel.MacroActionListItems = null;
                            _viewModel.CurrMacro = null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs when a macro row changes selection, and acts only when the row became selected.
        /// Every other selectable row in the flat list, folders included, is deselected. Then the
        /// macro's own folder is selected again, the macro becomes SelectedMacro, and its steps and
        /// loop type are loaded into the page.
        /// </summary>
        private void MacroItem_OnChoosed(ISelectableControl sender)
        {
            if (sender.IsSelected)
            {
                if (_viewModel.MacroListItems != null)
                {
                    foreach (var item in _viewModel.MacroListItems)
                    {
                        if (item.GetType().Equals(item.GetType()))
                        {
                            if (item is ISelectableControl o && !o.Equals(sender))
                            {
                                o.IsSelected = false;
                            }
                        }
                    }

                    if (sender is MacroListItem listItem)
                    {
                        if (listItem.FolderItem != null)
                        {
                            // If selecting the folder reaches MacroFolderItem_OnChoosed, that
                            // handler still sees the previous SelectedMacro, because SelectedMacro
                            // is assigned only after this line. So a previous macro from another
                            // folder is dropped, not this one.
                            listItem.FolderItem.IsSelected = true;
                        }

                        _viewModel.SelectedMacro = listItem;

                        if (listItem.DataContext is MacroItem macroItem)
                        {
                            // The displayed steps are a new ObservableCollection filled from the
                            // macro's Value list. Both hold the same step objects but are separate
                            // lists, so later inserts, moves and deletes are applied to both at
                            // the same index.
                            _viewModel.MacroActionListItems = new System.Collections.ObjectModel.ObservableCollection<MacroAction>(macroItem.Value);
                            _viewModel.CurrMacro = macroItem;
                            // The loop radios show this macro's loop type.
                            foreach (var radio in new[] { LoopCountRadio, LoopToPressAgainRadio, LoopToReleaseRadio })
                            {
                                // Example: with LoopType LoopCount, the radio tagged "LoopCount"
                                // is checked and the other two are unchecked.
                                radio.IsChecked = (string)radio.Tag == macroItem.LoopType.ToString();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks the view model for a new folder; a null result adds nothing. The row's Text is
        /// bound two-way to the model's Text, its children are shown, and its handlers are
        /// attached. The folder goes to the end of the flat list with an empty macro list, which
        /// keeps the folder-then-children order.
        /// </summary>
        private void MacroNewFolder_OnClick(ClickableImage sender)
        {
            MacroFolderItem macroFolderItem = _viewModel.NewMacroFolder();

            if (macroFolderItem != null)
            {
                var folderItem = new MacroListFolderItem
                {
                    ChildVisibility = Visibility.Visible
                };
                folderItem.SetBinding(MacroListFolderItem.TextProperty, new Binding()
                {
                    Source = macroFolderItem,
                    Path = new PropertyPath("Text"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                });
                folderItem.DataContext = macroFolderItem;
                folderItem.OnTextChanged -= MacroFolderItem_OnTextChanged;
                folderItem.OnTextChanged += MacroFolderItem_OnTextChanged;
                folderItem.OnSelected -= MacroFolderItem_OnChoosed;
                folderItem.OnSelected += MacroFolderItem_OnChoosed;
                // The same row object is the MacroItems key and the flat list entry; later lookups
                // such as MacroItems[SelectedFolder] depend on that.
                _viewModel.MacroItems.Add(folderItem, new List<MacroListItem>());
                _viewModel.MacroListItems.Add(folderItem);
            }
        }
        /// <summary>
        /// Deletes the selected folder with its macros. When DeleteMacroFolder returns false,
        /// nothing in the lists changes.
        /// </summary>
        private void MacroDeleteFolder_OnClick(ClickableImage sender)
        {
            if (_viewModel.SelectedFolder != null && _viewModel.Device != null)
            {
                // A folder that holds macros is deleted only after the device's confirmation
                // dialog returns true; an empty folder is deleted without asking.
                if (_viewModel.MacroItems[_viewModel.SelectedFolder].Count > 0)
                {
                    if (!_viewModel.Device.PopupDialog(new NotifyData { Title = LanguangeManager.Instance.GetString("Warning"), Content = LanguangeManager.Instance.GetString("Macro.Warning.HasMacros") }))
                    {
                        return;
                    }
                }

                if (_viewModel.DeleteMacroFolder(_viewModel.SelectedFolder.Text))
                {
                    // Each macro row leaves the flat list and its model leaves the device's
                    // MacroItems. The folder key is removed from MacroItems only after this loop,
                    // because the loop reads its list.
                    foreach (var item in _viewModel.MacroItems[_viewModel.SelectedFolder])
                    {
                        _viewModel.MacroListItems.Remove(item);
                        if (_viewModel.Device is Device device)
                        {
                            if (item.DataContext is MacroItem item2)
                            {
                                device.MacroItems.Remove(item2);

                                // If the selected macro was in this folder, the action list is
                                // cleared as well and its recording stops.
                                if (_viewModel.SelectedMacro != null && _viewModel.SelectedMacro.Equals(item))
                                {
                                    _viewModel.RecordStatus = RecordStatus.Stopping;
                                    _viewModel.SelectedMacro = null;
                                    _viewModel.MacroActionListItems = null;
                                }
                            }
                        }
                    }

                    // SelectedFolder is cleared last. Until another folder is chosen, the new,
                    // copy, import and delete handlers return without doing anything.
                    _viewModel.MacroListItems.Remove(_viewModel.SelectedFolder);
                    _viewModel.MacroItems.Remove(_viewModel.SelectedFolder);
                    _viewModel.SelectedFolder = null;
                }
            }
        }
        /// <summary>
        /// Handles a folder rename from its row and returns whether it was accepted.
        /// ChangeMacroFolderName gets the old and new names; when it returns false, the method
        /// returns false at once and no macro path changes.
        /// </summary>
        private bool MacroFolderItem_OnTextChanged(MacroListFolderItem folderItem, string oldValue)
        {
            if (!_viewModel.ChangeMacroFolderName(oldValue, folderItem.Text))
            {
                return false;
            }

            // The folder's macro files moved with it.
            foreach (var item in _viewModel.MacroItems[folderItem])
            {
                if (item.DataContext is MacroItem macro)
                {
                    // Example: after a rename to "Games", a macro whose path ends in "jump.macro"
                    // gets the path app folder\Macro\Games\jump.macro. Only the file name of the
                    // old path is kept.
                    macro.Path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Macro", folderItem.Text, System.IO.Path.GetFileName(macro.Path));
                }
            }
            return true;
        }

        /// <summary>
        /// Adds a new empty macro to the selected folder; without a selected folder nothing
        /// happens. The row's Visibility follows the folder and its Text is bound two-way to the
        /// model. The row is placed after the folder's existing macros, the folder's children are
        /// shown, the new row is selected, and the model joins the device's MacroItems.
        /// </summary>
        private void MacroNew_OnClick(ClickableImage sender)
        {
            if (_viewModel.SelectedFolder == null)
            {
                return;
            }

            MacroItem macro = _viewModel.NewMacro();

            if (macro != null)
            {
                var listItem = new MacroListItem()
                {
                    FolderItem = _viewModel.SelectedFolder
                };
                listItem.SetBinding(VisibilityProperty, _viewModel.SelectedFolder.ChildVisibilityBinding);
                listItem.SetBinding(MacroListItem.TextProperty, new Binding()
                {
                    Source = macro,
                    Path = new PropertyPath("Text"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                });
                listItem.DataContext = macro;
                listItem.OnTextChanged -= MacroItem_OnTextChanged;
                listItem.OnTextChanged += MacroItem_OnTextChanged;
                listItem.OnSelected -= MacroItem_OnChoosed;
                listItem.OnSelected += MacroItem_OnChoosed;

                for (int i = 0; i < _viewModel.MacroListItems.Count; i++)
                {
                    if (_viewModel.MacroListItems[i].Equals(_viewModel.SelectedFolder))
                    {
                        // The position is the folder's index plus the number of macros already in
                        // it plus one, computed before the new row is added to MacroItems.
                        // Example: a folder at index 3 holding 2 macros puts the new row at 6,
                        // right after them. If the folder is not found in the flat list, neither
                        // list gets the row.
                        _viewModel.MacroListItems.Insert(i + _viewModel.MacroItems[_viewModel.SelectedFolder].Count + 1, listItem);
                        _viewModel.MacroItems[_viewModel.SelectedFolder].Add(listItem);
                        break;
                    }
                }

                _viewModel.SelectedFolder.ChildVisibility = Visibility.Visible;
                // The row is selected only after it is in MacroListItems and MacroItems, which
                // MacroItem_OnChoosed walks when a row becomes selected.
                listItem.IsSelected = true;

                if (_viewModel.Device is Device device)
                {
                    device.MacroItems.Add(macro);
                }
            }
        }
        /// <summary>
        /// Deletes the selected macro; without a selected macro and folder nothing happens.
        /// DeleteMacro gets the folder and macro names, and only when it returns true do the row
        /// and its model leave the lists and the device.
        /// </summary>
        private void MacroDelete_OnClick(ClickableImage sender)
        {
            if (_viewModel.SelectedMacro == null || _viewModel.SelectedFolder == null)
            {
                return;
            }

            if (_viewModel.DeleteMacro(_viewModel.SelectedFolder.Text, _viewModel.SelectedMacro.Text))
            {
                // The row object is removed from the folder's list and from the flat list.
                _viewModel.MacroItems[_viewModel.SelectedFolder].Remove(_viewModel.SelectedMacro);
                _viewModel.MacroListItems.Remove(_viewModel.SelectedMacro);

                if (_viewModel.Device is Device device)
                {
                    if (_viewModel.SelectedMacro.DataContext is MacroItem item)
                    {
                        device.MacroItems.Remove(item);
                    }
                }

                // Cleared last because the steps above read SelectedMacro; its recording stops.
                _viewModel.RecordStatus = RecordStatus.Stopping;
                _viewModel.SelectedMacro = null;
                _viewModel.MacroActionListItems = null;
            }
        }

        /// <summary>
        /// Copies the selected macro into a new macro in the selected folder. The new row is built
        /// and placed as in MacroNew_OnClick, but it is not selected. Each source step is rebuilt
        /// as a new MacroAction carrying Index, Value, Text, ActType, Key, ModifyKey and Delay, so
        /// editing a step in the copy leaves the source unchanged. The copy is then saved under its
        /// own name.
        /// </summary>
        private void MacroCopy_OnClick(ClickableImage sender)
        {
            if (_viewModel.SelectedMacro == null || _viewModel.SelectedFolder == null)
            {
                return;
            }

            MacroListItem sourceItem = _viewModel.SelectedMacro;

            MacroItem macro = _viewModel.NewMacro();

            if (macro != null)
            {
                var listItem = new MacroListItem
                {
                    FolderItem = _viewModel.SelectedFolder
                };
                listItem.SetBinding(VisibilityProperty, _viewModel.SelectedFolder.ChildVisibilityBinding);
                listItem.SetBinding(MacroListItem.TextProperty, new Binding()
                {
                    Source = macro,
                    Path = new PropertyPath("Text"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                });
                listItem.DataContext = macro;
                listItem.OnTextChanged -= MacroItem_OnTextChanged;
                listItem.OnTextChanged += MacroItem_OnTextChanged;
                listItem.OnSelected -= MacroItem_OnChoosed;
                listItem.OnSelected += MacroItem_OnChoosed;

                for (int i = 0; i < _viewModel.MacroListItems.Count; i++)
                {
                    if (_viewModel.MacroListItems[i].Equals(_viewModel.SelectedFolder))
                    {
                        _viewModel.MacroListItems.Insert(i + _viewModel.MacroItems[_viewModel.SelectedFolder].Count + 1, listItem);
                        _viewModel.MacroItems[_viewModel.SelectedFolder].Add(listItem);
                        break;
                    }
                }

                _viewModel.SelectedFolder.ChildVisibility = Visibility.Visible;

                if (_viewModel.Device is Device device)
                {
                    device.MacroItems.Add(macro);
                }

                if (sourceItem.DataContext is MacroItem item)
                {
                    // Steps are copied in the source order, so the copy plays the same sequence.
                    item.Value.ForEach(p =>
                    {
                        MacroAction newAct = new MacroAction(p.Index, p.Value, p.Text)
                        {
                            ActType = p.ActType,
                            Key = p.Key,
                            ModifyKey = p.ModifyKey,
                            Delay = p.Delay
                        };
                        macro.Value.Add(newAct);
                    });

                    // listItem.Text is bound to the new macro's Text, and it supplies the file
                    // name for this save.
                    _viewModel.SaveMacro(_viewModel.SelectedFolder.Text, listItem.Text, macro);
                }
            }
        }

        /// <summary>
        /// Writes the selected macro to a file picked in a save dialog that proposes the macro's
        /// name and the .macro extension. A cancelled dialog writes nothing, and a selected row
        /// whose DataContext is not a MacroItem exports nothing.
        /// </summary>
        private void Export_OnClick(ClickableImage sender)
        {
            if (_viewModel.SelectedMacro == null || _viewModel.SelectedFolder == null)
            {
                return;
            }

            var macro = _viewModel.SelectedMacro.DataContext as MacroItem;

            if (macro != null)
            {
                SaveFileDialog file = new SaveFileDialog();
                // The filter holds two label and pattern pairs: .macro files first, then all
                // files.
                file.Filter = "Macro文件 (*.macro)|*.macro|所有文件 (*.*)|*.*";
                file.FileName = macro.Text;
                file.DefaultExt = ".macro";
                if (file.ShowDialog() == true)
                {
                    _viewModel.ExportMacro(file.FileName, macro);
                }
            }
        }

        /// <summary>
        /// Reads a macro file chosen in an open dialog into the selected folder; nothing happens
        /// without a selected folder and device. A null result from ImportMacro brings up the
        /// device's invalid format notice and adds nothing. Otherwise the macro gets a row that is
        /// placed, shown, selected and added to the device as in MacroNew_OnClick.
        /// </summary>
        private void Import_OnClick(ClickableImage sender)
        {
            if (_viewModel.SelectedFolder == null || _viewModel.Device == null)
            {
                return;
            }

            OpenFileDialog file = new OpenFileDialog();
            file.Filter = "Macro文件 (*.macro)|*.macro|所有文件 (*.*)|*.*";
            file.DefaultExt = ".macro";
            if (file.ShowDialog() == true)
            {
                // The file is imported under the selected folder's name.
                MacroItem macro = _viewModel.ImportMacro(file.FileName, _viewModel.SelectedFolder.Text);
                if (macro == null)
                {
                    _viewModel.Device.PopupMessageNotify(new NotifyData { Title = LanguangeManager.Instance.GetString("Warning"), Content = LanguangeManager.Instance.GetString("Macro.Warning.InvalidFormat") });
                    return;
                }

                var listItem = new MacroListItem
                {
                    FolderItem = _viewModel.SelectedFolder
                };
                listItem.SetBinding(VisibilityProperty, _viewModel.SelectedFolder.ChildVisibilityBinding);
                listItem.SetBinding(MacroListItem.TextProperty, new Binding()
                {
                    Source = macro,
                    Path = new PropertyPath("Text"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                });
                listItem.DataContext = macro;
                listItem.OnTextChanged -= MacroItem_OnTextChanged;
                listItem.OnTextChanged += MacroItem_OnTextChanged;
                listItem.OnSelected -= MacroItem_OnChoosed;
                listItem.OnSelected += MacroItem_OnChoosed;

                for (int i = 0; i < _viewModel.MacroListItems.Count; i++)
                {
                    if (_viewModel.MacroListItems[i].Equals(_viewModel.SelectedFolder))
                    {
                        _viewModel.MacroListItems.Insert(i + _viewModel.MacroItems[_viewModel.SelectedFolder].Count + 1, listItem);
                        _viewModel.MacroItems[_viewModel.SelectedFolder].Add(listItem);
                        break;
                    }
                }

                _viewModel.SelectedFolder.ChildVisibility = Visibility.Visible;
                listItem.IsSelected = true;

                if (_viewModel.Device is Device device)
                {
                    device.MacroItems.Add(macro);
                }
            }
        }

        /// <summary>
        /// A macro without a folder cannot be renamed. The model text and file change only when
        /// ChangeMacroName succeeds, and its result is returned, so a failed rename is rolled back
        /// in the list.
        /// </summary>
        private bool MacroItem_OnTextChanged(MacroListItem macroItem, string oldValue)
        {
            if (macroItem.FolderItem == null)
            {
                return false;
            }

            if (macroItem.DataContext is MacroItem macro)
            {
                var isRenamed = _viewModel.ChangeMacroName(macro, macroItem.FolderItem.Text, oldValue, macroItem.Text);
                if (isRenamed)
                {
                    macro.Text = macroItem.Text;
                    _viewModel.SaveMacro(macroItem.FolderItem.Text, macroItem.Text, macro);
                }

                return isRenamed;
            }

            return false;
        }

        /// <summary>
        /// Toggles recording for the selected macro; without a selected macro nothing happens.
        /// _lastAction is reset on both start and stop, so when the list already has steps, the
        /// first auto delay of a session is measured from the click. Starting moves keyboard focus
        /// to the step list.
        /// </summary>
        private void RecordButton_OnClick(RecordButton sender)
        {
            if (_viewModel.SelectedMacro != null)
            {
                _lastAction = new TimeSpan(DateTime.Now.Ticks);
                _viewModel.RecordStatus = _viewModel.RecordStatus == RecordStatus.Recording ? RecordStatus.Stopping : RecordStatus.Recording;
                if (_viewModel.RecordStatus == RecordStatus.Recording)
                {
                    MacroActionList.Focus();
                }
            }
        }

        /// <summary>
        /// Runs when a step row changes selection, and acts only when the row became selected.
        /// Every other step in MacroActionListItems is deselected through its own IsSelected, and
        /// the row becomes SelectedAction, which the move, delete and insert handlers read.
        /// </summary>
        private void MacroAction_OnChoosed(ISelectableControl sender)
        {
            if (sender.IsSelected)
            {
                if (_viewModel.MacroActionListItems != null)
                {
                    if (sender is MacroListActionItem actionItem)
                    {
                        if (actionItem.DataContext is MacroAction macroAction)
                        {
                            foreach (var item in _viewModel.MacroActionListItems)
                            {
                                if (!macroAction.Equals(item))
                                {
                                    item.IsSelected = false;
                                }
                            }

                            _viewModel.SelectedAction = actionItem;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when a step row's delay is edited. It saves CurrMacro through its own Save
        /// method; with no current macro nothing is saved.
        /// </summary>
        private void MacroListActionItem_OnDelayChanged(MacroListActionItem sender, MacroAction act)
        {
            if (_viewModel.CurrMacro != null)
            {
                _viewModel.CurrMacro.Save();
            }
        }

        /// <summary>
        /// Moves a step in the displayed list and in the stored macro, which hold the steps in the
        /// same order, and saves the macro.
        /// </summary>
        private void MoveAction(int oldIndex, int newIndex)
        {
            // ObservableCollection.Move raises a single move notification for the displayed list.
            _viewModel.MacroActionListItems.Move(oldIndex, newIndex);
            // With no folder or macro selected, only the displayed list moves and nothing is
            // saved.
            if (_viewModel.SelectedFolder != null && _viewModel.SelectedMacro?.DataContext is MacroItem macroItem)
            {
                // The stored list is moved by a remove and an insert at the same indices. Example:
                // moving index 4 to 1 takes step 4 out and inserts it at 1, and steps 1 to 3 shift
                // down to 2 to 4.
                var act = macroItem.Value[oldIndex];
                macroItem.Value.RemoveAt(oldIndex);
                macroItem.Value.Insert(newIndex, act);
                _viewModel.SaveMacro(_viewModel.SelectedFolder.Text, _viewModel.SelectedMacro.Text, macroItem);
            }
        }

        /// <summary>
        /// Moves the selected step to the first position and scrolls the step view to its top. A
        /// step that is already first returns before the scroll. A selected step that is not in the
        /// list is not moved, but the view still scrolls.
        /// </summary>
        private void MacroActToTop_OnClick(ClickableImage sender)
        {
            if (_viewModel.MacroActionListItems != null && _viewModel.SelectedAction != null)
            {
                MacroAction droppedAct = _viewModel.SelectedAction.DataContext is MacroAction act ? act : null;

                if (droppedAct != null)
                {
                    if (_viewModel.MacroActionListItems.Contains(droppedAct))
                    {
                        var index = _viewModel.MacroActionListItems.IndexOf(droppedAct);
                        if (index <= 0)
                        {
                            return;
                        }

                        MoveAction(index, 0);
                    }

                    MacroActionScrollViewer.ScrollToTop();
                }
            }
        }

        /// <summary>
        /// Moves the selected step to the last position and scrolls to the bottom. Example: the
        /// step at index 2 of 6 steps moves to index 5.
        /// </summary>
        private void MacroActToBottom_OnClick(ClickableImage sender)
        {
            if (_viewModel.MacroActionListItems != null && _viewModel.SelectedAction != null)
            {
                MacroAction droppedAct = _viewModel.SelectedAction.DataContext is MacroAction act ? act : null;

                if (droppedAct != null)
                {
                    if (_viewModel.MacroActionListItems.Contains(droppedAct))
                    {
                        var index = _viewModel.MacroActionListItems.IndexOf(droppedAct);
                        if (index >= _viewModel.MacroActionListItems.Count)
                        {
                            return;
                        }

                        MoveAction(index, _viewModel.MacroActionListItems.Count - 1);
                    }

                    MacroActionScrollViewer.ScrollToBottom();
                }
            }
        }

        /// <summary>
        /// Swaps the selected step with the one above it; a step at index 0 stays where it is.
        /// </summary>
        private void MacroActMoveUp_Img_OnClick(ClickableImage sender)
        {
            if (_viewModel.MacroActionListItems != null && _viewModel.SelectedAction != null)
            {
                MacroAction droppedAct = _viewModel.SelectedAction.DataContext is MacroAction act ? act : null;

                if (droppedAct != null)
                {
                    if (_viewModel.MacroActionListItems.Contains(droppedAct))
                    {
                        var index = _viewModel.MacroActionListItems.IndexOf(droppedAct);
                        if (index <= 0)
                        {
                            return;
                        }
                        MoveAction(index, index - 1);
                    }
                }
            }
        }

        /// <summary>
        /// Swaps the selected step with the one below it; a step at index Count - 1 is already last
        /// and stays where it is.
        /// </summary>
        private void MacroActMoveDown_Img_OnClick(ClickableImage sender)
        {
            if (_viewModel.MacroActionListItems != null && _viewModel.SelectedAction != null)
            {
                MacroAction droppedAct = _viewModel.SelectedAction.DataContext is MacroAction act ? act : null;

                if (droppedAct != null)
                {
                    if (_viewModel.MacroActionListItems.Contains(droppedAct))
                    {
                        var index = _viewModel.MacroActionListItems.IndexOf(droppedAct);
                        if (index >= _viewModel.MacroActionListItems.Count - 1)
                        {
                            return;
                        }
                        MoveAction(index, index + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the selected step from the displayed list and, when the macro's Value list holds
        /// it, from that list too, then saves the macro.
        /// </summary>
        private void MacroActDeleteAction_Img_OnClick(ClickableImage sender)
        {
            if (_viewModel.MacroActionListItems != null && _viewModel.SelectedAction != null)
            {
                MacroAction droppedAct = _viewModel.SelectedAction.DataContext is MacroAction act ? act : null;

                if (droppedAct != null)
                {
                    if (_viewModel.MacroActionListItems.Contains(droppedAct))
                    {
                        _viewModel.MacroActionListItems.Remove(droppedAct);

                        if (_viewModel.SelectedFolder != null && _viewModel.SelectedMacro != null)
                        {
                            if (_viewModel.SelectedMacro.DataContext is MacroItem macroItem)
                            {
                                if (macroItem.Value.Contains(droppedAct))
                                {
                                    macroItem.Value.Remove(droppedAct);
                                    _viewModel.SaveMacro(_viewModel.SelectedFolder.Text, _viewModel.SelectedMacro.Text, macroItem);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears every step of the selected macro; a null or empty list does nothing.
        /// </summary>
        private void MacroActDeleteAll_Img_OnClick(ClickableImage sender)
        {
            if (_viewModel.MacroActionListItems != null)
            {
                if (_viewModel.MacroActionListItems.Count > 0)
                {
                    // The displayed list is cleared first; the macro's Value list is cleared and
                    // saved only while a folder and a macro are selected.
                    _viewModel.MacroActionListItems.Clear();

                    if (_viewModel.SelectedFolder != null && _viewModel.SelectedMacro != null)
                    {
                        if (_viewModel.SelectedMacro.DataContext is MacroItem macroItem)
                        {
                            macroItem.Value.Clear();
                            _viewModel.SaveMacro(_viewModel.SelectedFolder.Text, _viewModel.SelectedMacro.Text, macroItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts the step set up in the event panel. The keyboard, mouse and delay radios are
        /// checked one after another, and each one that is checked inserts its step. The position
        /// is just after the selected step, or the end of the list when nothing is selected or the
        /// selection is not in the list, and Before moves it back by one. Example: a selected step
        /// at 2 gives index 3, or 2 with Before, so the new step lands just before the selected
        /// one. With Before and no selection, the step goes in front of the last step.
        /// </summary>
        private void EventInsert_OnClick(CustomButton sender)
        {
            if (KeyboardEvent.IsChecked.HasValue)
            {
                if (KeyboardEvent.IsChecked.Value)
                {
                    // HidKey.key_none means no key was chosen, so nothing is inserted.
                    if (KeyInput.Key != HidKey.key_none)
                    {
                        // A key event is a press followed directly by a release of the same key,
                        // and both get the same encoded delay.
                        var act = _viewModel.NewMacroAction(MacroActionType.Keyboard, MacroKeyActType.Press, KeyInput.Key, "");
                        var releaseAct = _viewModel.NewMacroAction(MacroActionType.Keyboard, MacroKeyActType.Release, KeyInput.Key, "");

                        if (_viewModel.MacroActionListItems != null && act != null && releaseAct != null
                            && _viewModel.SelectedFolder != null && _viewModel.SelectedMacro != null)
                        {
                            if (_viewModel.SelectedMacro.DataContext is MacroItem macroItem)
                            {
                                var index = 0;
                                if (_viewModel.SelectedAction != null)
                                {
                                    if (_viewModel.SelectedAction.DataContext is MacroAction droppedAct)
                                    {
                                        // Just after the selected step, or the end of the list
                                        // when that step is no longer in it.
                                        index = _viewModel.MacroActionListItems.Contains(droppedAct) ? _viewModel.MacroActionListItems.IndexOf(droppedAct) + 1 : _viewModel.MacroActionListItems.Count;
                                    }
                                    else
                                    {
                                        index = _viewModel.MacroActionListItems.Count;
                                    }
                                }
                                else
                                {
                                    index = _viewModel.MacroActionListItems.Count;
                                }

                                // The index is 0 only when the list is empty, and then Before and
                                // After give the same position.
                                if (index > 0 && InsertEventComboBox.SelectedIndex == 1)
                                {
                                    index -= 1;
                                }

                                _viewModel.MacroActionListItems.Insert(index, act);
                                _viewModel.MacroActionListItems.Insert(index + 1, releaseAct);

                                // This is the same encoding as in recording: DelayValue 40 gives
                                // 4, and values above 1270 give 127.
                                act.Delay = _viewModel.DelayValue > 1270 ? 127 : _viewModel.DelayValue / 10;
                                releaseAct.Delay = _viewModel.DelayValue > 1270 ? 127 : _viewModel.DelayValue / 10;
                                // The same indices as in the displayed list keep the two lists in
                                // step.
                                macroItem.Value.Insert(index, act);
                                macroItem.Value.Insert(index + 1, releaseAct);

                                _viewModel.SaveMacro(_viewModel.SelectedFolder.Text, _viewModel.SelectedMacro.Text, macroItem);
                            }
                        }
                    }
                }
            }

            if (MouseEvent.IsChecked.HasValue)
            {
                if (MouseEvent.IsChecked.Value)
                {
                    // The press key comes from MouseButtonToHidKey applied to the input box's
                    // button code, including the tilt codes 7 and 8 set by HwndHook.
                    var act = _viewModel.NewMacroAction(MacroActionType.Mouse, MacroKeyActType.Press, HidKeyMap.MouseButtonToHidKey(MouseInput.MouseButton), "");
                    MacroAction releaseAct = null;
                    // The click buttons 0 to 4 get a press and a release. The wheel (5, 6) and the
                    // tilt codes 7 and 8 get a press only.
                    if (MouseInput.MouseButton < 5)
                    {
                        releaseAct = _viewModel.NewMacroAction(MacroActionType.Mouse, MacroKeyActType.Release, HidKeyMap.MouseButtonToHidKey(MouseInput.MouseButton), "");
                    }

                    // Only the press is required here; the release step is optional.
                    if (_viewModel.MacroActionListItems != null && act != null && _viewModel.SelectedFolder != null && _viewModel.SelectedMacro != null)
                    {
                        if (_viewModel.SelectedMacro.DataContext is MacroItem macroItem)
                        {
                            int index = 0;

                            if (_viewModel.SelectedAction != null)
                            {
                                if (_viewModel.SelectedAction.DataContext is MacroAction droppedAct)
                                {
                                    index = _viewModel.MacroActionListItems.Contains(droppedAct) ? _viewModel.MacroActionListItems.IndexOf(droppedAct) + 1 : _viewModel.MacroActionListItems.Count;
                                }
                                else
                                {
                                    index = _viewModel.MacroActionListItems.Count;
                                }
                            }
                            else
                            {
                                index = _viewModel.MacroActionListItems.Count;
                            }

                            if (index > 0 && InsertEventComboBox.SelectedIndex == 1)
                            {
                                index -= 1;
                            }

                            _viewModel.MacroActionListItems.Insert(index, act);
                            act.Delay = _viewModel.DelayValue > 1270 ? 127 : _viewModel.DelayValue / 10;
                            macroItem.Value.Insert(index, act);

                            // The release goes directly after the press; wheel and tilt codes have
                            // none.
                            if (releaseAct != null)
                            {
                                _viewModel.MacroActionListItems.Insert(index + 1, releaseAct);
                                releaseAct.Delay = _viewModel.DelayValue > 1270 ? 127 : _viewModel.DelayValue / 10;
                                macroItem.Value.Insert(index + 1, releaseAct);
                            }

                            _viewModel.SaveMacro(_viewModel.SelectedFolder.Text, _viewModel.SelectedMacro.Text, macroItem);
                        }
                    }
                }
            }

            if (DelayEvent.IsChecked.HasValue)
            {
                if (DelayEvent.IsChecked.Value)
                {
                    if (_viewModel.MacroActionListItems != null && _viewModel.SelectedFolder != null && _viewModel.SelectedMacro != null)
                    {
                        if (_viewModel.SelectedMacro.DataContext is MacroItem macroItem)
                        {
                            // Unlike key and mouse steps, no encoded Delay is set here. The step's
                            // value is DelayInsert, which DelayInsert_TextChanged limits to 1 to
                            // 25500.
                            var act = _viewModel.NewMacroAction(MacroActionType.Delay, _viewModel.DelayInsert, "");
                            var index = 0;
                            if (_viewModel.SelectedAction != null)
                            {
                                if (_viewModel.SelectedAction.DataContext is MacroAction droppedAct)
                                {
                                    index = _viewModel.MacroActionListItems.Contains(droppedAct) ? _viewModel.MacroActionListItems.IndexOf(droppedAct) + 1 : _viewModel.MacroActionListItems.Count;
                                }
                                else
                                {
                                    index = _viewModel.MacroActionListItems.Count;
                                }
                            }
                            else
                            {
                                index = _viewModel.MacroActionListItems.Count;
                            }

                            if (index > 0 && InsertEventComboBox.SelectedIndex == 1)
                            {
                                index -= 1;
                            }

                            _viewModel.MacroActionListItems.Insert(index, act);
                            macroItem.Value.Insert(index, act);
                            _viewModel.SaveMacro(_viewModel.SelectedFolder.Text, _viewModel.SelectedMacro.Text, macroItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loop count box. The text must parse as a byte, 0 to 255, and 0 is raised to 1, so counts
        /// run from 1 to 255. Text that does not parse, such as "300", "-1" or an empty box, puts
        /// the current LoopCount back into the box. Text equal to the current count is ignored, so
        /// the put-back text does not trigger a second update. With no current macro nothing
        /// happens.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                if (_viewModel.CurrMacro != null)
                {
                    if (textBox.Text != _viewModel.CurrMacro.LoopCount.ToString())
                    {

                        if (byte.TryParse(textBox.Text, out var num))
                        {
                            if (num < 1)
                            {
                                num = 1;
                            }

                            if (num > 255)
                            {
                                num = 255;
                            }

                            _viewModel.CurrMacro.LoopCount = num;
                        }
                        else
                        {
                            // SetCurrentValue changes the shown text without replacing any binding
                            // set on the box's Text.
                            textBox.SetCurrentValue(TextBox.TextProperty, _viewModel.CurrMacro.LoopCount.ToString());
                        }
                    }
                }
            }

            // Marking the routed TextChanged event handled stops it from bubbling to parent
            // elements.
            e.Handled = true;
        }

        /// <summary>
        /// Insert delay box. Any integer is clamped to 1 to 25500, so 0 becomes 1 and 30000 becomes
        /// 25500. Text that does not parse puts the current DelayInsert back. Text equal to the
        /// current value is ignored.
        /// </summary>
        private void DelayInsert_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                if (textBox.Text != _viewModel.DelayInsert.ToString())
                {
                    if (Int32.TryParse(textBox.Text, out var num))
                    {
                        if (num < 1)
                        {
                            num = 1;
                        }

                        if (num > 25500)
                        {
                            num = 25500;
                        }

                        _viewModel.DelayInsert = num;
                    }
                    else
                    {
                        textBox.Text = _viewModel.DelayInsert.ToString();
                    }
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Delay value box. Integers are clamped to 1 to 127, so 500 becomes 127 and 0 becomes 1,
        /// and text that does not parse puts the current DelayValue back. This is the value that
        /// key and mouse steps store in tens.
        /// </summary>
        private void DelayValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                if (textBox.Text != _viewModel.DelayValue.ToString())
                {
                    if (Int32.TryParse(textBox.Text, out var num))
                    {
                        if (num < 1)
                        {
                            num = 1;
                        }

                        if (num > 127)
                        {
                            num = 127;
                        }

                        _viewModel.DelayValue = num;
                    }
                    else
                    {
                        textBox.Text = _viewModel.DelayValue.ToString();
                    }
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Maps the checked radio's Tag to the current macro's LoopType: "LoopCount",
        /// "LoopToPressAgain" or "LoopToRelease". Any other tag leaves LoopType unchanged, and with
        /// no current macro nothing happens.
        /// </summary>
        private void MacroLoop_Checked(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton rb)
            {
                if (_viewModel.CurrMacro != null)
                {
                    string tag = rb.Tag.ToString();
                    if (tag != null)
                    {
                        if (tag == "LoopCount")
                        {
                            _viewModel.CurrMacro.LoopType = LoopType.LoopCount;
                        }
                        else if (tag == "LoopToPressAgain")
                        {
                            _viewModel.CurrMacro.LoopType = LoopType.LoopToPressAgain;
                        }
                        else if (tag == "LoopToRelease")
                        {
                            _viewModel.CurrMacro.LoopType = LoopType.LoopToRelease;
                        }
                    }
                }
            }
        }
    }
}
