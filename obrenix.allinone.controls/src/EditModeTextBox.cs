/*
 * TextBox with one extra bool dependency property, IsEditMode, default false; it adds no behavior
 * of its own, so the flag only carries state for others to read.
 */
using System.Windows;
using System.Windows.Controls;

namespace obrenix.allinone.controls;

public class EditModeTextBox : TextBox
{
    public static readonly DependencyProperty IsEditModeProperty = DependencyProperty.Register(
        nameof(IsEditMode),
        typeof(bool),
        typeof(EditModeTextBox),
        new PropertyMetadata(false));

    public bool IsEditMode
    {
        get => (bool)GetValue(IsEditModeProperty);
        set => SetValue(IsEditModeProperty, value);
    }

   
}
