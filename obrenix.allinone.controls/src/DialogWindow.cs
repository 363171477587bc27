/*
 * Shows a modal message from a NotifyData DataContext and reports the choice through DialogResult:
 * Confirm gives true, while Cancel and the exit image give false.
 */
using obrenix.allinone.model;
using System.Windows;
using System.Windows.Controls;

namespace obrenix.allinone.controls;

public partial class DialogWindow : Window
{
	public DialogWindow()
	{
		InitializeComponent();
		Loaded += DialogWindow_Loaded;
		WindowStartupLocation = WindowStartupLocation.CenterOwner;
	}

	/// <summary>
	/// Content and Title are named text elements here; any other DataContext leaves their markup
	/// text.
	/// </summary>
	private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
	{
		if (DataContext is NotifyData notifyData)
		{
			Content.Text = notifyData.Content;
			Title.Text = notifyData.Title;
		}
	}

	private void Exit_OnClick(ClickableImage sender)
	{
		DialogResult = false;
		Close();
	}

	private void Confirm_OnClick(CustomButton sender)
	{
		DialogResult = true;
		Close();
	}

	private void Cancel_OnClick(CustomButton sender)
	{
		DialogResult = false;
		Close();
	}
}
