/*
 * There are three distinct command states, and every other member aliases one of them. For
 * example, Pending and execute parse to Executing, and Error parses to Canceled.
 */
namespace Raldatro.DrareTro.Core.IQ.Commands
{
	public enum CommandStatusAttributeEnum
	{
		Executing,
		Completed,
		Canceled,
		executing=Executing,
		execute=Executing,
		Pending=Executing,
		completed=Completed,
		COMPLETED=Completed,
		executed=Completed,
		Result=Completed,
		Error=Canceled
	}
}
