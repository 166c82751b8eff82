using System.Collections;

namespace Raldatro.DrareTro.Core.IQ.Commands
{
	/// <summary>
	/// Collection of CommandNote objects.
	/// </summary>
	public class CommandNotesCollection : ArrayList
	{
		/// <summary>
		/// Add a new CommandNote to the collection.
		/// </summary>
		/// <param name="noteCommand">CommandNote to add.</param>
		public void Add(CommandNote noteCommand)
		{
			base.Add(noteCommand);
		}
	}
}
