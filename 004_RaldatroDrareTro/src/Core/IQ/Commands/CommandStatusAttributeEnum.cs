namespace Raldatro.DrareTro.Core.IQ.Commands
{
	public enum CommandStatusAttributeEnum
	{
		/// <summary>
		/// Executing is the zero default status.
		/// </summary>
		Executing,
		Completed,
		Canceled
	}
}
