/*
 * SSPI authentication progress. NotStarted is the zero default.
 */
namespace Raldatro.DrareTro.Core.SASL.SSPI
{
    public enum SSPIAuthState
    {
        NotStarted,
        Negotiating,
        Completed
    }
}
