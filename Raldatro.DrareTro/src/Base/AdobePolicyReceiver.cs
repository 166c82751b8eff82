using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Stream;
using Raldatro.Trace;
using Raldatro.Attributes;
using System.Diagnostics;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// The AdobePolicyReceiver provices a receiver for GLOBAL policy
	/// files used to open up potential access to applications served
	/// over one of the DrareTro for Suns.
	/// </summary>
	[TraceableAttribute(Raldatro.Trace.TraceLevel.AllInformation)]
	public class AdobePolicyReceiver: StreamParser
	{
		/// <summary>
		/// Shared by every receiver and never cleared, so a file change is not seen until the
		/// process restarts. Access is not locked.
		/// </summary>
		private static Dictionary<string, string> _cachedPolicies = new Dictionary<string, string>();
		private static Type _myType = typeof(AdobePolicyReceiver);


		/// <summary>
		/// AdobePolicyReceiver Constructor
		/// </summary>
		/// <param name="packetProc"></param>
		/// <param name="runAsServer">The AdobePolicyReceiver must be run as server. This argument should always be true. It serves no other purpose.</param>
		public AdobePolicyReceiver(PacketProcessor packetProc, bool runAsServer) : base (packetProc )
		{
			// The runAsServer value is not passed on to the base, so ServerMode stays false and
			// Category reports "Client".
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo("Creating new Adobe Policy Receiver.", _myType);
			}
		}

		public override void ParseData(XMPPBuffer dataToParse, long socketID)
		{
			// Uses the policy file set on the socket by its listener.
			this.ParseData(dataToParse, socketID, this.PacketProcessor.SocketManager.Sockets[socketID].AdobePolicyFilename);
		}

		///<summary>
		/// Sends the policy read from the given file to the socket and closes the socket.
		///</summary>
		public void ParseData(XMPPBuffer dataToParse, long socketID, string policyFilename)
		{
			string policy;
			// A failed read also caches the empty string, so later requests for the same file do
			// not retry it.
			if (_cachedPolicies.TryGetValue(policyFilename, out policy) == false)
			{
				policy = ReadPolicy(policyFilename);
				// Two threads missing the cache at the same time can both call Add, and the second
				// throws on the duplicate key.
				_cachedPolicies.Add(policyFilename, policy);
			}
			// The reply is the whole policy. The incoming data is not inspected, and the socket is
			// closed right after the send.
			this.PacketProcessor.SocketManager.Sockets[socketID].Send(policy);
			this.PacketProcessor.SocketManager.Sockets[socketID].Close();
		}

		/// <summary>
		/// Reads policy file specified by <paramref name="filename"/>
		/// and returns it as a string.
		/// </summary>
		///
		/// <returns>Returns a string with the policy.xml file </returns>
		///
		public string ReadPolicy(string filename)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceInfo(_myType,"Reading Adobe Policy File from {0}.", filename);
			}

			StreamReader policyReader;
			try
			{
				// Open failures are logged and turned into an empty policy rather than thrown.
				policyReader = File.OpenText(filename);
			}
			catch (Exception e)
			{
				if (WTrace.TraceEnabled)
				{
					WTrace.TraceError(_myType, "Error reading Adobe Policy File from {0}. Exception is {1}", filename, e.ToString());
				}
				return string.Empty;
			}

			StringBuilder sb = new StringBuilder();
			string line = null;

			using (policyReader)
			{
				// ReadLine drops line breaks, so the lines are joined with no separator. A file of
				// "<a>" then "<b/>" gives "<a><b/>".
				while ((line = policyReader.ReadLine()) != null)
					sb.Append(line);
			}

			return sb.ToString();
		}

	}//Adobe_Policy
}//namespace
