/*
 * IQ types get, set, result and error, plus novalue. get is zero, so it is the default.
 */
namespace Raldatro.DrareTro.Core.IQ
{
	public enum IQTypeEnum
	{
        get,
        set,
        result,
        error,
        novalue,
	}
}
