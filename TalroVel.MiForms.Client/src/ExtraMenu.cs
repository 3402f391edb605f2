using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TalroVel.MiForms.Client
{
	/// <summary>
	/// The touch UI's main window (its menu bar and forms list are owned by it while it is open).
	/// </summary>
	internal class MainWindow : Window
	{
		internal static MainWindow _MainWindow;
	}

	/// <summary>
	/// The touch UI's drop-down menu: one label per item ("-" draws a separator); a click on an
	/// enabled item raises MenuItemChosen with the label, whose Tag names the action.
	/// </summary>
	internal class ExtraMenu : Window
	{
		private StackPanel _Items = new StackPanel();

		internal ExtraMenu()
		{
			WindowStyle = WindowStyle.None;
			ResizeMode = ResizeMode.NoResize;
			ShowInTaskbar = false;
			Topmost = true;
			SizeToContent = SizeToContent.WidthAndHeight;
			Content = _Items;
		}

		internal string MenuName { get; set; }

		internal event EventHandler MenuItemChosen;

		internal void AddItem(string strText, string strTag, bool bBold, bool bEnabled)
		{
			if (strText == "-")
			{
				_Items.Children.Add(new Separator());
				return;
			}
			Label label = new Label();
			label.Content = strText;
			label.Tag = strTag;
			label.IsEnabled = bEnabled;
			label.MinHeight = 40;
			if (bBold)
				label.FontWeight = FontWeights.Bold;
			label.MouseUp += new System.Windows.Input.MouseButtonEventHandler(Item_MouseUp);
			_Items.Children.Add(label);
		}

		private void Item_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (MenuItemChosen != null)
				MenuItemChosen(sender, EventArgs.Empty);
		}
	}
}
