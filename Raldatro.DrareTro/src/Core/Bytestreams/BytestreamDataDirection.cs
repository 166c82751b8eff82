namespace Raldatro.DrareTro.Core.Bytestreams
{
	/// <summary>
	/// The direction the data is flowing for this bytestream.  
	/// </summary>
	public enum BytestreamDataDirection
	{
		/// <summary>
		/// This describes the data flow, while BytestreamDirection also allows Both.
		/// </summary>
		Incoming,
		Outgoing
	}
}
