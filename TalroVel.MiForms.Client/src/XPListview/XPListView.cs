using System;
using System.Collections;
using System.Windows.Forms;

namespace TalroVel.MiForms.Client.XPListview
{
	/// <summary>
	/// A ListView that groups its items by the text of one column and sorts by the column
	/// clicked (a second click on the same column reverses the order).
	/// </summary>
	public class XPListView : ListView
	{
		private int _nSortColumn;

		public event EventHandler ColumnClicked;

		public XPListView()
		{
			ListViewItemSorter = new ColumnComparer(this);
		}

		public int SortColumn
		{
			get { return _nSortColumn; }
		}

		/// <summary>
		/// One group for each distinct text in the column, items in their group.
		/// </summary>
		public void AutoGroupByColumn(int nColumn)
		{
			Groups.Clear();
			Hashtable groups = new Hashtable();
			foreach (ListViewItem item in Items)
			{
				string strText = nColumn < item.SubItems.Count ? item.SubItems[nColumn].Text : "";
				ListViewGroup group = (ListViewGroup)groups[strText];
				if (group == null)
				{
					group = new ListViewGroup(strText, strText);
					groups[strText] = group;
					Groups.Add(group);
				}
				item.Group = group;
			}
		}

		public void SortExplicit(int nColumn, SortOrder order)
		{
			_nSortColumn = nColumn;
			Sorting = order;
			Sort();
		}

		protected override void OnColumnClick(ColumnClickEventArgs e)
		{
			base.OnColumnClick(e);
			SortExplicit(e.Column, (e.Column == _nSortColumn && Sorting == SortOrder.Ascending) ? SortOrder.Descending : SortOrder.Ascending);
			if (ColumnClicked != null)
				ColumnClicked(this, EventArgs.Empty);
		}

		private class ColumnComparer : IComparer
		{
			private XPListView _List;

			internal ColumnComparer(XPListView list)
			{
				_List = list;
			}

			public int Compare(object x, object y)
			{
				ListViewItem a = (ListViewItem)x;
				ListViewItem b = (ListViewItem)y;
				int n = _List._nSortColumn;
				string strA = n < a.SubItems.Count ? a.SubItems[n].Text : "";
				string strB = n < b.SubItems.Count ? b.SubItems[n].Text : "";
				int nResult = string.Compare(strA, strB, StringComparison.CurrentCultureIgnoreCase);
				return _List.Sorting == SortOrder.Descending ? -nResult : nResult;
			}
		}
	}

	public class XPListViewItem : ListViewItem
	{
		public XPListViewItem(string[] items) : base(items)
		{
		}

		public XPListViewItem(string[] items, int nImageIndex) : base(items, nImageIndex)
		{
		}
	}
}
