/*
 * Event handlers that switch a hoverable control's text brush and hover flag as a mouse or a touch
 * enters or leaves it; the mouse and touch handlers do identical work. Senders that do not
 * implement IHoverableControl are ignored, and the handlers are virtual so subclasses can change
 * the leave behaviour.
 */
using System.Windows.Input;

namespace obrenix.allinone.interfaces.Controls
{
    public class HoverEffect
    {
        public virtual void OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is IHoverableControl control)
            {
                control.TextColor = control.HoverTextColor;
                control.IsHover = true;
            }
        }

        /// <summary>
        /// Leaving always restores DefaultTextColor; SelectEffect overrides this to keep a selected
        /// control's colour.
        /// </summary>
        public virtual void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is IHoverableControl control)
            {
                control.TextColor = control.DefaultTextColor;
                control.IsHover = false;
            }
        }

        public virtual void OnTouchEnter(object sender, TouchEventArgs e)
        {
            if (sender is IHoverableControl control)
            {
                control.TextColor = control.HoverTextColor;
                control.IsHover = true;
            }
        }

        public virtual void OnTouchLeave(object sender, TouchEventArgs e)
        {
            if (sender is IHoverableControl control)
            {
                control.TextColor = control.DefaultTextColor;
                control.IsHover = false;
            }
        }
    }
}
