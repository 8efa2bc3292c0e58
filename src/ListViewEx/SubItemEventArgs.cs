using System;
using System.Windows.Forms;

namespace ListViewEx
{
	/// <summary>
	/// Names a list view subitem by its item and its index within that item.
	/// </summary>
	public class SubItemEventArgs : EventArgs
	{
		public ListViewItem Item { get; private set; }
		public int SubItemIndex { get; private set; }

		public SubItemEventArgs(ListViewItem item, int subItemIndex)
		{
			Item = item;
			SubItemIndex = subItemIndex;
		}
	}

	/// <summary>
	/// Adds the text an edit of the subitem ends with; a handler sets Cancel to keep the old text.
	/// </summary>
	public class SubItemEndEditingEventArgs : SubItemEventArgs
	{
		public string Text { get; private set; }
		public bool Cancel { get; set; }

		public SubItemEndEditingEventArgs(ListViewItem item, int subItemIndex, string text) : base(item, subItemIndex)
		{
			Text = text;
		}
	}
}
