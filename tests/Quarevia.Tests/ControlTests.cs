using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QUAREVIA.Framework.UI.Controls.CheckedComboBox;
using QUAREVIA.Market.Service.OrdPosTrkAdapterContract;
using QUAREVIA.Market.Service.TradingComponentsContract.OrderGraphics;
using QUAREVIA.Market.Service.VisualParametersContract;
using QUAREVIA.Market.UI.Widget.SpreadMatrix.TradingControls;
using QUAREVIA.Monitor.Service.MonitorController.PortfolioMonitor.DataSource.Cells;
using QUAREVIA.Monitor.Service.MonitorControllerContract.PortfolioMonitor.DataSource;
using QUAREVIA.Monitor.Service.MonitorControllerContract.PortfolioMonitor.DataSource.Cells;
using Xunit;

namespace Quarevia.Tests
{
    public class ControlTests
    {
        /// <summary>
        /// Serves as both the utility and the graphics source for the combo box. It offers
        /// Automatic only when asked, so the list is Automatic, Netting, Open or just Netting,
        /// Open. Names are the enum names.
        /// </summary>
        private class OrdPosTrk : IOrdPosTrkUtility, IOrderGraphics
        {
            public IEnumerable<OrderFillEffect> GetAvailableOrderFillEffectValues(PositionTrackingType type, bool includeAutomatic)
            {
                if (includeAutomatic)
                    yield return OrderFillEffect.OrderFillEffectAutomatic;
                yield return OrderFillEffect.OrderFillEffectNetting;
                yield return OrderFillEffect.OrderFillEffectOpen;
            }

            public string GetOrderFillEffectName(OrderFillEffect effect) => effect.ToString();
        }

        /// <summary>
        /// Sell starts disabled so the test can show that a forced check still checks it but leaves
        /// it disabled.
        /// </summary>
        private class SideComboBox : TradingComboBox
        {
            public readonly CheckedDropDownListItem Buy = new CheckedDropDownListItem { Text = "Buy" };
            public readonly CheckedDropDownListItem Sell = new CheckedDropDownListItem { Text = "Sell", Enabled = false };

            public SideComboBox() : base(new ToolTip())
            {
                AddItem(Buy);
                AddItem(Sell);
            }

            public void CheckForcedly(CheckedDropDownListItem item) => SetCheckedStateForcedly(item, CheckState.Checked);
        }

        [Fact]
        public void SpreadMatrixComboBoxesKeepTheirSelectionAndBoxText()
        {
            var utility = new OrdPosTrk();
            var fillEffect = new OrderFillEffectComboBox(utility, utility);
            fillEffect.SetPositionTrackingType(PositionTrackingType.PositionTrackingTypeOpenClose);
            // Automatic is not offered yet, so Netting, the first value offered, is selected.
            Assert.Equal(OrderFillEffect.OrderFillEffectNetting, fillEffect.GetSelectedOrderFillEffect());
            fillEffect.ShowAutomaticOrderFillEffect(true);
            fillEffect.SetSelectedOrderFillEffect(OrderFillEffect.OrderFillEffectAutomatic);
            // Hiding Automatic while it is selected must fall back to Netting, not keep a value
            // the list no longer holds.
            fillEffect.ShowAutomaticOrderFillEffect(false);
            Assert.Equal(OrderFillEffect.OrderFillEffectNetting, fillEffect.GetSelectedOrderFillEffect());

            var side = new SideComboBox();
            int checks = 0;
            side.ItemCheck += (s, e) => checks++;
            // While check events are suspended, BoxText is not rebuilt, so it stays empty after
            // both checks.
            side.SuspendCheckEvent();
            side.Buy.Checked = CheckState.Checked;
            side.Sell.Checked = CheckState.Checked;
            Assert.Equal(string.Empty, side.BoxText);
            side.ResumeCheckEvent();
            // After resuming, the text leaves out Sell, although it was set to Checked, because it
            // is disabled.
            Assert.Equal("Buy", side.BoxText);
            side.CheckForcedly(side.Sell);
            // A forced check puts the disabled item into the text.
            Assert.Equal("Buy, Sell", side.BoxText);
            // Exactly one ItemCheck is expected across suspend, resume and the forced check.
            Assert.Equal(1, checks);
            Assert.False(side.Sell.Enabled);
        }

        /// <summary>
        /// Context is assigned late so the same cell can be checked both before and after visual
        /// parameters exist.
        /// </summary>
        private class Column : IPortfolioMonitorColumn, IVisualParametersContextProvider
        {
            public object Context { get; set; }
        }

        private class Context : IVisualParametersContext
        {
            public VisualParameters Parameters { get; } = new VisualParameters();
        }

        private class PriceCell : NumericCell
        {
            public PriceCell(Column column) : base(column, null, null, null) { }
            public override double? Value => 12.5;
        }

        [Fact]
        public void NumericCellDrawsTextUnlessItsHistogramForbidsIt()
        {
            var column = new Column();
            var cell = new PriceCell(column);
            // With no context on the column there is no histogram, so text is drawn.
            Assert.True(cell.ToDrawText);
            var context = new Context();
            context.Parameters.Histogram.IsEnabled = true;
            column.Context = context;
            // The cell reads the column's context when asked, so setting it after construction
            // still turns text off.
            Assert.False(cell.ToDrawText);

            ((INumericCell<double>)cell).HistogramValue = 3;
            ((IVisualParametersCell)cell).SetVisualizationColors(Color.Red, Color.Black);
            Assert.Equal(3, cell.HistogramValue);
            Assert.Equal(Color.Red, cell.ForeColor);
            // MatchableValue follows Value (12.5), not the histogram value of 3.
            Assert.Equal(12.5, ((IVisualParametersCell)cell).MatchableValue);
        }
    }
}
