using System;
using System.Text;
using System.Threading;
using System.Security.Cryptography.X509Certificates;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// This class provides the basis for working with parsing streams of information
	/// as they pertain to XMPP servers or clients. This class is the baseclass for
	/// all stream parsing. Extensions of this class should handle specialized knowledge
	/// of how to properly process incoming strings, and dump the associated packets to
	/// a PacketProcessor.
	/// </summary>
	/// <remarks>Example:</remarks>
	/// <A HREF="../Code/StreamBaseExample.cs">Code Example</A>
	/// <code>
	/// <I>(Please see the above example link for the full example.)</I>
	///	public class PeekabooStreamParser : StreamParser
	///	{
	///		public override void ParseData(StringBuilder dataToParse, long socketID)
	///		{
	///			lock (Shutdown)
	///			{
	///				if (Shutdown)
	///					return;
	///	
	///				int peekabooFind = (dataToParse.ToString().IndexOf(PEEKABOO_REFERENCE, PEEKABOO_SEEKPOINT));
	///				while (peekabooFind >= 0)
	///				{
	///					Console.WriteLine(String.Format("PeekabooStreamParser: Received Peekaboo Message. [{0}]", dataToParse.Length));
	///					dataToParse.Remove(0,peekabooFind + PEEKABOO_MATCH_LENGTH);
	///	
	///					PeekabooPacket pp = new PeekabooPacket();
	///					pp.DecompressedXMLLength = PEEKABOO_MATCH_LENGTH;
	///					pp.SocketID = socketID;
	///					base.PacketProcessor.DemandPacketIO(pp);
	///	
	///					peekabooFind = (dataToParse.ToString().IndexOf(PEEKABOO_REFERENCE, PEEKABOO_SEEKPOINT));
	///				}
	///			}
	///		}
	///	}
	/// </code>
	public abstract class StreamParser : IManageable, IDisposable
	{
		private PacketProcessor _packetProcessor;
		private bool _serverMode;
		/// <summary>
		/// Volatile because Stop and Pause run on other threads than the parsing loop that reads
		/// these flags.
		/// </summary>
		private volatile bool _shutdown;

		private ManageableState _state;
		private volatile bool _unpaused;

		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Constructs an instance of StreamParser.
		/// </summary>
		public StreamParser() : base()
		{
			this._state = ManageableState.Stopped;
			// True means not paused, so SpinWaitUnPaused returns at once on a new parser.
			_unpaused = true; // pause flag, if we're not paused, we're unpaused.
		}
		//------------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Constructs an instance of the StreamParser that works as a derivation of the 
		/// abstract class. This constructor accepts a reference to a PacketProcessor that
		/// will act as a sink for XML packets. The parser itself should parse
		/// the XML stream and construct the packets and dump them to the PacketProcessor.
		/// </summary>
		public StreamParser(PacketProcessor packetProcessor) : base()
		{
			_state = ManageableState.Stopped;
			_unpaused = true; // pause flag, if we're not paused, we're unpaused.
			_packetProcessor = packetProcessor;
		}
		//------------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Constructs a StreamParser that should or shouldn't act as a server.
		/// </summary>
		public StreamParser(PacketProcessor packetProcessor, bool serverMode) : base()
		{
			_state = ManageableState.Stopped;
			_unpaused = true; // pause flag, if we're not paused, we're unpaused.
			_packetProcessor = packetProcessor;
			this._serverMode = serverMode;
		}
		//------------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------------
		/// <summary>
		/// This method will parse the data and send parsed XmlPackets out to the
		/// PacketProcessor specified in the constructor.
		/// The derived StreamParser class must know about how to pull information out o the stream.
		/// </summary>
		/// <param name="dataToParse">The data to parse.</param>
		/// <param name="socketID">The socket that the data came in on.</param>
		public abstract void ParseData ( XMPPBuffer dataToParse, long socketID );
		//------------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------------		
		/// <summary>
		/// Deterministically disposes the resources of the class.  No need to finalize if we dispose.
		/// </summary>
		public virtual void Dispose()
		{
			// Stop is skipped when the parser is already stopped. There is no finalizer, so
			// disposal does nothing else.
			if (this.State != ManageableState.Stopped)
			{
				Stop();
			}
		}
		//------------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Pauses the StreamParser if it's possible to.
		/// </summary>
		public virtual void Pause()
		{
			// Once shut down, a pause does not clear the flag, so waiters in SpinWaitUnPaused are
			// not held. The state still reports Paused.
			if (!_shutdown) // don't try to pause it if we're shutting it down.
				_unpaused = false;
			_state = ManageableState.Paused;
		}
		//------------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Resumes a Paused StreamParser.
		/// </summary>
		public virtual void Resume()
		{
			// Resuming is visible only between these two writes. Other threads may see it pass in
			// a moment.
			_state = ManageableState.Resuming;
			_unpaused = true;
			_state = ManageableState.Started;
		}
		//------------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------------
		/// <summary>
		/// If the StreamParser is paused, this method will "spin" and wait until its un-paused.
		/// Call this method to just go ahead and wait until the object is un-paused if you need
		/// to check the _unpaused flag.
		/// </summary>
		public void SpinWaitUnPaused()
		{
			//Just spin and wait for UnPaus
			while (!_unpaused) 
				System.Threading.Thread.Sleep(1);
		}
		//------------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------------
		/// <summary>
		/// IManageable interface. Starts or resumes a StreamParser. 
		/// </summary>
		public virtual void Start()
		{
			// Clears shutdown and pause together, so a parser that was paused and stopped starts
			// running again.
			_shutdown = false;
			_unpaused = true;
			_state = ManageableState.Started;
		}
		//------------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Stops a StreamParser.
		/// </summary>
		public virtual void Stop()
		{
			_shutdown = true;
			// Set to true so that threads waiting in SpinWaitUnPaused wake and see the shutdown.
			_unpaused = true; // Makes sure we shut down if we're paused.
			_state = ManageableState.Stopped;
		}
		//------------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets "Server" when running in server mode, "Client" otherwise.
		/// </summary>
		public string Category
		{
			get 
			{
				if (this._serverMode)
					return "Server";
				return "Client";
			}
		}
		//------------------------------------------------------------------------------------------

		//------------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the state of the object.
		/// </summary>
		public ManageableState ManageableState
		{
			get { return _state; }
		}
		//------------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the PacketProcessor to which the object forwards packets.
		/// </summary>
		protected PacketProcessor PacketProcessor
		{
			get { return _packetProcessor; }
		}
		//------------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the flag representing whether the object runs in server mode.
		/// </summary>
		protected bool ServerMode
		{
			get { return _serverMode; }
		}

		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the flag to determine if the object has been shutdown.
		/// </summary>
		protected bool Shutdown
		{
			get { return _shutdown; }
		}

		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the ManageableState of the object.
		/// </summary>
		protected ManageableState State
		{
			get { return _state; }
		}
		//------------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the flag representing if the object has been paused.
		/// </summary>
		protected bool UnPaused
		{
			get { return _unpaused; }
		}
		//------------------------------------------------------------------------------------------
	}
}
