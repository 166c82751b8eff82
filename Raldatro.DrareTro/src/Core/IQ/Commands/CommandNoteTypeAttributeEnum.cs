/*
 * Command note types. Info is the zero value and the default.
 */
namespace Raldatro.DrareTro.Core.IQ.Commands
{
	public enum CommandNoteTypeAttributeEnum
	{
		Info,
		Warning,
		Error
	}
}
