/*
 * Selects a Border on a left-button release while it is enabled. IsSelected raises OnSelected only
 * on an actual change, while OnClick follows every enabled release.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace obrenix.allinone.controls
{
    /// <summary>
    /// A Border that becomes selected when clicked; OnSelected follows every change of IsSelected.
    /// </summary>
    public class SelectEffectBorder : Border
    {
        private bool _isSelected;

        public delegate void SelectEffectBorderHandler(SelectEffectBorder sender);

        public event SelectEffectBorderHandler? OnSelected;

        public event SelectEffectBorderHandler? OnClick;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // So clicking an already selected border raises only OnClick, and setting false
                // from code raises OnSelected too.
                if (_isSelected == value) return;
                _isSelected = value;
                OnSelected?.Invoke(this);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!IsEnabled) return;
            IsSelected = true;
            OnClick?.Invoke(this);
        }
    }
}
