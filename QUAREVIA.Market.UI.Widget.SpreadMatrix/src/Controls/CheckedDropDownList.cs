using System;
using System.Linq;
using System.Windows.Forms;
using QUAREVIA.Framework.UI.Controls.ComboBox;

namespace QUAREVIA.Framework.UI.Controls.CheckedComboBox
{
	public class CheckedDropDownListItem
	{
		private CheckState _checked;

		public string Text { get; set; }
		public object Tag { get; set; }
		public bool Enabled { get; set; } = true;
		internal CheckedDropDownList Owner { get; set; }

		public CheckState Checked
		{
			get => _checked;
			set
			{
				// Disabled items ignore the assignment silently. Setting the current value raises
				// no event.
				if (!Enabled || _checked == value)
					return;
				_checked = value;
				// Owner stays null until AddItem, so changes made before the item is added notify
				// nobody.
				Owner?.OnItemCheckChanged(this);
			}
		}

		public override string ToString() => Text;
	}

	public class CheckedDropDownList : DropDownList
	{
		public event EventHandler ItemCheck;

		public string BoxText { get; set; } = string.Empty;

		public void AddItem(CheckedDropDownListItem item)
		{
			// Owner must be set so that later check changes reach this list's ItemCheck.
			item.Owner = this;
			Items.Add(item);
		}

		internal void OnItemCheckChanged(CheckedDropDownListItem item) => fireItemCheck(item);

		/// <summary>
		/// Joins the texts of fully checked items only, e.g. "A, C". Indeterminate items are left
		/// out.
		/// </summary>
		protected virtual string BuildBoxText()
			=> string.Join(", ", Items.OfType<CheckedDropDownListItem>().Where(i => i.Checked == CheckState.Checked).Select(i => i.Text));

		protected virtual void fireItemCheck(CheckedDropDownListItem item)
		{
			// BoxText is rebuilt before the event fires, so handlers already see the new text. The
			// sender is the item, not the list.
			BoxText = BuildBoxText();
			ItemCheck?.Invoke(item, EventArgs.Empty);
		}
	}
}
