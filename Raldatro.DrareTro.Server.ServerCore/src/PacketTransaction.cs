/*
 * Carries one packet through the server's handler chain, together with the socket it arrived on,
 * routing information and two sticky outcome flags. Handled can only go from false to true, and
 * AllowOtherGatewaysToProcess only from true to false. Once any handler claims the packet or
 * blocks other gateways, no later handler can undo it.
 */
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.ServerCore
{
	public class PacketTransaction
	{
		public const int MAX_HANDLER_DEPTH = 10;
		
		public enum ForwardTo : int
		{
			DoNotForward=0,
			ForwardToForeignServer=1,
			ForwardtoClusterServer=2
		}

		public delegate void PacketTransactionCallbackDelegate(PacketTransaction pt);
		
		#region Member Vars
		private bool _handled;
		private Packet _packet;
		private ForwardTo _forwardPacketTo;
		private int _handlerDepth;
		private XMPPSocket _socket;
		private bool _wasRouted;
		private bool _allowOtherGatewaysToProcess = true;
		private string _routingID = string.Empty;
		#endregion

		#region Construction

		/// <summary>
		/// Without a socket argument the socket stays null, and without the routed argument
		/// WasRouted is false.
		/// </summary>
		public PacketTransaction(Packet P)
		{
			this.Packet = P;
			_wasRouted=false;
		}

		public PacketTransaction(Packet P, XMPPSocket sckt)
		{
			this.Packet = P;
			_socket = sckt;
			_wasRouted=false;
		}

		public PacketTransaction(Packet P, XMPPSocket sckt, bool routed)
		{
			this.Packet = P;
			_socket = sckt;
			_wasRouted=routed;
		}
		#endregion


		#region Properties
		public bool WasRouted
		{
			get{return _wasRouted;}
		}

		public XMPPSocket Socket
		{
			get{return _socket;}
			set{_socket = value;}
		}

		public int HandlerDepth
		{
			get{return _handlerDepth;}
			set{_handlerDepth = value;}
		}

		public string RoutingID
		{
			get{return _routingID;}
			set{_routingID = value;}
		}

		public ForwardTo ForwardPacketTo
		{
			get{ return _forwardPacketTo;}
			set { _forwardPacketTo = value;}
		}

		public Packet Packet
		{
			get{ return _packet;}
			set { _packet = value;}
		}

		public bool AllowOtherGatewaysToProcess
		{
			get {return _allowOtherGatewaysToProcess;}
			// ANDs the new value into the current one. For example, true set to false gives false,
			// and a later set to true leaves it false.
			set 
			{
				// this is an AND => Once false always false
			
				_allowOtherGatewaysToProcess &=value;
			}
		}

		public bool Handled
		{
			get{return _handled;}
			// ORs the new value in, so once true it stays true whatever is assigned later.
			set {_handled |= value;}
		}


		public void SetHandledTrueAllowTrue()
		{
			AllowOtherGatewaysToProcess = true;
			Handled = true;
		}

		public void SetHandledTrueAllowFalse()
		{
			AllowOtherGatewaysToProcess = false;
			Handled = true;
		}

		/// <summary>
		/// Because both flags are sticky, this has an effect only while they still hold their
		/// initial values. On a transaction already marked handled, Handled stays true.
		/// </summary>
		public void SetHandledFalseAllowTrue()
		{
			AllowOtherGatewaysToProcess = true;
			Handled = false;
		}

		/// <summary>
		/// On a transaction already marked handled, Handled stays true; only the gateway flag is
		/// forced to false.
		/// </summary>
		public void SetHandledFalseAllowFalse()
		{
			AllowOtherGatewaysToProcess = false;
			Handled = false;
		}
		#endregion
	}
}
