/*
 * A WPF page for assigning functions to the buttons of a mouse, shown as a clickable diagram. The
 * constructor resolves the view model from the service container, hands it the device and makes it
 * the DataContext. Initialization then maps each named button label to a view-model item constant
 * in MouseKeys and hooks their selection events. Key selection is kept to one key: choosing a key
 * clears the others and records it as SelectedKey, while loading, changing a radio or clicking
 * empty background clears every key. Diagram shapes pass hover and click on to the label named in
 * their Tag, and menu clicks swap in that entry's function list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using CommunityToolkit.Mvvm.DependencyInjection;
using obrenix.allinone.common.Enum;
using obrenix.allinone.controls;
using obrenix.allinone.devices.MOJO7.ViewModel;
using obrenix.allinone.interfaces;
using obrenix.allinone.interfaces.Controls;
using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.interfaces.View;
using obrenix.allinone.interfaces.ViewModel;
using obrenix.allinone.model;

namespace obrenix.allinone.devices.MOJO7.View
{
    public partial class KeyAssignPageView : Page, IPageView
    {
        private KeyAssignPageViewModel _viewModel;

        public IViewModel ViewModel => _viewModel;

        public KeyAssignPageView(IDevice device)
        {
            InitializeComponent();
            // GetRequiredService throws if KeyAssignPageViewModel is not registered. Any XAML
            // event that fires inside InitializeComponent runs before this line, while _viewModel
            // is still null.
            _viewModel = Ioc.Default.GetRequiredService<KeyAssignPageViewModel>();
            _viewModel.Device = device;
            DataContext = _viewModel;
            Loaded += KeyAssignPageView_Loaded;
            // Passing handledEventsToo as true makes OnMouseDown run even when a child control has
            // already marked the mouse-down as handled.
            this.AddHandler(MouseDownEvent, new MouseButtonEventHandler(OnMouseDown), handledEventsToo: true);
        }

        private void KeyAssignPageView_Loaded(object sender, RoutedEventArgs e)
        {
            UnselectKey();
        }

        public IPageView Initialization()
        {
            // The view model initializes first. MouseKeys is filled only after this call, and only
            // if the view model exposes the collection.
            _viewModel.Initialization();

            if (_viewModel.MouseKeys != null)
            {
                // Each entry pairs a label control from the XAML with the view-model constant for
                // that button. The controls are the keys, which lets selection handlers match them
                // against the sender.
                _viewModel.MouseKeys.Add(LeftClick, KeyAssignPageViewModel.LEFT_CLICK_ITEM);
                _viewModel.MouseKeys.Add(RightClick, KeyAssignPageViewModel.RIGHT_CLICK_ITEM);
                _viewModel.MouseKeys.Add(LeftActive, KeyAssignPageViewModel.LEFT_ACTIVE_ITEM);
                _viewModel.MouseKeys.Add(RightActive, KeyAssignPageViewModel.RIGHT_ACTIVE_ITEM);
                _viewModel.MouseKeys.Add(WheelClick, KeyAssignPageViewModel.WHEEL_CLICK_ITEM);
                _viewModel.MouseKeys.Add(WheelUp, KeyAssignPageViewModel.WHEEL_UP_ITEM);
                _viewModel.MouseKeys.Add(WheelDown, KeyAssignPageViewModel.WHEEL_DOWN_ITEM);
                _viewModel.MouseKeys.Add(WheelLeft, KeyAssignPageViewModel.WHEEL_LEFT_ITEM);
                _viewModel.MouseKeys.Add(WheelRight, KeyAssignPageViewModel.WHEEL_RIGHT_ITEM);
                _viewModel.MouseKeys.Add(ForwardClick, KeyAssignPageViewModel.FORWARD_CLICK_ITEM);
                _viewModel.MouseKeys.Add(BackwardClick, KeyAssignPageViewModel.BACKWARD_CLICK_ITEM);
                _viewModel.MouseKeys.Add(AccurateClick, KeyAssignPageViewModel.ACCURATE_CLICK_ITEM);
                _viewModel.MouseKeys.Add(DpiLoop, KeyAssignPageViewModel.DPI_LOOP_ITEM);
                _viewModel.MouseKeys.Add(Button1, KeyAssignPageViewModel.BUTTON_1_ITEM);
                _viewModel.MouseKeys.Add(Button2, KeyAssignPageViewModel.BUTTON_2_ITEM);
                _viewModel.MouseKeys.Add(Button3, KeyAssignPageViewModel.BUTTON_3_ITEM);
                _viewModel.MouseKeys.Add(Button4, KeyAssignPageViewModel.BUTTON_4_ITEM);
                _viewModel.MouseKeys.Add(Button5, KeyAssignPageViewModel.BUTTON_5_ITEM);
                _viewModel.MouseKeys.Add(Button6, KeyAssignPageViewModel.BUTTON_6_ITEM);
                _viewModel.MouseKeys.Add(Button7, KeyAssignPageViewModel.BUTTON_7_ITEM);
                _viewModel.MouseKeys.Add(SwitchProfile, KeyAssignPageViewModel.SWITCH_PROFILE_ITEM);

                foreach (var item in _viewModel.MouseKeys)
                {
                    // Removing the handler before adding it keeps one subscription per control,
                    // even when Initialization is called again on the same controls.
                    item.Key.OnSelected -= MouseKey_OnChoosed;
                    item.Key.OnSelected += MouseKey_OnChoosed;
                }
            }
            // Returns the page itself, so a caller can initialize and show it in one expression.
            return this;
        }

        private void KeyAssignMenuItem_OnClick(obrenix.allinone.controls.KeyAssignControls.KeyAssignMenuItem sender)
        {
            if (_viewModel.MenuItems != null)
            {
                // The clicked control's DataContext must be the model-side KeyAssignMenuItem,
                // which differs from the control type of the same name. Any other DataContext
                // ignores the click.
                if (sender.DataContext is KeyAssignMenuItem k)
                {
                    foreach (var item in _viewModel.MenuItems)
                    {
                        if (item.Equals(k) == false)
                        {
                            item.IsSelected = false;
                        }
                    }
                    // Every other menu entry has been cleared above, so exactly one entry is left
                    // marked as selected.
                    k.IsSelected = true;
                    k.Select();

                    // The column is emptied first. If GetFunctionList returns null or something
                    // that is not a UIElement, the column stays empty.
                    FunctionList.Children.Clear();
                    IKeyAssignFunctionList? list = _viewModel.GetFunctionList(k.Index);
                    if (list != null && list is UIElement element)
                    {
                        FunctionList.Children.Add(element);
                    }
                }
            }
        }

        private void MouseKey_OnChoosed(ISelectableControl sender)
        {
            // Events whose sender is not selected are ignored. Only a newly selected key clears
            // the others and becomes SelectedKey.
            if (sender.IsSelected)
            {
                if (_viewModel.MouseKeys != null)
                {
                    foreach (var keypair in _viewModel.MouseKeys)
                    {
                        if (keypair.Key.Equals(sender) == false)
                        {
                            keypair.Key.IsSelected = false;
                        }
                    }
                    _viewModel.SelectedKey = sender;
                }
            }
        }
        
        private async void Save_OnClick(CustomButton sender)
        {
            // The handler is async void, so an exception thrown by Save is raised on the UI
            // dispatcher rather than returned to a caller.
            await _viewModel.Save();
        }
        
        private void Cancel_OnClick(CustomButton sender)
        {
            _viewModel.CancelAction();
        }
        
        private void Shape_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Shape shape)
            {
                // The shape's Tag holds the x:Name of its label. FindName looks that name up in
                // the page's name scope, and a missing name or a non-SelectableText element is
                // skipped.
                var tag = shape.Tag as string;
                if (tag != null)
                {
                    if (FindName(tag) is SelectableText item)
                    {
                        item.SetHover(true);
                    }
                }
            }
        }
        
        private void Shape_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Shape shape)
            {
                var tag = shape.Tag as string;
                if (tag != null)
                {
                    if (FindName(tag) is SelectableText item)
                    {
                        item.SetHover(false);
                    }
                }
            }
        }

        private void Shape_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Shape shape)
            {
                var tag = shape.Tag as string;
                if (tag != null)
                {
                    if (FindName(tag) is SelectableText item)
                    {
                        // Disabled labels ignore clicks on their shape. An enabled one is only set
                        // to selected here and never deselected, so clicking it again leaves it
                        // selected.
                        if (item.IsEnabled == true)
                        {
                            item.IsSelected = true;
                        }
                    }
                }
            }
        }

        private void Radio_Checked(object sender, RoutedEventArgs e)
        {
            // Changing view side or key layer drops the key selection, so no key stays selected
            // across a view change. The layer radios choose the layer the assignments go to.
            UnselectKey();
            // The null check covers a Checked event raised during InitializeComponent, before the
            // view model is assigned. Radios other than NormalRadio and FnRadio only clear the
            // selection.
            if (_viewModel != null && (sender == NormalRadio || sender == FnRadio))
            {
                _viewModel.Layout = sender == FnRadio ? LayoutType.Fn : LayoutType.Normal;
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only clicks on bare background (the scroll area, a grid or the canvas) clear the
            // selection. Clicks on diagram shapes or labels reach here as other source types and
            // leave it alone, and so do clicks in the function column, whose controls are drawn
            // on grids too.
            if ((e.OriginalSource is ScrollViewer || e.OriginalSource is Grid || e.OriginalSource is Canvas)
                && !FunctionColumn.IsAncestorOf((DependencyObject)e.OriginalSource))
            {
                UnselectKey();
            }
        }

        private void UnselectKey()
        {
            // The same guards let this run before the view model exists or before Initialization
            // has filled MouseKeys. In that case nothing changes.
            if (_viewModel != null && _viewModel.MouseKeys != null)
            {
                foreach (var keypair in _viewModel.MouseKeys)
                {
                    keypair.Key.IsSelected = false;
                }
                _viewModel.SelectedKey = null;
            }
        }
    }
}
