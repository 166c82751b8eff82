/*
 * Base for IQ get packets. Every constructor fixes the IQ type to get, uses query as the child
 * element when none is given, and may record a response packet type. When a response arrives,
 * CreateResponsePacket uses that type to build a typed response, and otherwise defers to the base
 * class.
 */
using System;
using System.Xml;
using System.Xml.XPath;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ
{
	/// <summary>
	/// Summary description for IQGetPacket.
	/// </summary>
	public abstract class IQGetPacket : IQPacket
	{
		/// <summary>
		/// Null unless a constructor or the ResponsePacketType setter supplies a type. The type
		/// needs a public parameterless constructor for Activator.CreateInstance to succeed.
		/// </summary>
		Type	_responsePacketType	= null;

		public IQGetPacket() : base( IQTypeEnum.get )
		{
		}

		public IQGetPacket( string namespaceURI ) : base( IQTypeEnum.get, namespaceURI, "query" )
		{
		}

		public IQGetPacket( string namespaceURI, JabberID toJID ) : base( IQTypeEnum.get, namespaceURI, "query", toJID )
		{
		}

		public IQGetPacket( string namespaceURI, string childElement ) : base( IQTypeEnum.get, namespaceURI, childElement )
		{
		}

		public IQGetPacket( string namespaceURI, Type respPacketType ) : base( IQTypeEnum.get, namespaceURI, "query" )
		{
			this._responsePacketType	= respPacketType;
		}

		public IQGetPacket( string namespaceURI, JabberID toJID, JabberID fromJID ) : base( IQTypeEnum.get, namespaceURI, "query", toJID, fromJID )
		{
		}

		public IQGetPacket( string namespaceURI, string childElement, JabberID toJID ) : base( IQTypeEnum.get, namespaceURI, childElement, toJID )
		{
		}

		public IQGetPacket( string namespaceURI, string childElement, Type respPacketType ) : base( IQTypeEnum.get, namespaceURI, childElement )
		{
			this._responsePacketType	= respPacketType;
		}

		public IQGetPacket( string namespaceURI, Type respPacketType, JabberID toJID ) : base( IQTypeEnum.get, namespaceURI, "query", toJID )
		{
			this._responsePacketType	= respPacketType;
		}

		public IQGetPacket(string namespaceURI, string childElement, JabberID toJID, JabberID fromJID ) : base( IQTypeEnum.get, namespaceURI, childElement, toJID, fromJID )
		{
		}

		public IQGetPacket( string namespaceURI, string childElement, Type respPacketType, JabberID toJID ) : base( IQTypeEnum.get, namespaceURI, childElement, toJID )
		{
			this._responsePacketType	= respPacketType;
		}

		public IQGetPacket( string namespaceURI, Type respPacketType, JabberID toJID, JabberID fromJID ) : base( IQTypeEnum.get, namespaceURI, "query", toJID, fromJID )
		{
			this._responsePacketType	= respPacketType;
		}

		public IQGetPacket(string namespaceURI, string childElement, Type respPacketType, JabberID toJID, JabberID fromJID ) : base( IQTypeEnum.get, namespaceURI, childElement, toJID, fromJID )
		{
			this._responsePacketType	= respPacketType;
		}

		/// <summary>
		/// If the stored type yields an IQPacket, that new instance goes with the response XML to
		/// CreateStandardResponse. A type that is not an IQPacket is instantiated and then dropped,
		/// and the base class builds the response instead. The isolate flag is only passed on along
		/// that fallback path.
		/// </summary>
		public override Packet CreateResponsePacket(XmlDocument responseXML, ref bool isolate)
		{
			if ( this._responsePacketType != null )
			{
				object respPacketInstance = System.Activator.CreateInstance( this._responsePacketType );

				if ( respPacketInstance is IQPacket )
				{
					// OK, we have an IQ packet that is the response type....
					// So create this packet response and return it....
					return IQPacket.CreateStandardResponse( responseXML, (IQPacket) respPacketInstance );
				}
			}
			return base.CreateResponsePacket( responseXML, ref isolate );
		}

		#region Properties

		public Type ResponsePacketType
		{
			get{ return this._responsePacketType; }
			set{ this._responsePacketType = value; }
		}
		#endregion
	}
}
