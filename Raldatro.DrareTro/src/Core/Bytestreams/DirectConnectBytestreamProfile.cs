/*
 * Defines a bytestream profile with a fixed protocol URI that is allowed in both directions and
 * builds direct-connect stream initiation requests.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Bytestreams;

namespace Raldatro.DrareTro.Core.Bytestreams
{
	/// <summary>
	/// Bytestream profile for direct connections, usable in both directions.
	/// </summary>
	public class DirectConnectBytestreamProfile : BytestreamProfile
	{
		public DirectConnectBytestreamProfile() : base("http://raldatro.net/protocol/directconnect", BytestreamDirection.Both, BytestreamDirection.Both)
		{

		}

		/// <summary>
		/// Arguments pass unchanged into the request; nothing is checked here.
		/// </summary>
		public override StreamInitiationRequest CreateRequest(string streamID, string[] streamMethods, JabberID to)
		{
			return new DirectConnectStreamInitiationRequest(streamID, streamMethods, to);
		}
	
		
	}
}
