using System;
using System.Drawing;
using System.Windows.Forms;

using Raldatro.DrareTro.Core.Extensions.Data;

namespace Raldatro.DrareTro.Administration
{
	public static class DraretroUtils
	{
		public const int MinimumControlWidth = 200;

		/// <summary>
		/// A width that shows the field's present value, and at least MinimumControlWidth.
		/// </summary>
		public static int GetControlWidth(DataField field)
		{
			string text = field == null ? null : Convert.ToString(field.Value);
			return Math.Max(MinimumControlWidth, TextRenderer.MeasureText(text ?? "", SystemFonts.DefaultFont).Width + 20);
		}
	}
}
