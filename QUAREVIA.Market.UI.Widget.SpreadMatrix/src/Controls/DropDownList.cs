using System.Windows.Forms;

namespace QUAREVIA.Framework.UI.Controls.ComboBox
{
	public class ComboBoxItem
	{
		public string Text { get; set; }
		public object Tag { get; set; }

		public override string ToString() => Text;
	}

	public abstract class BaseComboBoxStylePolicy
	{
		protected BaseComboBoxStylePolicy(DropDownList owner)
		{
			Owner = owner;
		}

		public DropDownList Owner { get; }
	}

	public class DefaultDropDownListStylePolicy : BaseComboBoxStylePolicy
	{
		public DefaultDropDownListStylePolicy(DropDownList owner)
			: base(owner)
		{
			// The policy changes its owner's style in its constructor: the list allows no
			// free-text entry and draws flat.
			owner.DropDownStyle = ComboBoxStyle.DropDownList;
			owner.FlatStyle = FlatStyle.Flat;
		}
	}

	public class DropDownList : System.Windows.Forms.ComboBox
	{
		public DropDownList()
		{
			// This virtual call runs before any derived constructor body, so overrides must not
			// rely on state set there.
			StylePolicy = CreateDefaultStylePolicy();
		}

		public BaseComboBoxStylePolicy StylePolicy { get; }

		protected virtual BaseComboBoxStylePolicy CreateDefaultStylePolicy() => new DefaultDropDownListStylePolicy(this);
	}
}
