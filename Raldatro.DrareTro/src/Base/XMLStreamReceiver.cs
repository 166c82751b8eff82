using System;
using System.Xml;
using Raldatro.Attributes;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// The receiver process that receives and parses incoming XMPP content.
	/// 
	/// It implements the following specs:
	/// XMPP Core: Extensible Messaging and Presence Protocol (XMPP): Core 
	/// (awaiting publication as by September 2002 as RFC3920)
	/// http://ietf.org/internet-drafts/draft-ietf-xmpp-core-12.txt
	/// 
	///	XMPP Core: (newer specification) 
	/// http://ietf.org/internet-drafts/draft-ietf-xmpp-core-34.txt
	/// 
	/// Process responsible for receiving and parsing incoming XMPP data.
	/// </summary>
	[XmppReference("draft-ietf-xmpp-core-12.html_xmlstreams", "Description of XML Stream data read by the XML Stream receiver")]
	[XmppReference("draft-ietf-xmpp-core-12.html_def", "XML Schemas read by the XML Stream Receiver")]
	[Traceable(TraceLevel.Info)]
	public class XMLStreamReceiver: StreamParser
	{
		/// <summary>
		/// Counter for tracking XML exceptions
		/// </summary>
		static SafePerformanceCounter _exceptionCounter = null;

		/// <summary>
		/// The type of XMLStreamReceiver.
		/// </summary>
		static Type _myType = typeof(XMLStreamReceiver);

		/// <summary>
		/// Counter for the total packets received
		/// </summary>
		static SafePerformanceCounter _packetsReceivedCounter = null;

		/// <summary>
		/// Counter for the total packets received per second.
		/// </summary>
		static SafePerformanceCounter _packetsReceivedPerSecondCounter = null;

		/// <summary>
		/// Counter for the total amount of time spent searching for XML messages
		/// </summary>
		static SafePerformanceCounter	_timeSearchingForPacketCounter = null;
		/// <summary>
		/// Base counter for the average-time counter; each sample adds elapsed ticks to the first
		/// and one to this.
		/// </summary>
		static SafePerformanceCounter	_timeSearchingForPacketCounterBase = null;
        
		static XMLStreamReceiver()
		{
			// Counters are created once per type; Start creates them again.
			InitializeCounters();
		}

		/// <summary>
		/// Constructs a new instance of XMLStreamReceiver
		/// </summary>
		/// <param name="packetProc">The packet processor this XML 
		/// stream receiver should utilize</param>
		public XMLStreamReceiver(PacketProcessor packetProc)
			:base(packetProc)
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceInfo(Category, _myType, "Creating new XML Stream Receiver.");
		}

		/// <summary>
		/// Constructs a new instance of XMLStreamReceiver
		/// </summary>
		/// <param name="packetProc">The packet processor this XML stream 
		/// receiver should utilize</param>
		/// <param name="runAsServer">Indicates whether or not the stream 
		/// should be run as a server or a client.</param>
		public XMLStreamReceiver(PacketProcessor packetProc, bool runAsServer)
			:base(packetProc, runAsServer)
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceInfo(Category, _myType, "Creating new XML Stream Receiver.");
		}

		/// <summary>
		/// Checks for an XML node in the XML character buffer
		/// </summary>
		private void CheckForXMLPacket(XMPPBuffer dataToParse, long socketID)
		{
			if (!UnPaused)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceInfo ("Pausing XML Stream Receiver", _myType);
				
				// Blocks the receive thread until unpaused, so data waits in the buffer instead of
				// being parsed.
				SpinWaitUnPaused();

				if (WTrace.TraceEnabled)
					WTrace.TraceInfo ("UnPausing XML Stream Receiver", _myType);
			}

			if (Shutdown)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceInfo (_myType, "Shutting down, aborting XML Packet Check on Socket {0}", new object[] {socketID});

				return;
			}

			// Set only when the buffer is fully consumed; a partial packet left behind stops the
			// loop by break instead.
			bool				exitParseLoop;
			
			do
			{
				string ResultingXMLNode = null;
				exitParseLoop = false;
				
				try
				{
					long				startTime = PerformanceMonitors.QueryPerformanceCounter();
					string				DataString = String.Empty;
					DataString = dataToParse.ToString();
					int					EndIndex = 0;
					// -1 means no packet start anywhere in the buffered text.
					int					StartIndex = XMLNodeUtilities.GetPacketStartIndex(DataString);
					bool FoundPacket;
				
					// If there is no packet start at all, lets throw our buffer out; anything but whitespace is invalid
					if (StartIndex == -1)
					{
						// The buffer is cleared before throwing, so the invalid text is not parsed
						// again on the next call.
						dataToParse.Clear();

						if (!XMLNodeUtilities.IsAllXMLWhitespace(DataString))
						{
							if (WTrace.TraceEnabled)
								WTrace.TraceWarning("XML Parsing", _myType, "Invalid XML found in buffer on socket {0}: {1}", socketID, DataString);

							throw new XmlException("Invalid XML Received", null);
						}

						// Whitespace only: nothing to do, so the loop exits without counting a
						// packet.
						FoundPacket = false;
					}
					else
					{
						FoundPacket = true;

						// May clear FoundPacket when the data holds only an incomplete packet; the
						// text then stays buffered for more bytes.
						CheckForXMLPacketNesting (socketID, ref ResultingXMLNode, DataString, ref EndIndex, StartIndex, ref FoundPacket);
					}
					
					// The packets are processed in their respective methods that get called on an as-needed basis above. 
					// All that happens here is the found packet is resolved from the buffer.
					if (FoundPacket)
					{
						if (_packetsReceivedCounter != null)
							_packetsReceivedCounter.Increment();
						if (_packetsReceivedPerSecondCounter != null)
							_packetsReceivedPerSecondCounter.Increment();
						// Removes only the consumed prefix; e.g. with 120 chars buffered and
						// EndIndex 80, 40 chars remain for the next pass.
						dataToParse.Remove(0, EndIndex);

						if (dataToParse.Length == 0)
							exitParseLoop = true;
					}
					else
						break;
				
					// Timing is recorded only for found packets; the break paths skip it.
					if (_timeSearchingForPacketCounter != null)
						_timeSearchingForPacketCounter.IncrementBy(PerformanceMonitors.QueryPerformanceCounter() - startTime);
					if (_timeSearchingForPacketCounterBase != null)
						_timeSearchingForPacketCounterBase.Increment();
				}
				catch (XmlException ex)
				{
					if (_exceptionCounter != null)
						_exceptionCounter.Increment();
					
					if (WTrace.TraceEnabled)
						WTrace.TraceError(Category, _myType, "XML Exception while checking for an XML Packet: {0}", ex);

					// Any failure stops parsing this buffer and is reported to the packet
					// processor with the socket ID.
					this.PacketProcessor.OnAsynchronousException(ex, socketID);
					break;
				}
				catch (Exception ex)
				{
					if (_exceptionCounter != null)
						_exceptionCounter.Increment();
					
					if (WTrace.TraceEnabled)
						WTrace.TraceError(Category, _myType, "Exception while checking for an XML Packet: {0}", ex);

					this.PacketProcessor.OnAsynchronousException(new XMPPSocketException(socketID, "Exception while checking for an XML Packet.", ex), socketID);
					break;
				}
			} while (!exitParseLoop);
		}

		private void CheckForXMLPacketNesting(long socketID, ref string ResultingXMLNode, string DataString, ref int EndIndex, int StartIndex, ref bool FoundPacket)
		{
			// Up to 10 tries; each XmlException retries the same input, and if all fail
			// the last XmlException is rethrown.
			for (int Attempts=1; Attempts <= 10; Attempts++)
			{
				try
				{
					// Order matters: preprocessor instructions, then full nodes, then stream open,
					// then stream close.
					if (XMLNodeUtilities.ParseAsPreProcessor(DataString, StartIndex, ref EndIndex, ref ResultingXMLNode))
					{
						this.PacketProcessor.OnIncomingXML(ResultingXMLNode, socketID);
						ProcessXMLPreProcessor(ResultingXMLNode, socketID);
					}
					else if (XMLNodeUtilities.ParseAsNode(DataString, StartIndex, ref EndIndex, ref ResultingXMLNode))
					{
						this.PacketProcessor.OnIncomingXML(ResultingXMLNode, socketID);
						ProcessXMLPacket(ResultingXMLNode, socketID);
					}
					else if (XMLNodeUtilities.ParseAsStreamOpen(DataString, StartIndex, ref EndIndex, ref ResultingXMLNode))
					{
						this.PacketProcessor.OnIncomingXML(ResultingXMLNode, socketID);
						ProcessXMLStreamOpen(ResultingXMLNode, socketID);
					}
					else if (XMLNodeUtilities.ParseAsStreamClose(DataString, StartIndex, ref EndIndex, ref ResultingXMLNode))
					{
						this.PacketProcessor.OnIncomingXML(ResultingXMLNode, socketID);
						ProcessXMLStreamClose(ResultingXMLNode, socketID);
					}
					else
						FoundPacket = false;
				}
				catch (XmlException ex)
				{
					// An XMLException really only tells us that the server didn't give us a clean packet.
					// Since the performance of this loop is critical, trucking the stack trace into output
					// really only busies out the server.
					if (WTrace.TraceEnabled)
						WTrace.TraceVerbose("XML Parser", _myType, "Ignored XML Exception while parsing for element on iteration {0}: {1}", Attempts.ToString(), ex);
				
					// Try again until the attempts run out.
					if (Attempts == 10)
						throw;
					continue;
				}

				// Any try that completes without an XmlException, found or not, ends the retries.
				break;
			}
		}

		/// <summary>
		/// Disposes of all resources and shuts down the object.
		/// </summary>
		public override void Dispose()
		{
			// Counters are static, so disposing one receiver disposes them for every instance.
			if (State != ManageableState.Stopped)
				Stop();

			if (_timeSearchingForPacketCounter != null)
				_timeSearchingForPacketCounter.Dispose();
			if (_timeSearchingForPacketCounterBase != null)
				_timeSearchingForPacketCounterBase.Dispose();

			if (_packetsReceivedCounter != null)
				_packetsReceivedCounter.Dispose();

			if (_packetsReceivedPerSecondCounter != null)
				_packetsReceivedPerSecondCounter.Dispose();

			if (_exceptionCounter != null)
				_exceptionCounter.Dispose();
		}

		/// <summary>
		/// Initializes the XMLStreamReceiver Performance Counters
		/// </summary>
		private static void InitializeCounters()
		{
			try
			{
				_packetsReceivedCounter = PerformanceMonitors.Instance.GetPerformanceCounter("XML Packets Received");
				// Only some counters are zeroed; the per-second counter keeps its raw value.
				_packetsReceivedCounter.RawValue = 0;

				_packetsReceivedPerSecondCounter = PerformanceMonitors.Instance.GetPerformanceCounter("XML Packets Received / Sec");

				_timeSearchingForPacketCounter = PerformanceMonitors.Instance.GetPerformanceCounter("Average Time Looking for XML Packet");
				_timeSearchingForPacketCounterBase	= PerformanceMonitors.Instance.GetPerformanceCounter("Average Time Looking for XML Packet Base");

				_exceptionCounter = PerformanceMonitors.Instance.GetPerformanceCounter("Exception Counter");

				_timeSearchingForPacketCounter.RawValue = 0;
				_timeSearchingForPacketCounterBase.RawValue = 0;

				PerformanceMonitors.Instance.GetPerformanceCounter("Bytes Received").RawValue = 0;

				// Fetches the exception counter a second time and overwrites the first reference.
				_exceptionCounter = PerformanceMonitors.Instance.GetPerformanceCounter("Exception Counter");
			}
			catch (Exception ex)
			{
				// Failures are traced and swallowed, so fields can stay null and later Increment
				// calls would throw.
				if (WTrace.TraceEnabled)
					WTrace.TraceError(_myType, "Unable to create Performance Counters: {0}", ex);
			}
		}

		/// <summary>
		/// Parses the incoming buffer list and sends complete XML packets up the receive
		/// processing chain.
		/// </summary>
		/// <param name="dataToParse">The part of the data to be parsed.</param>
		/// <param name="socketID">The id of the socket the data was received on.</param>
		public override void ParseData(XMPPBuffer dataToParse, long socketID)
		{
			CheckForXMLPacket(dataToParse, socketID);
		}

		/// <summary>
		/// Sends a complete XML node up the processing chain (and is implemented to 
		/// prevent multiple checks in the main part of the method).
		/// </summary>
		/// <param name="xmlData">The data to be sent up the chain</param>
		/// <param name="socketID">The ID of the socket the packet was received on.</param>
		private void ProcessXMLPacket(string xmlData, long socketID)
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(Category, _myType, "Sending an XML Packet up the processing chain: {0}", xmlData);
            
			this.PacketProcessor.OnXMLPacket(xmlData, socketID);
		}

		/// <summary>
		/// Sends a complete XML PreProcessor node up the processing chain (and is implemented to 
		/// prevent multiple checks in the main part of the method).
		/// </summary>
		/// <param name="xmlData">The data to be sent up the chain</param>
		/// <param name="socketID">The ID of the socket the packet was received on.</param>
		private void ProcessXMLPreProcessor(string xmlData, long socketID)
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(Category, _myType, "Sending an XML PreProcessor Command up the processing chain: {0}", xmlData);
            
			this.PacketProcessor.OnXMLPreProcessor(xmlData, socketID);
		}

		/// <summary>
		/// Sends a complete XML StreamClose node up the processing chain (and is implemented to 
		/// prevent multiple checks in the main part of the method).
		/// </summary>
		/// <param name="xmlData">The data to be sent up the chain</param>
		/// <param name="socketID">The ID of the socket the packet was received on.</param>
		private void ProcessXMLStreamClose(string xmlData, long socketID)
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(Category, _myType, "Sending an XML Stream Close up the processing chain: {0}", xmlData);
            
			this.PacketProcessor.OnXMLStreamClose(xmlData, socketID);
		}

		/// <summary>
		/// Sends a complete XML StreamOpen node up the processing chain (and is implemented to 
		/// prevent multiple checks in the main part of the method).
		/// </summary>
		/// <param name="xmlData">The data to be sent up the chain</param>
		/// <param name="socketID">The ID of the socket the packet was received on.</param>
		private void ProcessXMLStreamOpen(string xmlData, long socketID)
		{
			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose(Category, _myType, "Sending an XML Stream Open up the processing chain: {0}", xmlData);
            
			this.PacketProcessor.OnXMLStreamOpen(xmlData, socketID);
		}

		/// <summary>
		/// Starts and enables execution of the XMLStreamReceiver.
		/// </summary>
		public override void Start()
		{
			// Counters are re-created and reset on every start, clearing totals from earlier runs.
			InitializeCounters();

			base.Start();
		}
	}
}
