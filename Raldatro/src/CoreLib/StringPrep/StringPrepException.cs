using System;

namespace Raldatro.CoreLib.StringPrep
{
	/// <summary>
	/// Thrown when a string holds a character that its stringprep profile prohibits.
	/// </summary>
	[Serializable]
	public class StringPrepException : Exception
	{
		public StringPrepException(string message) : base(message)
		{
		}
	}
}
