/*
 * A checkable drop-down base that holds a tooltip and lets callers batch check changes.
 * SuspendCheckEvent stops item-check notifications from reaching the base class, and
 * ResumeCheckEvent re-enables them and rebuilds the box text once.
 */
using System.Windows.Forms;
using QUAREVIA.Framework.UI.Controls.CheckedComboBox;
using QUAREVIA.Framework.UI.Controls.ComboBox;

namespace QUAREVIA.Market.UI.Widget.SpreadMatrix.TradingControls {
	abstract internal class TradingComboBox : CheckedDropDownList {
		protected const int DROPDOWN_BUTTON_WIDTH = 35;
		protected const string NONE = "None";
		private bool _isCheckEventSuspended;

		public ToolTip ToolTip { get; set; }

		public TradingComboBox(ToolTip toolTip) {
			ToolTip = toolTip;
		}

		public void SuspendCheckEvent() => _isCheckEventSuspended = true;

		public void ResumeCheckEvent() {
			_isCheckEventSuspended = false;
			// The text is rebuilt here because checks changed while suspended did not pass through
			// base.fireItemCheck.
			BoxText = BuildBoxText();
		}

		protected override BaseComboBoxStylePolicy CreateDefaultStylePolicy() => new DefaultDropDownListStylePolicy(this);

		/// <summary>
		/// Enabled is set only around the assignment and then restored; nothing happens when the
		/// state already matches.
		/// </summary>
		protected static void SetCheckedStateForcedly(CheckedDropDownListItem item, CheckState state) {
			if (item.Checked == state)
				return;
			bool isEnabled = item.Enabled;
			item.Enabled = true;
			item.Checked = state;
			item.Enabled = isEnabled;
		}

		protected override void fireItemCheck(CheckedDropDownListItem item) {
			if (!_isCheckEventSuspended)
				base.fireItemCheck(item);
		}
	}
}
