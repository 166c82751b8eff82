using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QUAREVIA.Framework.Core.ComponentsContract.Diagnostics.DataflowTracker;
using QUAREVIA.Framework.Core.PreferencesContract;
using QUAREVIA.Framework.Core.TimeContract;
using QUAREVIA.Framework.Service.AoObjectsFactory;
using QUAREVIA.Framework.Service.CdpClientContract;
using QUAREVIA.Framework.Service.CdpClientContract.LabelList;
using QUAREVIA.Framework.Service.IniFileContract;
using QUAREVIA.Framework.Service.RtdLinkBuilderContract;
using QUAREVIA.Framework.UI.BrandingContract;
using QUAREVIA.Market.Service.ColumnManagerContract;
using QUAREVIA.Market.Service.ColumnManagerContract.Column;
using QUAREVIA.Market.Service.LabelComponents;
using QUAREVIA.Options.Domain.Data;
using QUAREVIA.Options.OptionWindow.Controller;
using QUAREVIA.Options.OptionWindow.Controller.Contract;
using QUAREVIA.Options.OptionWindow.Service.OptionPricingContextHolderManager.Contract;
using QUAREVIA.Options.OptionWindow.UI;
using WhatIfParameterData = QUAREVIA.Options.OptionWindow.Service.OptionPricingContextHolderManager.Contract.WhatIfParameterData;
using QUAREVIA.Market.UI.Accessories.Preferences;

namespace QUAREVIA.Options.OptionWindow.Example
{
	/// <summary>Does the host window's part: builds the services the option window needs, opens it on a symbol and drives its refresh.</summary>
	public sealed class OptionWindowHost : Form, IRefreshingManager, IDataflowTracker, IColumnMetaDataProvider, ITimeZoneManager, IIniFile, IPreferenceManager,
		IAoObjectsFactory, IRtdLinkBuilder, IOptionValueCalculationContextManager, IOptionPricingContextHolderManager, IOptionPricingContextHolder
	{
		/// <summary>
		/// Values are keyed "section/key". Every IniFileIdentifier reads and writes this one store.
		/// </summary>
		private readonly Dictionary<string, string> _ini = new Dictionary<string, string>();
		/// <summary>
		/// An id keeps the Guid it first received until RemoveOptionValueCalculationContexts clears
		/// all of them.
		/// </summary>
		private readonly Dictionary<OptionValueCalculationContextId, Guid> _contexts = new Dictionary<OptionValueCalculationContextId, Guid>();
		private readonly Timer _refreshTimer = new Timer { Interval = 250 };

		public OptionWindowHost(DemoMarket market)
		{
			Market = market;
			Text = "Option Window";
			ClientSize = new Size(1500, 420);
			Control = new OptionWindowControl { Dock = DockStyle.Fill };
			Controls.Add(Control);
			// The host supplies most services itself, and the market supplies the data-source
			// ones.
			Controller = new OptionWindowController(market, this, this, this, this, this, this, this, this, 1, new BrandingHelper(market.Commodity),
				this, this, this, market, Control);
			// Handlers are attached before Start, so changes raised during startup are not missed.
			Controller.TitleChanged += (s, e) => Text = e.Data.Title;
			// Answers the dialog request with the current OptionPreferences.
			Controller.OptionPreferencesDialogRequested += (s, e) => Controller.SetOptionPreferenceSettings(OptionPreferences);
			Control.SetStyle(new OptionGridStyle(null, null, null, null, null, null, null, null, null, null, false, FontSize.Normal));
			Controller.Start();
			// The timer starts last, so no tick pumps before the controller has started.
			_refreshTimer.Tick += (s, e) => Pump();
			_refreshTimer.Start();
		}

		public DemoMarket Market { get; private set; }
		public OptionWindowControl Control { get; private set; }
		public OptionWindowController Controller { get; private set; }
		public OptionPreferenceSettings OptionPreferences { get; set; } = new OptionPreferenceSettings(Color.Empty, Color.Empty, Color.Empty, Color.Empty,
			Color.Empty, Color.Empty, Color.Gold, false, false);
		public List<string> LaunchedViews { get; } = new List<string>();

		public void Open(string symbol)
		{
			Show();
			Controller.SetupDefaultLayout(symbol);
			// Delivers resolutions queued by the layout at once instead of waiting for the first
			// tick.
			Pump();
		}

		/// <summary>
		/// Market data is delivered first, then RefreshFinished is raised, then pending window
		/// messages are processed.
		/// </summary>
		public void Pump()
		{
			Market.Pump();
			RefreshFinished?.Invoke(this, EventArgs.Empty);
			Application.DoEvents();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Disposed before the controller is released, so no later tick pumps into a
				// released controller.
				_refreshTimer.Dispose();
				Controller.Release();
			}
			base.Dispose(disposing);
		}

		public event EventHandler RefreshFinished;
		public event EventHandler IsMetaDataReadyChanged;
		public event EventHandler PreferencesChanged;
		public event EventHandler<Framework.Domain.DataContract.Observers.DataEventArgs<IEnumerable<WhatIfParameterData>>> WhatIfParametersChanged;
		public event EventHandler<Framework.Domain.DataContract.Observers.DataEventArgs<Guid>> WhatIfParametersReset;

		public void ReportCheckpoint(object source, DataflowCheckpoint checkpoint) { }

		public bool IsMetaDataReady => true;
		public RawColumnData GetRawColumnData(ColumnTypeId columnTypeId) => null;
		public LabelData GetLabelData(ColumnTypeId columnTypeId, QuoteMode quoteMode)
		{
			var key = columnTypeId.GetColumnKey<string>();
			// The id is the lowercased key, and the short name is cut to six characters:
			// "ImpliedVol" becomes "Implie".
			return new LabelData(key.ToLowerInvariant(), key, key, key.Length > 6 ? key.Substring(0, 6) : key, key, LabelOutputType.String);
		}

		public string GetValue(string section, string key, string defaultValue) => GetValue(section, key, defaultValue, IniFileIdentifier.Application);
		public string GetValue(string section, string key, string defaultValue, IniFileIdentifier identifier) =>
			_ini.TryGetValue(section + "/" + key, out var value) ? value : defaultValue;
		public void SetValue(string section, string key, string value, IniFileIdentifier identifier) => _ini[section + "/" + key] = value;

		public Color GetColor(string preferenceName) => Color.Empty;

		public void LaunchView(string viewName, long documentId, string symbol) => LaunchedViews.Add(viewName + ":" + symbol);

		/// <summary>
		/// Spreadsheet RTD formula, with the symbol and label as quoted topic strings.
		/// </summary>
		public string BuildLink(string symbol, string labelName) => "=RTD(\"quarevia.rtd\",,\"" + symbol + "\",\"" + labelName + "\")";

		public void MergeOptionValueCalculationContextIds(IEnumerable<OptionValueCalculationContextId> ids)
		{
			foreach (var id in ids)
				if (!_contexts.ContainsKey(id)) _contexts[id] = Guid.NewGuid();
		}

		public void RemoveOptionValueCalculationContexts() => _contexts.Clear();
		/// <summary>
		/// An unknown id gives Guid.Empty.
		/// </summary>
		public Guid GetOptionValueCalculationContextId(OptionValueCalculationContextId id) => _contexts.TryGetValue(id, out var guid) ? guid : Guid.Empty;
		public Controller.Contract.WhatIfParameterData GetWhatIfParameterData(Guid optionPricingContextHolderId) => null;

		public Guid CreateGroup() => Guid.NewGuid();
		public void RemoveGroup(Guid groupId) { }
		public void SelectGroup(Guid groupId) { }
		/// <summary>
		/// Returns a new id on every call and stores nothing.
		/// </summary>
		public Guid CreateOptionPricingContextHolder(Guid groupId, int yearCode, string monthCode, OptionType optionType) => Guid.NewGuid();
		public void RemoveOptionPricingContextHolder(Guid optionPricingContextHolderId) { }
		public void SetCommodity(Guid groupId, string commodityName) { }
		public IEnumerable<OptionPricingContextHolderIdData> GetOptionPricingContextHolderIds(Guid groupId) => new OptionPricingContextHolderIdData[0];
		public IEnumerable<WhatIfParameterData> GetWhatIfParameters(Guid groupId) => new WhatIfParameterData[0];
		public void OnSelectedMonthChanged(int yearCode, string monthCode) { }

		public string ModelName => "Black-Scholes";
		public double? GetDaysToExpiration() => 30;
	}

	internal static class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			// 4050 is the strike closest to 4052.25, so it becomes the at-the-money strike.
			var host = new OptionWindowHost(new DemoMarket("ES", 4052.25, 4000, 4025, 4050, 4075, 4100));
			// The first argument is the symbol. Without one, the bare commodity is used, which
			// resolves to the first month.
			host.Open(args.Length > 0 ? args[0] : "ES");
			Application.Run(host);
		}
	}
}
