using Raldatro.Trace;
using Raldatro.DrareTro.Base;
using System.Net.Sockets;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Container of the outgoing Data to a socket, and the socket to where to send send the data.
	/// </summary>
	internal class OutgoingPacket
	{
		/// <summary>
		/// All fields are set once in the constructor and are read-only afterwards.
		/// </summary>
		private string _Data;
		private XMPPSocket _destSocket;
		private int _ID;

		/// <summary>
		/// Construct an OutgoingPacket, denoting the information to a sent back to a particular socket. 
		/// </summary>
		/// <param name="ID">Unqiue ID identifying </param>
		/// <param name="Data">The data of the outgoing packet.</param>
		/// <param name="destSocket">The socket to where to send the respones.</param>
		public OutgoingPacket( int ID, string Data, XMPPSocket destSocket )
		{
			this._Data = Data;
			this._ID = ID;
			this._destSocket = destSocket;
		}

		/// <summary>
		/// Gets the outgoing packet's Data.
		/// </summary>
		public string Data
		{
			get
			{
				return this._Data;
			}
		}

		/// <summary>
		/// Gets the destination socket of the packet.
		/// </summary>
		public XMPPSocket DestinationSocket
		{
			get
			{
				return this._destSocket;
			}
		}

		/// <summary>
		/// Gets the unique ID of this outgoing packet response.
		/// </summary>
		public int ID
		{
			get
			{
				return this._ID;
			}
		}
	}
}
