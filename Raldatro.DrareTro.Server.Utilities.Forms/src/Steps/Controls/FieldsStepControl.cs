using System.Windows.Forms;

namespace Raldatro.DrareTro.Server.Utilities.Forms.Steps.Controls
{
	/// <summary>
	/// A wizard page made of labelled text boxes, one row each; a required box left empty stops Next.
	/// </summary>
	public class FieldsStepControl : InstallStepControl
	{
		private readonly TableLayoutPanel _table = new TableLayoutPanel();

		public FieldsStepControl()
		{
			_table.Dock = DockStyle.Fill;
			_table.ColumnCount = 2;
			_table.Padding = new Padding(8);
			Controls.Add(_table);
		}

		protected TextBox AddField(string label, bool password)
		{
			TextBox box = new TextBox();
			box.Width = 280;
			// The count is taken before the label is added, so the boxes get TabIndex 0, 2, 4 in
			// row order.
			box.TabIndex = _table.Controls.Count;
			if (password)
				box.PasswordChar = '*';
			_table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
			_table.Controls.Add(box);
			return box;
		}

		public override bool ForceValidation()
		{
			bool valid = true;
			foreach (Control control in _table.Controls)
			{
				TextBox box = control as TextBox;
				// Password boxes and disabled boxes are never required, and any error set on them
				// earlier is not cleared.
				if (box == null || box.PasswordChar != '\0' || !box.Enabled)
					continue;
				bool empty = box.Text.Trim().Length == 0;
				InstallStepErrorProvider.SetError(box, empty ? "Please enter a value" : string.Empty);
				// Every box is checked instead of stopping at the first, so all empty boxes show
				// their error at once.
				valid &= !empty;
			}
			return valid;
		}
	}
}
