/*
 * Contract for registering symbols by id and for being told when the trading connection status
 * changes.
 */
using QUAREVIA.Monitor.Domain.Data.Identifiers;

namespace QUAREVIA.Monitor.Model.TradingSupervisor.SymbolRegistrationManager
{
    interface ISymbolRegistrationManager
    {
        void Register(SymbolId symbolId);
        void OnTradingConnectionStatusChanged();
    }
}
