using Raldatro.Trace;

namespace Raldatro.DrareTro.Administration.AdminTrace
{
	/// <summary>
	/// Grab the message collection from the object and adapt it into a
	/// trace dataset
	/// </summary>
	public class TraceDatasetAdapter
	{
		/// <summary>
		/// The private constructor keeps this class from being instantiated.
		/// </summary>
		private TraceDatasetAdapter()
		{
		}
	}
}
