/*
 * Extends hover text with a selected state that a press sets and that overrides the hover
 * coloring. A left mouse button or touch press selects the text when the control is enabled, and
 * the matching release raises OnClick. Nothing in this class clears the selection, so deselection
 * has to come from outside through IsSelected. While the text is selected, enter and leave only
 * track IsHover and skip the base hover handling, so the selected color stays on screen.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using obrenix.allinone.interfaces;
using obrenix.allinone.interfaces.controls;

namespace obrenix.allinone.controls;

public class SelectableText : HoverEffectText, ISelectableControl
{
    private static readonly SolidColorBrush SELECTED_TEXT_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppPrimaryColor");

    public static readonly DependencyProperty SelectedTextColorProperty =
        DependencyProperty.Register("SelectedTextColor", typeof(SolidColorBrush), typeof(SelectableText), new PropertyMetadata(SELECTED_TEXT_BRUSH));

    public static readonly DependencyProperty IsSelectedProperty =
        DependencyProperty.Register("IsSelected", typeof(Boolean), typeof(SelectableText), new PropertyMetadata(false, OnSelectedStatusChanged));
    
    public SelectableText() {
        Loaded += SelectableText_Loaded;
    }

    private void SelectableText_Loaded(Object sender, RoutedEventArgs e) {
        // Once loaded, picks the color with selected over hover over default, and copies the
        // result straight to Foreground.
        TextColor = IsSelected ? SelectedTextColor : IsHover ? HoverTextColor : DefaultTextColor;
        Foreground = TextColor;
    }

    public SolidColorBrush SelectedTextColor {
        get => (SolidColorBrush)GetValue(SelectedTextColorProperty);
        set => SetValue(SelectedTextColorProperty, value);
    }

    public Boolean IsSelected {
        get => (Boolean)GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }

    /// <summary>
    /// Selection happens on press, so OnSelected fires before OnClick, which is raised on release.
    /// </summary>
    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
        base.OnMouseLeftButtonDown(e);
        if (IsEnabled) {
            IsSelected = true;
        }
    }

    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
        base.OnMouseLeftButtonUp(e);
        if (IsEnabled) {
            OnClick?.Invoke(this);
        }
    }

    protected override void OnMouseEnter(MouseEventArgs e) {
        // While selected, the base hover handling is skipped so the selected color is not
        // replaced, but IsHover still follows the pointer.
        if (IsSelected) {
            IsHover = true;
        } else {
            base.OnMouseEnter(e);
        }
    }

    protected override void OnTouchEnter(TouchEventArgs e) {
        if (IsSelected) {
            IsHover = true;
        } else {
            base.OnTouchEnter(e);
        }
    }

    protected override void OnMouseLeave(MouseEventArgs e) {
        if (IsSelected) {
            IsHover = false;
        } else {
            base.OnMouseLeave(e);
        }
    }

    protected override void OnTouchLeave(TouchEventArgs e) {
        if (IsSelected) {
            IsHover = false;
        } else {
            base.OnTouchLeave(e);
        }
    }

    protected override void OnTouchDown(TouchEventArgs e) {
        base.OnTouchDown(e);
        if (IsEnabled) {
            IsSelected = true;
        }
    }

    protected override void OnTouchUp(TouchEventArgs e) {
        base.OnTouchUp(e);
        if (IsEnabled) {
            OnClick?.Invoke(this);
        }
    }
    
    /// <summary>
    /// OnSelected is raised first. On deselection the color drops to DefaultTextColor even under
    /// the pointer, and Foreground is set directly here.
    /// </summary>
    private static void OnSelectedStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        if (d is SelectableText selectableText) {
            selectableText.OnSelected?.Invoke(selectableText);
            selectableText.TextColor = selectableText.IsSelected ? selectableText.SelectedTextColor : selectableText.DefaultTextColor;
            selectableText.Foreground = selectableText.TextColor;
        }
    }
    
    /// <summary>
    /// Sets TextColor with selection over hover over default, and does nothing when disabled.
    /// </summary>
    public override void SetHover(Boolean flag) {
        if (IsEnabled) {
            TextColor = IsSelected ? SelectedTextColor : flag ? HoverTextColor : DefaultTextColor;
            IsHover = flag;
        }
    }

    public event SelectEffect.SelectEffectSelectedHandler? OnSelected;

    public event SelectEffect.SelectEffectOnClickHandler? OnClick;
}
