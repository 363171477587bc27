/*
 * Turns left-button presses on a Grid into click events. A press sets a flag, a release while the
 * flag is set counts as a click, and leaving the grid clears the flag without a click. Each change
 * of the flag goes through SetPressing, which dims the grid while pressed if EffectEnable is on
 * and raises OnPressStatusChanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace obrenix.allinone.controls
{
    /// <summary>
    /// A Grid that reports presses and clicks; while EffectEnable it dims when pressed.
    /// </summary>
    public class ClickEffectGrid : Grid
    {
        private bool _isPressing;

        public ClickEffectGrid()
        {
            // WPF doesn't hit-test a null Background, so empty parts of the grid would miss
            // presses; ??= only fills in a background when none is set.
            Background ??= System.Windows.Media.Brushes.Transparent;
        }

        public static readonly DependencyProperty EffectEnableProperty = DependencyProperty.Register("EffectEnable",
            typeof(bool), typeof(ClickEffectGrid), new PropertyMetadata(true));

        public bool EffectEnable
        {
            get => (bool)GetValue(EffectEnableProperty);
            set => SetValue(EffectEnableProperty, value);
        }

        public delegate void ClickEffectGridOnClickHandler(ClickEffectGrid sender);

        public delegate void ClickEffectGridPressStatusChangedHandler(ClickEffectGrid sender, bool isPressing);

        public event ClickEffectGridOnClickHandler? OnClick;

        public event ClickEffectGridPressStatusChangedHandler? OnPressStatusChanged;

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            SetPressing(true);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // A release counts only if the press began here and the pointer hasn't left since;
            // OnPressStatusChanged fires before OnClick.
            if (_isPressing)
            {
                SetPressing(false);
                OnClick?.Invoke(this);
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (_isPressing)
            {
                SetPressing(false);
            }
        }

        private void SetPressing(bool isPressing)
        {
            _isPressing = isPressing;
            // With the effect off, the opacity is left alone, but the event below still fires.
            if (EffectEnable)
            {
                Opacity = isPressing ? 0.7 : 1;
            }
            OnPressStatusChanged?.Invoke(this, isPressing);
        }
    }
}
