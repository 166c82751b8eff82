using Raldatro.Threading;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base.HTTP
{
	/// <summary>
	/// Tracing at Message level applies to the class even though it has no members yet.
	/// </summary>
	[Traceable(Raldatro.Trace.TraceLevel.Message)]
	public class HTTPSender
	{
		/// <summary>
		/// Creates a new HTTPSender
		/// </summary>
		public HTTPSender()
		{
		}
	}
}
