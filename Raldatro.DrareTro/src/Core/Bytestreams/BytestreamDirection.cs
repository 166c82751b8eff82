namespace Raldatro.DrareTro.Core.Bytestreams
{
    /// <summary>
    /// Direction of the bytestream, this is from the writing entities perspective.
    /// </summary>
    public enum BytestreamDirection
	{
		/// <summary>
		/// This is seen from the writing entity's side, so Incoming for one peer is Outgoing for
		/// the other.
		/// </summary>
		Incoming,
		Outgoing,
		Both
	}
}
