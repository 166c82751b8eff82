/*
 * Allowable command action elements: the action set without Execute and Cancel.
 */
namespace Raldatro.DrareTro.Core.IQ.Commands
{
	public enum CommandAllowableActionElementsEnum
	{
		Previous,
		Next,
		Complete
	}
}
