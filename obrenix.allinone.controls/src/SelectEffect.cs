namespace obrenix.allinone.controls
{
    /// <summary>
    /// The select effect of a control drawn on a SelectEffectBorder: passes on the border's
    /// selection and clicks.
    /// </summary>
    public class SelectEffect : interfaces.controls.SelectEffect
    {
        public SelectEffect(SelectEffectBorder border)
        {
            border.OnSelected += sender => OnSelected?.Invoke(sender);
            border.OnClick += sender => OnClick?.Invoke(sender);
        }

        public event SelectEffectBorder.SelectEffectBorderHandler? OnSelected;

        public event SelectEffectBorder.SelectEffectBorderHandler? OnClick;
    }
}
