// Stand-in for DevExpress.Utils / DevExpress.Data appearance and option types used by the XtraGrid banded grid.
using System.Drawing;

namespace DevExpress.Utils
{
	public enum DefaultBoolean { Default, True, False }

	public enum HorzAlignment { Default, Near, Center, Far }

	public enum Trimming { Default, None, Character, Word, EllipsisCharacter, EllipsisWord }

	public sealed class TextOptions
	{
		public Trimming Trimming { get; set; }
		public HorzAlignment HAlignment { get; set; }
	}

	public sealed class AppearanceObject
	{
		/// <summary>
		/// Font starts null in this stub, unlike DevExpress, which returns a default font when none
		/// is set.
		/// </summary>
		public Font Font { get; set; }
		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
		public TextOptions TextOptions { get; } = new TextOptions();
	}
}

namespace DevExpress.Data
{
	public enum ColumnSortOrder { None, Ascending, Descending }
}
