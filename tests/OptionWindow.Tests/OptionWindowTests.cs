using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.BandedGrid;
using QUAREVIA.Options.Domain.Data;
using QUAREVIA.Options.OptionWindow.Controller.Contract;
using QUAREVIA.Options.OptionWindow.Example;
using Xunit;

namespace OptionWindow.Tests
{
	public class OptionWindowTests : IDisposable
	{
		/// <summary>
		/// Five strikes from 4000 to 4100. The tests treat 4050 as at the money, and 4052.25 is the
		/// value expected in the Call band caption.
		/// </summary>
		private readonly OptionWindowHost _host = new OptionWindowHost(new DemoMarket("ES", 4052.25, 4000, 4025, 4050, 4075, 4100));
		private readonly GridControl _grid;
		private readonly BandedGridView _view;

		public OptionWindowTests()
		{
			_host.Open("ES");
			// The grid is read only after these three pumps have let the opening load finish.
			for (var i = 0; i < 3; i++) _host.Pump();
			_grid = _host.Control.Controls.OfType<GridControl>().Single();
			_view = (BandedGridView)_grid.MainView;
		}

		public void Dispose() => _host.Dispose();

		/// <summary>
		/// Matches a column by its top band (the parent band when nested) and caption. A null
		/// caption needs the band to hold a single column, or Single throws.
		/// </summary>
		private BandedGridColumn column(string band, string caption) =>
			_view.Columns.Single(c => (c.OwnerBand.ParentBand?.Name ?? c.OwnerBand.Name) == band && (caption == null || c.Caption == caption));

		/// <summary>
		/// Finds the row by the strike's display text, so strikes must display with no decimals or
		/// grouping.
		/// </summary>
		private int row(int strike) => Enumerable.Range(0, _view.RowCount).Single(r => _view.GetRowCellDisplayText(r, column("Strike", null)) == strike.ToString());

		private void runMenuCommand(string caption)
		{
			// The protected OnMouseClick is invoked to raise a right-click at (20,40). The private
			// Menu of the context menu manager is then read, and items are matched by exact text.
			var onMouseClick = typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);
			onMouseClick.Invoke(_grid, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 20, 40, 0) });
			var manager = _host.Control.GetType().GetField("_contextMenuManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_host.Control);
			var menu = (ContextMenuStrip)manager.GetType().GetProperty("Menu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
			menu.Items.Cast<ToolStripItem>().Single(item => item.Text == caption).PerformClick();
			_host.Pump();
		}

		[Fact]
		public void OpensOnInstrumentAndFillsGridFromSupervisor()
		{
			Assert.StartsWith("ES, December, 2024", _host.Text);
			Assert.Equal(new[] { "4000", "4025", "4050", "4075", "4100" },
				Enumerable.Range(0, _view.RowCount).Select(r => _view.GetRowCellDisplayText(r, column("Strike", null))));
			Assert.Equal("12.00", _view.GetRowCellDisplayText(row(4050), column("Call", "Bid")));
			Assert.Equal("58.00", _view.GetRowCellDisplayText(row(4100), column("Put", "Ask")));
		}

		[Fact]
		public void NextMonthKeepsCalculationParametersInBandCaption()
		{
			_host.Controller.SelectMonth(true);
			for (var i = 0; i < 3; i++) _host.Pump();
			Assert.StartsWith("ES, March, 2025", _host.Text);
			Assert.Contains("4052.25", _view.Bands["Call"].Caption);
		}

		[Fact]
		public void CopyAllToExcelPutsRtdLinksOnClipboard()
		{
			runMenuCommand("Copy All To Excel");
			var text = Clipboard.GetText();
			var atTheMoneyLine = text.Split('\n').Single(line => line.Contains("\t4050\t"));
			Assert.Contains("=RTD(\"quarevia.rtd\",,\"=ES Z24 C4050\",\"Bid\")", atTheMoneyLine);
			Assert.Contains("=RTD(\"quarevia.rtd\",,\"=ES Z24 P4050\",\"Bid\")", atTheMoneyLine);
		}

		[Fact]
		public void SaveColumnsAsDefaultWritesLayoutAfterConfirmation()
		{
			// The confirmation is modal and blocks PerformClick. A WinForms timer still ticks
			// inside its message loop and presses Yes; early ticks find no dialog.
			var timer = new Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Text == "Save Columns as Default");
				dialog?.Controls.OfType<Button>().Single(button => button.Text == "Yes").PerformClick();
			};
			timer.Start();
			runMenuCommand("Save Columns As Default");
			timer.Dispose();
			var entries = _host.GetValue("OptionWindow", "DefaultLayout", string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			// Entries are "OptionType.Column": 8 Call columns, Strike at index 8, then 8 Put
			// columns.
			Assert.Equal(17, entries.Length);
			Assert.Equal("Strike", entries[8].Split('.')[1]);
			Assert.All(entries.Take(8), entry => Assert.Equal(OptionType.Call, (OptionType)Enum.Parse(typeof(OptionType), entry.Split('.')[0])));
			Assert.All(entries.Skip(9), entry => Assert.Equal(OptionType.Put, (OptionType)Enum.Parse(typeof(OptionType), entry.Split('.')[0])));
		}

		[Fact]
		public void OptionPreferencesColorAtTheMoneyStrike()
		{
			var atTheMoneyCell = (IOptionWindowCell)_view.GetRowCellValue(row(4050), column("Call", "Bid"));
			// The same cell object is checked before and after the preferences dialog; only the
			// 4050 row turns Gold.
			Assert.Equal(Color.Empty, atTheMoneyCell.BackgroundColor);
			runMenuCommand("Open Option Preferences Dialog");
			Assert.Equal(Color.Gold, atTheMoneyCell.BackgroundColor);
			Assert.Equal(Color.Empty, ((IOptionWindowCell)_view.GetRowCellValue(row(4000), column("Call", "Bid"))).BackgroundColor);
		}
	}
}
