/*
 * Contracts for controls driven by HoverEffect and SelectEffect: hover state and text brushes,
 * with ISelectableControl adding selection state, a selected brush and events typed by
 * SelectEffect's delegates.
 */
using System.Windows.Media;

namespace obrenix.allinone.interfaces
{
    public interface IHoverableControl
    {
        bool IsHover { get; set; }
        object DataContext { get; set; }
        string Text { get; set; }
        SolidColorBrush TextColor { get; set; }
        SolidColorBrush DefaultTextColor { get; set; }
        SolidColorBrush HoverTextColor { get; set; }
        void SetHover(bool flag);
    }

    public interface ISelectableControl : IHoverableControl
    {
        bool IsSelected { get; set; }
        SolidColorBrush SelectedTextColor { get; set; }
        event controls.SelectEffect.SelectEffectSelectedHandler OnSelected;
        event controls.SelectEffect.SelectEffectOnClickHandler OnClick;
    }
}
