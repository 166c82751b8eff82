/*
 * Command actions. Execute is the zero value, so it is the default.
 */
namespace Raldatro.DrareTro.Core.IQ.Commands
{
	public enum CommandActionAttributeEnum
	{
		Execute,
		Cancel,
		Previous,
		Next,
		Complete
	}
}
