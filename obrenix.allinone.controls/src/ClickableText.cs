/*
 * A TextBlock that acts as a text button. A left press or touch down sets IsPressing and raises
 * OnPressing with true, and the release clears it and raises OnPressing with false. A mouse
 * release raises OnClick only if IsPressing was set, while a touch release raises it every time.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace obrenix.allinone.controls
{
    public class ClickableText : TextBlock
    {
        public delegate void ClickableTextOnPressStatusChangedHandler(ClickableText sender, bool isPressing);
        public delegate void ClickableTextOnClickHandler(ClickableText sender);

        private const int EFFECT_THICKNESS = 2;

        private static Thickness DEFAULT_MARGIN_THICKNESS = new Thickness(0);
        private static Thickness PRESSING_MARGIN_THICKNESS = new Thickness(EFFECT_THICKNESS);

        private double _width;
        private double _height;

        public static readonly DependencyProperty IsPressingProperty = DependencyProperty.Register(
            nameof(IsPressing),
            typeof(bool),
            typeof(ClickableText),
            new PropertyMetadata(false)
        );

        /// <summary>
        /// Setting this raises no event; OnPressing is raised by the input handlers after they
        /// write it.
        /// </summary>
        public bool IsPressing
        {
            set
            {
                this.SetValue(IsPressingProperty, value);
            }
            get => ((bool)GetValue(IsPressingProperty));
        }

        public event ClickableTextOnPressStatusChangedHandler? OnPressing;
        public event ClickableTextOnClickHandler? OnClick;

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.IsPressing = true;
            this.OnPressing?.Invoke(this, true);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // OnClick runs before the press is cleared, so its handlers still see IsPressing as
            // true; a release with no press on the text is no click. A press stays set after the
            // pointer leaves and is cleared only by a release over the text.
            if (this.IsPressing)
            {
                this.OnClick?.Invoke(this);
            }
            this.IsPressing = false;
            this.OnPressing?.Invoke(this, false);
        }

        protected override void OnTouchDown(TouchEventArgs e)
        {
            base.OnTouchDown(e);
            this.IsPressing = true;
            this.OnPressing?.Invoke(this, true);
        }

        protected override void OnTouchUp(TouchEventArgs e)
        {
            base.OnTouchUp(e);
            // OnClick is raised before the press is cleared and without the IsPressing check that
            // the mouse release uses. So a touch lifted over the text counts as a click even if it
            // went down elsewhere.
            this.OnClick?.Invoke(this);
            this.IsPressing = false;
            this.OnPressing?.Invoke(this, false);
        }
    }
}
