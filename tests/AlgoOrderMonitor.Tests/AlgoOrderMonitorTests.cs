using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using QUAREVIA.Trading.AlgoOrderMonitor.ControllerContract;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain;
using QUAREVIA.Trading.AlgoOrderMonitor.Example;
using Xunit;

namespace AlgoOrderMonitor.Tests
{
    public class AlgoOrderMonitorTests
    {
        /// <summary>
        /// Reads the Text of each cell value; a value that is not an IAlgoOrderMonitorCell makes
        /// the cast throw.
        /// </summary>
        private static string[] columnTexts(AlgoOrderMonitorHost host, string header)
        {
            DataGridView grid = host.Control.Grid;
            // Single throws if the header is missing or appears twice.
            int columnIndex = grid.Columns.Cast<DataGridViewColumn>().Single(column => column.HeaderText == header).Index;
            return grid.Rows.Cast<DataGridViewRow>().Select(row => ((IAlgoOrderMonitorCell)row.Cells[columnIndex].Value).Text).ToArray();
        }

        /// <summary>
        /// Reading FormattedValue raises CellFormatting, which the highlight test counts on.
        /// </summary>
        private static object[] formattedTexts(AlgoOrderMonitorHost host, string header)
        {
            DataGridView grid = host.Control.Grid;
            int columnIndex = grid.Columns.Cast<DataGridViewColumn>().Single(column => column.HeaderText == header).Index;
            return grid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[columnIndex].FormattedValue).ToArray();
        }

        private static void clickHeader(AlgoOrderMonitorHost host, string header)
        {
            DataGridView grid = host.Control.Grid;
            int columnIndex = grid.Columns.Cast<DataGridViewColumn>().Single(column => column.HeaderText == header).Index;
            // The protected handler is invoked to sort without a real mouse; row index -1 is the
            // header row.
            typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(grid, new object[] { new DataGridViewCellMouseEventArgs(columnIndex, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
        }

        /// <summary>
        /// The clipboard requires an STA thread, so the action runs on one and its failure is
        /// rethrown here.
        /// </summary>
        private static void runSta(Action action)
        {
            Exception failure = null;
            // Caught on the thread, because an unhandled exception there would end the process
            // instead of failing the test.
            var thread = new Thread(() => { try { action(); } catch (Exception e) { failure = e; } });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
                throw new Exception(failure.Message, failure);
        }

        [Fact]
        public void GridCellsShowTheirTextAndHighlightNewData()
        {
            using (var host = new AlgoOrderMonitorHost())
            {
                Assert.Equal(new object[] { "G-C3", "G-C2", "G-C1" }, formattedTexts(host, "GatewayOrderId"));
                ((DemoOrder)host.Adapter.Orders[0]).RemainingSize = 3;
                host.Services.Refresh();
                var backColors = new List<Color>();
                // Attached after the refresh, so only the reads below add colors, one per row.
                host.Control.Grid.CellFormatting += (sender, e) => backColors.Add(e.CellStyle.BackColor);
                Assert.Equal(new object[] { "0", "0", "3" }, formattedTexts(host, "RemainingSize"));
                // Only the changed order, shown in the last row with size 3, is highlighted
                // yellow.
                Assert.Equal(new[] { false, false, true }, backColors.Select(color => color == Color.Yellow));
            }
        }

        [Fact]
        public void HeaderClickSortsOrdersBySizeBothWays()
        {
            using (var host = new AlgoOrderMonitorHost())
            {
                Assert.Equal(new[] { "G-C3", "G-C2", "G-C1" }, columnTexts(host, "GatewayOrderId"));
                clickHeader(host, "Size");
                // The second click reverses the first: G-C2, G-C1, G-C3 becomes G-C3, G-C1, G-C2.
                Assert.Equal(new[] { "G-C2", "G-C1", "G-C3" }, columnTexts(host, "GatewayOrderId"));
                clickHeader(host, "Size");
                Assert.Equal(new[] { "G-C3", "G-C1", "G-C2" }, columnTexts(host, "GatewayOrderId"));
            }
        }

        [Fact]
        public void ExpandedChildOrderStaysUnderItsParentInBothSortDirections()
        {
            using (var host = new AlgoOrderMonitorHost())
            {
                int parentRowIndex = Array.IndexOf(columnTexts(host, "GatewayOrderId"), "G-C1");
                // A content click in column 0 expands G-C1's row.
                typeof(DataGridView).GetMethod("OnCellContentClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(host.Control.Grid, new object[] { new DataGridViewCellEventArgs(0, parentRowIndex) });
                // The grid rebuilds only once notified, and only then shows the child row.
                host.Adapter.NotifyOrdersChanged();
                clickHeader(host, "Size");
                // The child stays directly under its parent while the parent moves with the sort.
                Assert.Equal(new[] { "G-C2", "G-C1", "G-C1-1", "G-C3" }, columnTexts(host, "GatewayOrderId"));
                clickHeader(host, "Size");
                Assert.Equal(new[] { "G-C3", "G-C1", "G-C1-1", "G-C2" }, columnTexts(host, "GatewayOrderId"));
            }
        }

        [Fact]
        public void SymbolAndStatusFilterNarrowTheOrders()
        {
            using (var host = new AlgoOrderMonitorHost())
            {
                host.Control.SymbolComboBox.SelectedItem = "ESZ6";
                // Each filter applies as soon as it is selected, and the two filters combine.
                Assert.Equal(new[] { "G-C3", "G-C1" }, columnTexts(host, "GatewayOrderId"));
                host.Control.StatusComboBox.SelectedItem = OrderStatus.Working;
                Assert.Equal(new[] { "G-C1" }, columnTexts(host, "GatewayOrderId"));
                Assert.Equal(new[] { "Alpha" }, columnTexts(host, "Account"));
            }
        }

        [Fact]
        public void GatewayAccountIdSelectsOneKnownAccountOnly()
        {
            using (var host = new AlgoOrderMonitorHost())
            {
                // An unknown account id keeps all accounts shown.
                host.Controller.SetGatewayAccountId(99);
                Assert.Equal("All Accounts", host.Form.Text);
                host.Controller.SetGatewayAccountId(2);
                Assert.Equal(new[] { "G-C2" }, columnTexts(host, "GatewayOrderId"));
                Assert.Equal("Beta", host.Form.Text);
            }
        }

        [Fact]
        public void CopyOrderIdPutsFocusedClientOrderIdOnClipboard()
        {
            runSta(() =>
            {
                using (var host = new AlgoOrderMonitorHost())
                {
                    // Row 1 is G-C2 in the initial order, whose client order id is "C2".
                    host.Control.Grid.CurrentCell = host.Control.Grid.Rows[1].Cells[1];
                    host.Control.Grid.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(item => item.Text == "Copy Order Id").PerformClick();
                    Assert.Equal("C2", Clipboard.GetText());
                }
            });
        }
    }
}
