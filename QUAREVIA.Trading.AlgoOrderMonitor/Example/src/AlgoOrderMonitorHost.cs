using System;
using System.Windows.Forms;
using QUAREVIA.Market.Domain.Data;
using QUAREVIA.Market.Service.OrdPosTrkAdapterContract;
using QUAREVIA.Market.Service.TradingComponentsContract.TradingAccountManager;
using QUAREVIA.Trading.AlgoOrderMonitor.Controller;
using QUAREVIA.Trading.AlgoOrderMonitor.Domain;

namespace QUAREVIA.Trading.AlgoOrderMonitor.Example
{
    /// <summary>
    /// Demo host that builds sample accounts and orders, shows a form holding the monitor control,
    /// and starts a controller over them.
    /// </summary>
    public sealed class AlgoOrderMonitorHost : IDisposable
    {
        public AlgoOrderMonitorHost()
        {
            Services.AddAccount(1, "Alpha", "FCM-A");
            Services.AddAccount(2, "Beta", "FCM-B");
            DateTime today = DateTime.Today;
            // Orders go into the adapter before the controller starts, so its first request
            // already sees them. C1-1 names C1 as its parent, so it appears only under a filter
            // whose parent id is "C1".
            Adapter.Orders.Add(createOrder("C1", null, 1, "ESZ6", OrderSide.Buy, 5, OrderStatus.Working, today.AddHours(9), "TWAP"));
            Adapter.Orders.Add(createOrder("C2", null, 2, "NQZ6", OrderSide.Sell, 2, OrderStatus.Filled, today.AddHours(9.1), null));
            Adapter.Orders.Add(createOrder("C3", null, 1, "ESZ6", OrderSide.Sell, 10, OrderStatus.Cancelled, today.AddHours(9.2), null));
            Adapter.Orders.Add(createOrder("C1-1", "C1", 1, "ESZ6", OrderSide.Buy, 1, OrderStatus.Filled, today.AddHours(9.05), null));

            Form = new Form { Text = "Algo Order Monitor", Width = 1000, Height = 400 };
            Form.Controls.Add(Control);
            Control.Dock = DockStyle.Fill;
            Form.Show();
            // DemoServices implements every service interface, so the same instance fills each of
            // those parameters.
            Controller = new AlgoOrderMonitorController(Services, Services, Adapter, Services, Services, Services, Services, Services,
                Services, Services, null, null, string.Empty, Control);
            Controller.TitleChanged += (sender, e) => Form.Text = e.Data.Title;
            Controller.Start();
            Controller.SetupDefaultLayout();
        }

        public DemoServices Services { get; } = new DemoServices();
        public DemoOrdPosTrkAdapter Adapter { get; } = new DemoOrdPosTrkAdapter();
        public AlgoOrderMonitorControl Control { get; } = new AlgoOrderMonitorControl();
        public Form Form { get; private set; }
        public AlgoOrderMonitorController Controller { get; private set; }

        public void Dispose()
        {
            // The controller is disposed first, while the control it drives is still on the form.
            Controller.Dispose();
            Form.Dispose();
        }

        /// <summary>
        /// Only Working orders keep their full size as remaining; all others get 0. Last fill is
        /// always one minute after placement, e.g. placed 09:06, filled 09:07.
        /// </summary>
        private static DemoOrder createOrder(string clientOrderId, string parentOrderId, int account, string symbol, OrderSide side, decimal size,
            OrderStatus status, DateTime placeTime, string algoStrategy)
        {
            return new DemoOrder
            {
                Id = new OrderId(clientOrderId), GatewayOrderId = "G-" + clientOrderId, ParentOrderId = parentOrderId,
                AccountId = new AccountId(account), Symbol = symbol, Side = side, Type = OrderType.Limit, Size = size,
                RemainingSize = status == OrderStatus.Working ? size : 0, Status = status, Duration = OrderDuration.Day,
                PlaceTime = placeTime, LastFillTime = placeTime.AddMinutes(1), AlgoStrategy = algoStrategy,
                SpeculationType = SpeculationType.Speculation, FillEffect = OrderFillEffect.OrderFillEffectOpen
            };
        }
    }
}
