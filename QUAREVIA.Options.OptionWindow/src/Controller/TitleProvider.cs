/*
 * Builds the option window's title, tab caption and workspace caption from several polled sources:
 * the symbol resolver, the option metadata manager, the data source's busy flag and the pricing
 * model name. Refresh compares each source with the values cached by the previous call and returns
 * early when none changed. The symbol part of the title is rebuilt only when the resolution
 * status, option data request status, symbol or month changed, while the busy flag and model name
 * only affect the final assembly. Each refresh that detects a change replaces TitleData and raises
 * TitleDataChanged.
 */
using System;
using QUAREVIA.Framework.Core.Utility;
using QUAREVIA.Framework.Domain.Data.TitleManager;
using QUAREVIA.Framework.Domain.DataContract.Observers;
using QUAREVIA.Options.OptionWindow.Controller.Contract;
using QUAREVIA.Options.OptionWindow.Model.OptionMetadataManagerContract;
using QUAREVIA.Options.OptionWindow.Model.SymbolResolverContract;
using QUAREVIA.Options.OptionWindow.Domain;

namespace QUAREVIA.Options.OptionWindow.Controller
{
    /// <summary>
    /// Encapsulates the logic of the title composition for Option Window.
    /// </summary>
    internal sealed class TitleProvider
    {
        /// <summary>
        /// Short form without the month description: commodity, month and year, then the underlying
        /// symbol in parentheses, for example C, M, Y (U).
        /// </summary>
        private const string SYMBOL_PART_SHORT_TITLE_TEMPLATE = "{0}, {1}, {2} ({3})";
        /// <summary>
        /// Long form inserts the selected month's description after a dash, for example C, M, Y - D
        /// (U).
        /// </summary>
        private const string SYMBOL_PART_LONG_TITLE_TEMPLATE = "{0}, {1}, {2} - {3} ({4})";

        private const string DASH_WTIH_SPACES = " - ";

        private readonly ISymbolResolver _symbolResolver;
        private readonly IOptionMetadataManager _optionMetadataManager;
        private readonly OptionWindowDataSource _dataSource;
        private readonly IOptionPricingContextHolder _optionPricingContextHolder;

        /// <summary>
        /// The _last fields hold what the previous Refresh saw and drive the change check; the
        /// composition methods read statuses, month and model from them rather than from the live
        /// sources.
        /// </summary>
        private ResolutionStatus _lastResolutionStatus;
        private OptionDataRequestStatus _lastOptionDataRequestStatus;
        private bool _lastDataSourceStatus;
        private string _lastSymbol;
        private MonthSpecification _lastMonthSpecification;
        /// <summary>
        /// Cached symbol part, reused when only the busy flag or model name changes.
        /// </summary>
        private SymbolPartTitleData _symbolPartTitleData;
        private string _lastModelName;
        /// <summary>
        /// Shown whenever the resolver has not produced a resolved commodity name, and placed
        /// inside the status templates.
        /// </summary>
        private string _proposedSymbol;

        public TitleProvider(ISymbolResolver symbolResolver, IOptionMetadataManager optionMetadataManager, OptionWindowDataSource dataSource, IOptionPricingContextHolder optionPricingContextHolder)
        {
            _symbolResolver = symbolResolver;
            _optionMetadataManager = optionMetadataManager;
            _dataSource = dataSource;
            _optionPricingContextHolder = optionPricingContextHolder;

            _lastResolutionStatus = ResolutionStatus.NotStarted;
            _lastDataSourceStatus = false;
            _lastSymbol = String.Empty;
            _lastMonthSpecification = MonthSpecification.Empty;
            _symbolPartTitleData = new SymbolPartTitleData(String.Empty, String.Empty);
            _lastModelName = String.Empty;

            _proposedSymbol = String.Empty;
        }

        public event EventHandler<DataEventArgs<TitleData>> TitleDataChanged;

        /// <summary>
        /// Stays null until a Refresh first finds a difference from the cached values set in the
        /// constructor.
        /// </summary>
        public TitleData TitleData { get; private set; }

        /// <summary>
        /// This does not refresh anything by itself. While the resolver reports Resolved, a new
        /// proposed symbol alone is not a symbol change, because the commodity name is compared
        /// instead.
        /// </summary>
        public void SetProposedSymbol(string symbol)
        {
            _proposedSymbol = symbol ?? String.Empty;
        }

        /// <summary>
        /// Updates <see cref="TitleData"/> property according to the current overall status.
        /// </summary>
        public void Refresh()
        {
            var currentResolutionStatus = _symbolResolver.Status;
            var currentOptionDataRequestStatus = _optionMetadataManager.OptionDataRequestStatus;
            var currentDataSourceStatus = _dataSource.IsDataRequestInProgress;

            var currentSymbol = (currentResolutionStatus == ResolutionStatus.Resolved)
                                    ? _symbolResolver.OptionCommodityName
                                    : _proposedSymbol;

            var currentMonthId = _optionMetadataManager.GetSelectedMonthId();
            var currentMonthSpecification = _optionMetadataManager.GetMonthSpecification(currentMonthId);

            var currentModelName = _optionPricingContextHolder.ModelName;

            var hasSymbolChanged = _lastSymbol != currentSymbol;
            // The static Equals handles null on either side, so a month specification turning null
            // also counts as a change.
            var hasMonthChanged = !Equals(_lastMonthSpecification, currentMonthSpecification);

            if (_lastResolutionStatus == currentResolutionStatus &&
                _lastOptionDataRequestStatus == currentOptionDataRequestStatus &&
                _lastDataSourceStatus == currentDataSourceStatus &&
                !hasSymbolChanged && !hasMonthChanged &&
                _lastModelName == currentModelName)
            {
                return;
            }

            // The symbol part depends only on these four inputs, so a busy-flag or model change
            // skips rebuilding it. The cache fields are updated before the rebuild because
            // createSymbolPartTitleData reads them.
            if (_lastResolutionStatus != currentResolutionStatus ||
                _lastOptionDataRequestStatus != currentOptionDataRequestStatus ||
                hasSymbolChanged || hasMonthChanged)
            {
                _lastResolutionStatus = currentResolutionStatus;
                _lastOptionDataRequestStatus = currentOptionDataRequestStatus;

                _lastSymbol = currentSymbol;

                _lastMonthSpecification = currentMonthSpecification;

                _symbolPartTitleData = createSymbolPartTitleData();
            }

            _lastDataSourceStatus = currentDataSourceStatus;
            _lastModelName = currentModelName;

            TitleData = createTitleData();

            EventsHelper.InvokeEventHandler(TitleDataChanged,
                this, new DataEventArgs<TitleData>(TitleData));
        }

        private SymbolPartTitleData createSymbolPartTitleData()
        {
            var proposedSymbol = _proposedSymbol;

            // Only a resolved symbol whose option data is neither in progress nor unavailable and
            // whose month is known gets the commodity, month and year text. Every other case shows
            // the proposed symbol, either alone or inside a status template.
            switch (_lastResolutionStatus)
            {
                case ResolutionStatus.NotStarted:
                    return new SymbolPartTitleData(proposedSymbol, proposedSymbol);
                case ResolutionStatus.InProgress:
                {
                    return new SymbolPartTitleData
                    (
                        String.Format(Resources.RESOLVE_SYMBOL_IN_PROGRESS_TEMPLATE, proposedSymbol),
                        proposedSymbol
                    );
                }
                case ResolutionStatus.Unresolved:
                {
                    return new SymbolPartTitleData
                    (
                        String.Format(Resources.UNRESOLVED_SYMBOL_TEMPLATE, proposedSymbol),
                        proposedSymbol
                    );
                }
                case ResolutionStatus.Resolved:
                {
                    // Once the symbol is resolved, a pending or failed option data request reuses
                    // the same in-progress and unresolved templates as symbol resolution.
                    if (_lastOptionDataRequestStatus == OptionDataRequestStatus.InProgress)
                    {
                        return new SymbolPartTitleData
                        (
                            String.Format(Resources.RESOLVE_SYMBOL_IN_PROGRESS_TEMPLATE, proposedSymbol),
                            proposedSymbol
                        );
                    }
                    if (_lastOptionDataRequestStatus == OptionDataRequestStatus.Unavailable)
                    {
                        return new SymbolPartTitleData
                        (
                            String.Format(Resources.UNRESOLVED_SYMBOL_TEMPLATE, proposedSymbol),
                            proposedSymbol
                        );
                    }
                    // A null month falls back to the plain proposed symbol for both parts.
                    if (_lastMonthSpecification != null)
                    {
                        var shortTitle =
                            String.Format
                            (
                                SYMBOL_PART_SHORT_TITLE_TEMPLATE,
                                _symbolResolver.OptionCommodityName,
                                _lastMonthSpecification.Month,
                                _lastMonthSpecification.Year,
                                _optionMetadataManager.SelectedMonthUnderlyingSymbol
                            );

                        var formattedTitle =
                            String.Format
                            (
                                SYMBOL_PART_LONG_TITLE_TEMPLATE,
                                _symbolResolver.OptionCommodityName,
                                _lastMonthSpecification.Month,
                                _lastMonthSpecification.Year,
                                _optionMetadataManager.SelectedMonthSymbolDescription,
                                _optionMetadataManager.SelectedMonthUnderlyingSymbol
                            );

                        return new SymbolPartTitleData(formattedTitle, shortTitle);
                    }
                    return new SymbolPartTitleData(proposedSymbol, proposedSymbol);
                }
                default:
                {
                    return new SymbolPartTitleData(proposedSymbol, proposedSymbol);
                }
            }
        }

        private TitleData createTitleData()
        {
            // The model name appears only for a resolved symbol with Available option data and a
            // known month.
            var optionModelPartApplicable = (_lastResolutionStatus == ResolutionStatus.Resolved)
                && (_lastOptionDataRequestStatus == OptionDataRequestStatus.Available)
                && (_lastMonthSpecification != null);

            // The long title gets the model through MODEL_TEMPLATE, while the tab caption gets the
            // raw name. Example: short part C, M, Y (U) and model N give tab caption C, M, Y (U) -
            // N.
            var optionModelTitlePart = optionModelPartApplicable
                                           ? DASH_WTIH_SPACES + string.Format(Resources.MODEL_TEMPLATE, _lastModelName)
                                           : String.Empty;
            
            var optionModelTabCaptionPart = optionModelPartApplicable
                                     ? DASH_WTIH_SPACES + _lastModelName
                                     : String.Empty;

            // The working marker goes on the long title only, so the tab and workspace captions
            // are unaffected by the busy flag.
            var dataSourceIconPart = _lastDataSourceStatus ? " " + Resources.WORKING : String.Empty;

            var title = _symbolPartTitleData.LongTitle + optionModelTitlePart + dataSourceIconPart;
            var tabCaption = _symbolPartTitleData.ShortTitle + optionModelTabCaptionPart;
            var workspaceCaption = _symbolPartTitleData.ShortTitle;
            var instanceName = String.Empty;

            return new TitleData(title, tabCaption, workspaceCaption, instanceName);
        }

        /// <summary>
        /// Pairs the long title text with the short text used for the tab and workspace captions;
        /// null inputs become empty strings.
        /// </summary>
        private sealed class SymbolPartTitleData
        {
            public readonly string LongTitle;
            public readonly string ShortTitle;

            public SymbolPartTitleData(string longTitle, string shortTitle)
            {
                LongTitle = longTitle ?? String.Empty;
                ShortTitle = shortTitle ?? String.Empty;
            }
        }
    }
}
