/*
 * Builds Excel formula text for the QUAREVIA worksheet functions and the QUAREVIA.RTD server from
 * dialog inputs. Arguments are joined with SEP, the culture's list separator. Literal values are
 * wrapped in double quotes, while contract, account and similar arguments are inserted bare so
 * they can be cell references or expressions. Lookup tables filled once in the static constructor
 * translate format display names to one-letter codes, instrument types to the lowercase market
 * names the formulas expect, and UI group names to instrument types. Inputs are inserted as given,
 * with no escaping of quotes.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using QUAREVIARefEdit;
using Microsoft.Office.Interop.Excel;
using Action = System.Action;

namespace NordeTia
{
	internal static class FormulaFormatter
	{
		/// <summary>
		/// Read once when the class is first used, so a later culture change is not picked up; for
		/// example "," under en-US and ";" under de-DE.
		/// </summary>
		public static string SEP = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

		//InstrumentTypes
		public const string NAME_FUTURES = "futures";
		public const string NAME_CASH = "cash";
		public const string NAME_CURRENCIES = "currencies";
		public const string NAME_INDICES = "indices";
		public const string NAME_REPORTS = "reports";
		public const string NAME_STOCKS = "stocks";
		public const string NAME_FI = "fixedincome";

		//UI groupnames
		public const string UI_NAME_COMMODITIES = "Futures";
		public const string UI_NAME_STOCKS = "Stocks";
		public const string UI_NAME_FI = "Fixed Income";
		public const string UI_NAME_INDICES = "Indices";
		public const string UI_NAME_CASH = "Cash";
		public const string UI_NAME_CURRENCIES = "Currencies";
		public const string UI_NAME_REPORTS = "Reports";

		//Formats names
		public const string FORMAT_TRUE = "True (e.g. 158.45)";
		public const string FORMAT_BATE = "Bate (e.g. 158.45 A)";
		public const string FORMAT_DISPLAY = "Display (e.g. 15845)";
		public const string FORMAT_FRACTIONS = "Fractions (e.g. 15845A)";
		public const string FORMAT_ADAPTIVE = "True or Display (depends on IC)";
		/// <summary>
		/// Same text as FORMAT_TRUE, so it is never added as its own key; looking it up returns the
		/// True code.
		/// </summary>
		public const string FORMAT_DEFAULT = "True (e.g. 158.45)";

		//Format tooltips
		public const string TOOLTIP_ALL_FORMATS = "True - value without processing\n" + 
		                                   "Display - Compact in 'Price and Volume Settings' IC dialog\nFractions - Compact with the quote type letter\nBate - True with the quote type letter\n" +
		                                   "Adaptive - True or Display according to 'Price and Volume Settings' IC dialog";

		public const string TOOLTIP_3_FORMATS = "True - value without processing\n" +
		                                        "Display - Compact in 'Price and Volume Settings' IC dialog\nAdaptive - True or Display according to 'Price and Volume Settings' IC dialog";

		/// <summary>
		/// Display name to the one-letter code placed in the format argument; read by getFormat and
		/// GetStudyDataFormula.
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<string, string> s_formatTypes = new System.Collections.Generic.Dictionary<string, string>();
		/// <summary>
		/// Instrument type to the market name written into formulas; a type missing here makes the
		/// list builders throw.
		/// </summary>
		private static System.Collections.Generic.Dictionary<InstrumentType, string> s_typeNames = new System.Collections.Generic.Dictionary<InstrumentType, string>();
		/// <summary>
		/// UI group name to instrument type; keys use the default case-sensitive comparison.
		/// </summary>
		private static System.Collections.Generic.Dictionary<string, InstrumentType> m_UIToRTD = new System.Collections.Generic.Dictionary<string, InstrumentType>();

		static FormulaFormatter()
		{
			//Study formats
			s_formatTypes.Add(FORMAT_TRUE, "T");
			s_formatTypes.Add(FORMAT_BATE, "B");
			s_formatTypes.Add(FORMAT_DISPLAY, "D");
			s_formatTypes.Add(FORMAT_FRACTIONS, "F");
			// Adaptive has an empty code, so formulas carry "" in the format slot.
			s_formatTypes.Add(FORMAT_ADAPTIVE, "");

			//InstrumentTypes
			s_typeNames.Add(InstrumentType.Futures, NAME_FUTURES);
			s_typeNames.Add(InstrumentType.Cash, NAME_CASH);
			s_typeNames.Add(InstrumentType.Currencies, NAME_CURRENCIES);
			s_typeNames.Add(InstrumentType.Indices, NAME_INDICES);
			s_typeNames.Add(InstrumentType.Reports, NAME_REPORTS);
			s_typeNames.Add(InstrumentType.Stocks, NAME_STOCKS);
			s_typeNames.Add(InstrumentType.FixedIncome, NAME_FI);

			//name dictionary for all form instrument types
			m_UIToRTD.Add(UI_NAME_COMMODITIES, InstrumentType.Futures);
			m_UIToRTD.Add(UI_NAME_STOCKS, InstrumentType.Stocks);
			m_UIToRTD.Add(UI_NAME_FI, InstrumentType.FixedIncome);
			m_UIToRTD.Add(UI_NAME_INDICES, InstrumentType.Indices);
			m_UIToRTD.Add(UI_NAME_CASH, InstrumentType.Cash);
			m_UIToRTD.Add(UI_NAME_CURRENCIES, InstrumentType.Currencies);
			m_UIToRTD.Add(UI_NAME_REPORTS, InstrumentType.Reports);
		}

		/// <summary>
		/// Unknown display names fall back to the True code "T"; a null name throws from the
		/// dictionary lookup.
		/// </summary>
		private static string getFormat(string i_fullName)
		{
			string value;
			if (s_formatTypes.TryGetValue(i_fullName, out value))
				return value;

			return s_formatTypes[FORMAT_DEFAULT];
		}

		/// <summary>
		/// For example "Fixed Income" gives InstrumentType.FixedIncome; any other text, including a
		/// different case, throws.
		/// </summary>
		public static InstrumentType ConvertInstrumentTypeFromUIToRTD(string i_instrumentType)
		{
			InstrumentType value;
			if (m_UIToRTD.TryGetValue(i_instrumentType, out value))
				return value;
			throw new ArgumentException("Internal error: Invalid instrument type");
		}

		/// <summary>
		/// Only the length is checked: an array longer than the number of InstrumentType values is
		/// rejected, while repeats within that length pass.
		/// </summary>
		public static void VerifyInstrumentTypes(InstrumentType[] i_types)
		{
			Type enumType = Type.GetType("NordeTia.InstrumentType");
			if(enumType == null)
				throw new ArgumentException("Internal error: Invalid instrument type enum name");

			int nVals = Enum.GetValues(enumType).Length;
			if (i_types.Length > nVals)
				throw new ArgumentException("Internal error: Invalid market types");
		}

		/// <summary>
		/// Keeps the input order; an empty array gives an empty array, which joins to "".
		/// </summary>
		public static String[] GetInstrumentTypesArray(InstrumentType[] i_types)
		{
			string instrumentTypeName;
			var marketNamesArray = new string[i_types.Length];
			for(int i=0; i<i_types.Length; ++i)
			{
				if (s_typeNames.TryGetValue(i_types[i], out instrumentTypeName))
				{
					marketNamesArray[i] = instrumentTypeName;
				}
				else
				{
					throw new ArgumentException("Invalid market type");
				}
			}
			return marketNamesArray;
		}

		public static string GetInstrumentsListFormula(string i_exchangeName ,string i_fieldName, InstrumentType[] i_types, string i_countyCode, int i_index)
		{
			// Rejects over-long lists before the same mapping as GetInstrumentTypesArray runs, so
			// an unmapped type throws either way.
			VerifyInstrumentTypes(i_types);
			string instrumentTypeName;
			var marketNamesArray = new string[i_types.Length];
			for (int i = 0; i < i_types.Length; ++i)
			{
				if (s_typeNames.TryGetValue(i_types[i], out instrumentTypeName))
				{
					marketNamesArray[i] = instrumentTypeName;
				}
				else
				{
					throw new ArgumentException("Invalid market types");
				}
			}
			// A plain comma, not SEP, because all names sit inside one quoted argument.
			string marketNames = string.Join(",", marketNamesArray);
			// Exchange and country code go in unquoted so they can be cell references. For example
			// A1, "name", {Futures, Stocks}, B1, 3 with SEP ";" gives
			// =QUAREVIACommodity(A1;"name";"futures,stocks";B1;3).
			return "=QUAREVIACommodity(" + i_exchangeName + SEP + "\"" +
				i_fieldName + "\"" + SEP + "\"" + marketNames + "\"" + SEP +
				string.Format("{0}{1}{2})", i_countyCode, SEP, i_index);
		}

		public static string GetOptionListFormula(string i_futuresName, uint i_seriesNumber, uint i_lessAtTheMoney,
		                                          uint i_greaterAtTheMoney, bool i_isCall)
		{
			string type = i_isCall ? "Call" : "Put";
			// The $ interpolation inserts SEP first and turns {{0}} into {0} for string.Format.
			// For example F1, 2, 5, 3, call with SEP "," gives =QUAREVIAOptions(F1, "2", "-5,3",
			// "Call").
			return string.Format(
				$"=QUAREVIAOptions({{0}}{SEP} \"{{1}}\"{SEP} \"-{{2}},{{3}}\"{SEP} \"{{4}}\")",
				i_futuresName, i_seriesNumber, i_lessAtTheMoney, i_greaterAtTheMoney, type);
		}

		private static string getBATSFilter(BATSFilter? i_filter)
		{
			// No filter gives an empty quoted argument in the study formula.
			if (!i_filter.HasValue)
				return "";
			BATSFilter value = i_filter.Value;
			var listOfFilters = new System.Collections.Generic.List<string>();
			// Flags are added in bid, ask, trade-sample order, so bid and ts give "B,TS"; all
			// false gives "".
			if (value.m_bid)
				listOfFilters.Add("B");
			if (value.m_ask)
				listOfFilters.Add("A");
			if (value.m_ts)
				listOfFilters.Add("TS");
			return string.Join(",", listOfFilters.ToArray());
		}

		private static string getRecalcMode(BarSettings i_settings)
		{
			switch (i_settings.m_recalcMode)
			{
				case RecalcMode.ExcelInterval:
					return "ExcelInterval";
				case RecalcMode.EveryTick:
					return "EveryTick";
				case RecalcMode.EndOfBar:
					return "EndOfBar";
				case RecalcMode.EndOfBarAndPeriodically:
					// The period follows after a space, e.g. a period of 5 gives
					// "EndOfBarAndPeriod 5".
					return string.Format("EndOfBarAndPeriod {0}", i_settings.m_recalcPeriod);
				default:
					throw new ArgumentOutOfRangeException("Unknown recalculation mode");
			}
		}

		public static string GetStudyDataFormula(string i_contractName, BarSettings i_mainSettings, StudySettings i_studySettings, int i_rowIndex, int i_outputIndex)
		{
			// Checked first so GetOutput and GetDailyBarClose below are only called with an index
			// between 0 and OutputsCount - 1.
			if (i_outputIndex < 0 || i_outputIndex >= i_studySettings.OutputsCount)
				throw new ArgumentOutOfRangeException("Output index is out of the available output list");
			var buff = new System.Text.StringBuilder();
			// The empty second RTD argument is the server slot, leaving it blank so the local RTD
			// server is used.
			buff.Append("=RTD(\"QUAREVIA.RTD\"" + SEP + SEP + "\"StudyData\"");
			// Unquoted, so the contract can be a cell reference.
			buff.Append(SEP).Append(i_contractName);
			buff.Append(SEP + "\"").Append(i_studySettings.StudyName).Append("\"");

			string studyParameters = "";
			// Pairs are joined with SEP into one quoted argument in the order Parameters
			// enumerates them; for example Len=10 and Src=Close with SEP ";" give
			// "Len=10;Src=Close", and no parameters give "".
			foreach (var kv in i_studySettings.Parameters)
			{
				if(studyParameters != "")
					studyParameters += SEP;
				studyParameters += kv.Key + "=" + kv.Value;
			}
			buff.Append(SEP +"\"").Append(studyParameters).Append("\"");

			buff.Append(SEP + "\"").Append(i_studySettings.GetOutput(i_outputIndex)).Append("\"");
			buff.Append(SEP + "\"").Append(i_mainSettings.m_interval).Append("\"");
			// The row is passed negated, so row 3 is written as "-3".
			int recordPos = -i_rowIndex;
			buff.Append(SEP + "\"").Append(recordPos.ToString()).Append("\"");
			buff.Append(SEP + "\"").Append(i_mainSettings.m_sessionFilter).Append("\"");
			buff.Append(SEP + "\"").Append(i_mainSettings.m_customSession).Append("\"");
			buff.Append(SEP + "\"").Append(getBATSFilter(i_mainSettings.m_tickFilter)).Append("\"");
			buff.Append(SEP + "\"").Append(i_mainSettings.m_equalizeClose ? "True" : "False").Append("\"");
			string outputFormat = "";
			// Only Display, True and Adaptive are handled; any other value, such as Bate or
			// Fractions, throws.
			switch (i_mainSettings.m_format)
			{
				case StudyOutputFormat.Display:
					outputFormat = s_formatTypes[FORMAT_DISPLAY];
					break;
				case StudyOutputFormat.True:
					outputFormat = s_formatTypes[FORMAT_TRUE];
					break;
				case StudyOutputFormat.Adaptive:
					outputFormat = s_formatTypes[FORMAT_ADAPTIVE];
					break;
				default:
					throw new ArgumentOutOfRangeException("Unknown output format");
			}
			buff.Append(SEP + "\"").Append(outputFormat).Append("\"");
			buff.Append(SEP + "\"").Append(getRecalcMode(i_mainSettings)).Append("\"");
			buff.Append(SEP + "\"").Append(i_studySettings.GetDailyBarClose(i_outputIndex)).Append("\"");
			buff.Append(")");
			return buff.ToString();
		}

		public static string GetContractDataFormula(string i_field, string i_contract, string i_session, string i_format, bool i_isAddress)
		{
			// An address puts the field in bare so it is read from a cell; otherwise the field is
			// quoted as a literal name. The contract is bare in both forms.
			if (i_isAddress)
				return string.Format(
					$"=QUAREVIAContractData({{0}}{SEP} {{1}}{SEP} \"{{2}}\"{SEP} \"{{3}}\")",
					i_contract, i_field, i_session, getFormat(i_format));
			else
				return string.Format(
					$"=QUAREVIAContractData({{0}}{SEP} \"{{1}}\"{SEP} \"{{2}}\"{SEP} \"{{3}}\")",
					i_contract, i_field, i_session, getFormat(i_format));
		}

		public static string GetDomDataFormula(string i_contract, string i_fields, string i_countBids,
		                                       string i_countAsks, string i_format)
		{
			// Asks come before bids in the range argument, the reverse of the parameter order;
			// bids "5" and asks "3" give "3:5".
			return string.Format(
				$"=CQGDOMData({{0}}{SEP} \"{{1}}\"{SEP} \"{{2}}:{{3}}\"{SEP} \"{{4}}\")",
				i_contract, i_fields, i_countAsks, i_countBids, getFormat(i_format));
		}

		public static string GetOrderDataFormula(string i_field, string i_contract, string i_account, string i_fcmaccount, bool i_isAddress)
		{
			// Arguments are written as contract, account, field, FCM account, not in parameter
			// order; only the field's quoting depends on i_isAddress.
			if (i_isAddress)
				return string.Format(
					$"=QUAREVIAOrdersWorking({{0}}{SEP} {{1}}{SEP} {{2}}{SEP} {{3}})",
					i_contract, i_account, i_field, i_fcmaccount);
			else
				return string.Format(
					$"=QUAREVIAOrdersWorking({{0}}{SEP} {{1}}{SEP} \"{{2}}\"{SEP} {{3}})",
					i_contract, i_account, i_field, i_fcmaccount);
		}

		internal static string GetExchangeFormula(string i_field, InstrumentType[] i_types, bool i_onlyAvailable,int i_row,int i_count)
		{
			VerifyInstrumentTypes(i_types);
			string marketNames = string.Join(",", GetInstrumentTypesArray(i_types));
			
			// Count is written before row; for example row 2 and count 10 give ...;10;2). Not
			// asking for only available exchanges leaves the third argument as "".
			return string.Format(
				$"=QUAREVIAExchangesCollection(\"{{0}}\"{SEP}\"{{1}}\"{SEP}\"{{2}}\"{SEP}{{3}}{SEP}{{4}})",
				i_field, marketNames, i_onlyAvailable ? "enabled" : "", i_count.ToString(), i_row.ToString());
		}
		internal static string GetFuturesFormula(string i_instrument)
		{
			return string.Format(
				"=QUAREVIAFuturesList({0})",
				i_instrument);
		}
		internal static string GetIssuesFormula(string i_instrument)
		{
			return string.Format(
				"=CQGFIIssue({0})",
				i_instrument);
		}
		public static string FormulaCountOfExchanges(InstrumentType[] i_types,bool i_available) 
		{
			// The empty argument after "Exchanges" keeps "status" in its slot, for example
			// =QUAREVIACount(RTD("QUAREVIA.RTD",,"Exchanges",,"status","futures","enabled")).
			return "=QUAREVIACount(RTD(\"QUAREVIA.RTD\"" + SEP + SEP + "\"Exchanges\"" + SEP + SEP + "\"status\"" + SEP + "\"" 
				+ string.Join(",",GetInstrumentTypesArray(i_types)) + "\"" + SEP + "\"" + (i_available ? "enabled" : "") + "\"))";
		}

		public static string FormulaCountOfContracts(string i_exchange,InstrumentType[] i_types,string i_countryCode)
		{
			// Exchange and country code are inserted bare so they can be cell references; the type
			// names go in one quoted, comma-joined argument.
			return "=QUAREVIACount(RTD(\"QUAREVIA.RTD\"" + SEP + SEP + "\"Commodities\"" + SEP + i_exchange + SEP + "\"name\"" 
				+ SEP + "\"" + string.Join(",", GetInstrumentTypesArray(i_types)) + "\"" + SEP + i_countryCode + "))";
		}

		public static string FormulaCountOfDerivatives(string i_commodity,string i_type)
		{
			// The commodity is bare so it can be a cell reference; the type is quoted as a
			// literal.
			return "=QUAREVIACount(RTD(\"QUAREVIA.RTD\"" + SEP + SEP + "\"Contracts\"" + SEP + i_commodity + SEP + "\"name\"" + SEP + "\"" + i_type + "\"))";
		}

		public static string GetOpenPositionsFormula(string i_accountName, string i_fields, string i_positionIndex, string i_fcmAccountID)
		{
			// The doubled SEP leaves the fourth argument empty, so the FCM account ID lands in the
			// fifth slot.
			return "=QUAREVIAOpenPositions(" + i_accountName + SEP + "\"" + i_fields + "\"" + SEP + i_positionIndex + SEP + SEP + i_fcmAccountID + ")";
		}

		public static string GetOrdersFormula(string i_accountName, string i_fcmAccountID, string i_contract, string i_tradeSide, string i_orderStatus, string i_fields, string i_positionIndex)
		{
			// Account, FCM account, contract and position index are bare; trade side, order status
			// and fields are quoted literals.
			return "=QUAREVIAOrders(" + i_accountName + SEP + i_fcmAccountID + SEP + i_contract + SEP
				+ "\"" + i_tradeSide + "\"" + SEP + "\"" + i_orderStatus + "\"" + SEP + "\"" + i_fields + "\"" + SEP + i_positionIndex + ")";
		}

		public static string GetAccountSummaryFormula(string i_accountName, string i_fcmAccountID, string i_currency, string i_fields, bool i_isAddress)
		{
			// As in GetContractDataFormula, fields stay bare when they name a cell and are quoted
			// when they are a literal list.
			if (i_isAddress)
				return "=QUAREVIAAccountSummary(" + i_accountName + SEP + i_fcmAccountID + SEP + i_fields + SEP + i_currency + ")";
			else
				return "=QUAREVIAAccountSummary(" + i_accountName + SEP + i_fcmAccountID + SEP + "\"" + i_fields + "\"" + SEP + i_currency + ")";
		}
	}
}
