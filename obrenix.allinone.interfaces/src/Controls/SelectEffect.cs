/*
 * Extends hover handling so that a selected control keeps its selected colour when the pointer or
 * touch leaves it, and declares the delegate types that ISelectableControl's events use.
 */
using obrenix.allinone.interfaces.Controls;
using System.Windows.Input;

namespace obrenix.allinone.interfaces.controls
{
    public class SelectEffect : HoverEffect
    {
        public delegate void SelectEffectSelectedHandler(ISelectableControl sender);
        public delegate void SelectEffectOnClickHandler(ISelectableControl sender);

        public override void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // The base call runs first and sets DefaultTextColor; the next step then overwrites
            // that colour, so this order matters.
            base.OnMouseLeave(sender, e);
            if (sender is ISelectableControl control)
            {
                control.TextColor = control.IsSelected ? control.SelectedTextColor : control.DefaultTextColor; 
            }
        }

        public override void OnTouchLeave(object sender, TouchEventArgs e)
        {
            base.OnTouchLeave(sender, e);
            if (sender is ISelectableControl control)
            {
                control.TextColor = control.IsSelected ? control.SelectedTextColor : control.DefaultTextColor;
            }
        }
    }
}
