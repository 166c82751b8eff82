/*
 * Command names for trace administration, each made by appending a suffix to a shared prefix; the
 * private constructor stops anyone creating the class.
 */
#pragma warning disable 1591

namespace Raldatro.DrareTro.Administration.AdminTrace
{
	public sealed class TraceCommands
	{
		private const string Base = "administration.trace.";

        public const string BeginSession = Base + "beginsession";
		public const string EndSession = Base + "endsession";

		public const string ChangeLevel = Base + "changelevel";
		public const string GetLevels = Base + "";
				
		private TraceCommands(){}
	}
}
