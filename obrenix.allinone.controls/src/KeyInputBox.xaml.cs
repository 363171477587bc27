/*
 * Field that records a single key. Clicking or tapping toggles a selected state, and while it is
 * selected a system-wide keyboard hook maps each pressed key's code to a HidKey, stores it in Key
 * and shows its name. Select and UnSelect are the only places that attach or detach the hook
 * handler and swap the border brush, and losing focus unselects. Keys routed through WPF to the
 * control are marked handled.
 */
using obrenix.allinone.common;
using obrenix.allinone.common.Enum;
using obrenix.allinone.common.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WindowsHookEx;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace obrenix.allinone.controls
{
    public partial class KeyInputBox : UserControl
    {
        public static readonly DependencyProperty KeyProperty = DependencyProperty.Register(nameof(Key), typeof(HidKey), typeof(KeyInputBox), new PropertyMetadata(HidKey.key_none));
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(KeyInputBox), new PropertyMetadata(false));
        public static readonly DependencyProperty UnSelectBorderBrushProperty = DependencyProperty.Register(nameof(UnSelectBorderBrush), typeof(SolidColorBrush), typeof(KeyInputBox), new PropertyMetadata());
        public static readonly DependencyProperty SelectBorderBrushProperty = DependencyProperty.Register(nameof(SelectBorderBrush), typeof(SolidColorBrush), typeof(KeyInputBox), new PropertyMetadata());
        /// <summary>
        /// Created once per instance in the constructor; the handler is attached to it only between
        /// Select and UnSelect.
        /// </summary>
        private IKeyboardMouseEvents _globalHook;

        public KeyInputBox()
        {
            InitializeComponent();
            Focusable = true;
            _globalHook = Hook.GlobalEvents();
        }

        public HidKey Key
        {
            get { return (HidKey)GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public SolidColorBrush UnSelectBorderBrush
        {
            get { return (SolidColorBrush)GetValue(UnSelectBorderBrushProperty); }
            set { SetValue(UnSelectBorderBrushProperty, value); }
        }

        public SolidColorBrush SelectBorderBrush
        {
            get { return (SolidColorBrush)GetValue(SelectBorderBrushProperty); }
            set { SetValue(SelectBorderBrushProperty, value); }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // A finger's tap is taken by OnTouchUp; the mouse release it is promoted to is skipped.
            if (e.StylusDevice?.TabletDevice.Type == TabletDeviceType.Touch) return;
            if (!IsSelected)
            {
                Select();
            }
            else
            {
                UnSelect();
            }
        }

        protected override void OnTouchUp(TouchEventArgs e)
        {
            base.OnTouchUp(e);
            if (!IsSelected)
            {
                Select();
            }
            else
            {
                UnSelect();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Marks every key routed to this control as handled, so parent elements' KeyDown
            // handlers never see it. The recorded key comes from the global hook, not from this
            // event.
            e.Handled = true;
        }

        private void GlobalHook_KeyDown(object sender, WindowsHookEx.KeyEventArgs e)
        {
            if (IsSelected)
            {
                // The cast keeps only the low eight bits of the key code before it is mapped.
                Key = HidKeyMap.VirtualKeyToHidKey((byte)e.KeyCode);
                KeyValue.Text = EnumUtility.GetName(Key);
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            if (IsSelected)
            {
                UnSelect();
            }
        }

        public void Select()
        {
            // The guard keeps the hook subscription to a single handler, and UnSelect's matching
            // guard keeps += and -= balanced. Setting IsSelected directly bypasses both: the hook
            // and border stay as they were, and the next matching Select or UnSelect call becomes
            // a no-op.
            if (!IsSelected)
            {
                IsSelected = true;
                // Focus is taken so that clicking or tabbing elsewhere fires OnLostFocus, which
                // unselects and stops recording.
                Keyboard.Focus(this);
                KeyValueSelector.BorderBrush = SelectBorderBrush;
                _globalHook.KeyDown += GlobalHook_KeyDown;
            }
        }

        public void UnSelect()
        {
            if (IsSelected)
            {
                IsSelected = false;
                KeyValueSelector.BorderBrush = UnSelectBorderBrush;
                _globalHook.KeyDown -= GlobalHook_KeyDown;
            }
        }
    }
}
