using System;
using System.Windows;
using System.Windows.Controls;

namespace TalroVel.MiForms.Canvas
{
    /// <summary>
    /// Touch context menu kept on top of the page canvas. It is hidden until items are shown; tapping
    /// one hides it again and raises ItemChosen.
    /// </summary>
    internal class TouchContext : UserControl
    {
        private readonly ListBox _List = new ListBox();

        internal event EventHandler ItemChosen;

        public TouchContext()
        {
            Visibility = Visibility.Collapsed;
            _List.SelectionChanged += new SelectionChangedEventHandler(_List_SelectionChanged);
            Content = _List;
        }

        private void _List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_List.SelectedItem == null)
                return;
            _List.SelectedItem = null;
            Visibility = Visibility.Collapsed;
            if (ItemChosen != null)
                ItemChosen(this, EventArgs.Empty);
        }
    }
}
