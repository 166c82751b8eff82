using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Bytestreams;

namespace Raldatro.DrareTro.Core.Message
{
	/// <summary>
	/// Summary description for Inband Bytestream packet
	/// </summary>
	public class InbandBytestreamMessage : AbstractMessagePacket, IInBandBytestreamData
	{

		private byte[]			_data;
		private int				_sequence;
		private string			_streamID;

		public InbandBytestreamMessage() : base()
		{ }

		public InbandBytestreamMessage( JabberID to) : base( to)
		{ }

		public InbandBytestreamMessage( JabberID to, byte[] data, int sequence, string streamID) :
			base( to)
		{
			Data = data;
			Sequence = sequence;
			StreamID = streamID;
		}

		public override Packet CreateInstance()
		{
			return new InbandBytestreamMessage();
		}

		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);

			XmlElement root = properties["message"];
			XmlElement datael = XMLNodeUtilities.GetCreateElement( 
				root,"data", "http://jabber.org/protocol/ibb", true);
			// Data goes out Base64 encoded, so bytes 01 02 03 become "AQID"; when Data is null, no
			// text is written.
			datael.SetAttribute(  "seq", Sequence.ToString() );
			datael.SetAttribute(  "sid", StreamID );
			if ( Data != null ) 
				datael.InnerText = Convert.ToBase64String( Data, 0, Data.Length );
		}

		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement root = XML.DocumentElement;
			
			// Any message holding an ibb data child matches, whatever else it contains.
			return ( root.Name == "message") && 
				(null != XMLNodeUtilities.GetElement( root, "data", "http://jabber.org/protocol/ibb"));
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);

			XmlElement root = properties["message"];
			XmlElement datael = XMLNodeUtilities.GetCreateElement( root,"data", "http://jabber.org/protocol/ibb", false);
			// Malformed Base64 makes FromBase64String throw FormatException; empty text yields an
			// empty array.
			Data = Convert.FromBase64String( datael.InnerText );
			StreamID = datael.GetAttribute( "sid");
			Sequence = XMLNodeUtilities.GetIntegerAttribute( datael, "seq");
		}

		public byte[] Data 
		{
			set { _data = value; }
			get { return _data; }
		}

		public int Sequence 
		{
			set { _sequence = value; }
			get { return _sequence; }
		}

		public string StreamID
		{
			set { _streamID = value; }
			get { return _streamID; }
		}
	}
}
