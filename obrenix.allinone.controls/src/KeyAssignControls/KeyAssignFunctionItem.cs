/*
 * Displays one entry of a function list as text bound to the Text property of its DataContext, and
 * raises OnClick on a left-button release.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace obrenix.allinone.controls.KeyAssignControls
{
    /// <summary>
    /// One assignment of a function list: shows its AssignmentItem's Text and reports clicks.
    /// </summary>
    public class KeyAssignFunctionItem : UserControl
    {
        public delegate void KeyAssignFunctionItemOnClickHandler(KeyAssignFunctionItem sender);

        public event KeyAssignFunctionItemOnClickHandler? OnClick;

        public KeyAssignFunctionItem()
        {
            var text = new TextBlock { Margin = new Thickness(8, 4, 8, 4) };
            // The path is relative to DataContext, so the item shows nothing until a DataContext
            // with a Text property is set.
            text.SetBinding(TextBlock.TextProperty, new Binding("Text"));
            // Unlike a one-time lookup, a resource reference follows later changes of
            // AppTextColor.
            text.SetResourceReference(TextBlock.ForegroundProperty, "AppTextColor");
            Content = text;
            // A transparent background makes the margins around the text clickable too.
            Background = Brushes.Transparent;
            Cursor = Cursors.Hand;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            OnClick?.Invoke(this);
        }
    }
}
