namespace NordeTia
{
    /// <summary>
    /// ExchangesListDialog produces these from UI names via
    /// FormulaFormatter.ConvertInstrumentTypeFromUIToRTD.
    /// </summary>
    public enum InstrumentType
    {
        Futures,
        Stocks,
        FixedIncome,
        Indices,
        Cash,
        Currencies,
        Reports
    }
}
