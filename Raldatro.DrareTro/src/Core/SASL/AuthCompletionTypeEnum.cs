/*
 * Authentication outcome. Failure is the zero value, so an unset result reads Failure.
 */
namespace Raldatro.DrareTro.Core.SASL
{
    public enum AuthCompletionTypeEnum
    {
        Failure,
        Success
    }
}
