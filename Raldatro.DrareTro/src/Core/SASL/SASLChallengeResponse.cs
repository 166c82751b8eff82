using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.SASL
{
	/// <summary>
	/// The SASL challenge a server sends during an exchange, its data base 64 encoded.
	/// </summary>
	public sealed class SASLChallengeResponse : SASLPacket
	{
		private string _SASLChallenge = String.Empty;

		public SASLChallengeResponse() : base()
		{
		}

		public SASLChallengeResponse(long socketID) : base()
		{
			SocketID = socketID;
		}

		public SASLChallengeResponse(string SASLChallenge) : base()
		{
			_SASLChallenge = SASLChallenge;
		}

		public SASLChallengeResponse(long socketID, string SASLChallenge) : base()
		{
			SocketID = socketID;
			_SASLChallenge = SASLChallenge;
		}

		public override Packet CreateInstance()
		{
			return new SASLChallengeResponse();
		}

		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);
			XMLNodeUtilities.SetElementTextDontRemove(properties["challenge"], _SASLChallenge);
		}

		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement elem = XML.DocumentElement;
			return elem.Name.Equals("challenge") && elem.NamespaceURI == SASL_NAMESPACE_URN;
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);
			_SASLChallenge = XMLNodeUtilities.GetNodeText(properties["challenge"]);
		}

		public string SASLChallenge
		{
			get { return _SASLChallenge; }
			set { _SASLChallenge = value; }
		}

		public override XmlDocument XMLSkeleton
		{
			get
			{
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.CreateElement("challenge", SASL_NAMESPACE_URN));
				return doc;
			}
		}
	}
}
