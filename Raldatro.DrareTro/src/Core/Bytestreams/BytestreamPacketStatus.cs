namespace Raldatro.DrareTro.Core.Bytestreams
{
	/// <summary>
	/// The status of the bytestream packet sequence (not the stream). 
	/// </summary>
	public enum BytestreamPacketStatus
	{
		/// <summary>
		/// Communication hasn't been established, could be a new packet in the chain
		/// </summary>
		NotStarted,
		/// <summary>
		/// Stream is continuing/in progress
		/// </summary>
		InProgress,
		/// <summary>
		/// Completed
		/// </summary>
		Completed,
		/// <summary>
		/// Cancelled by the sender
		/// </summary>
		Cancelled,
		/// <summary>
		/// Cannot determine meaning of the stream packet or sequence
		/// </summary>
		Unknown
	}
}
