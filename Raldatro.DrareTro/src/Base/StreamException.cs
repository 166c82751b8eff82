/*
 * Base for XMPP stream-level errors, holding a condition type and the ID of the socket it occurred
 * on. It converts between the enum, the condition element names and stream:error XML. The static
 * factory picks a concrete subclass from a received error packet and fills it through
 * SetProperties. GetProperties writes the other way into the element that XMLSkeleton builds, and
 * Clone and LoadXML round-trip through that XML. The two name/enum switches, the name check and
 * the factory switch list the same twenty-four conditions and must be changed together.
 */
using System;
using System.Xml;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ConfigurationManagement;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Base class for exceptions that represent XMPP stream-level errors.
	/// </summary>
	[Serializable]
	[Traceable(TraceLevel.Resource)]
	public abstract class StreamException : XMPPException, IPersistable, ICloneable
	{
		/// <summary>
		/// Keys shared by GetObjectData and the serialization constructor; the text key is also the
		/// element name of the readable text child in the XML form.
		/// </summary>
		private const string _errorTypeSerialization	= "errorType";
		private const string _socketIDSerialization		= "socketID";
		private const string _textSerialization			= "text"; 

		private StreamExceptionTypeEnum _errorType;
		/// <summary>
		/// Holds -1 until a socket ID is supplied; every constructor starts from -1.
		/// </summary>
		private long _socketID;

		public StreamException()
		{
			// -1 marks that no socket is associated; the constructors that take a socket ID
			// overwrite it straight after.
			this._socketID = -1;
		}
		
		public StreamException(long socketID)
		{
			this._socketID = -1;
			this.SocketID = socketID;
		}
		
		public StreamException(string description)
			:base(description)
		{
			this._socketID = -1;
		}
		
		public StreamException(long socketID, string description)
			:base(description)
		{
			this._socketID = -1;
			this.SocketID = socketID;
		}
		
		/// <summary>
		/// Reads the keys that GetObjectData writes, so both sides must use the same constants or
		/// the lookup fails during deserialization.
		/// </summary>
		protected StreamException(SerializationInfo info, StreamingContext context) 
			: base(info, context)
		{
			this._socketID = -1;

			this._errorType = (StreamExceptionTypeEnum)info.GetValue(_errorTypeSerialization, typeof(StreamExceptionTypeEnum));
			this._socketID = info.GetInt64(_socketIDSerialization);
		}

		public StreamException(string description, Exception innerException) 
			: base(description, innerException)
		{
			this._socketID = -1;
		}

		/// <summary>
		/// Chains to the (socketID, description) overload, which sets the socket, and then records
		/// the condition type.
		/// </summary>
		public StreamException(long socketID, string description, StreamExceptionTypeEnum errorType) 
			: this(socketID, description)
		{
			this.ErrorType = errorType;
		}

		public StreamException(long socketID, string description, StreamExceptionTypeEnum errorType, Exception innerException) 
			: base(description, innerException)
		{
			this._socketID = -1;
			this.SocketID = socketID;
			this.ErrorType = errorType;
		}

		/// <summary>
		/// customExceptionInfo goes to the XMPPException base; GetProperties appends that element
		/// after the text child.
		/// </summary>
		public StreamException(long socketID, string description, StreamExceptionTypeEnum errorType, XmlElement customExceptionInfo)
			: base(description, customExceptionInfo)
        {
			this._socketID = -1;
			this.SocketID = socketID;
			this.ErrorType = errorType;
		}

		public StreamException(long socketID, string description, StreamExceptionTypeEnum errorType, Exception innerException, XmlElement customExceptionInfo)
			: base(description, innerException, customExceptionInfo)
		{
			this._socketID = -1;
			this.SocketID = socketID;
			this.ErrorType = errorType;
		}

		
		/// <summary>
		/// Matches exactly and case-sensitively. Any other name throws, so SetProperties and the
		/// factory check IsValidStreamExceptionTypeName before calling this.
		/// </summary>
		public static StreamExceptionTypeEnum ConvertStreamExceptionTypeStringToEnum(string StreamExceptionTypeString)
		{
			switch (StreamExceptionTypeString)
			{
				case "bad-format":
					return StreamExceptionTypeEnum.BadFormat;
				case "bad-namespace-prefix":
					return StreamExceptionTypeEnum.BadNamespacePrefix;
				case "conflict":
					return StreamExceptionTypeEnum.Conflict;
				case "connection-timeout":
					return StreamExceptionTypeEnum.ConnectionTimeout;
				case "host-gone":
					return StreamExceptionTypeEnum.HostGone;
				case "host-unknown":
					return StreamExceptionTypeEnum.HostUnknown;
				case "improper-addressing":
					return StreamExceptionTypeEnum.ImproperAddressing;
				case "internal-server-error":
					return StreamExceptionTypeEnum.InternalServerError;
				case "invalid-from":
					return StreamExceptionTypeEnum.InvalidFrom;
				case "invalid-id":
					return StreamExceptionTypeEnum.InvalidID;
				case "invalid-namespace":
					return StreamExceptionTypeEnum.InvalidNamespace;
				case "invalid-xml":
					return StreamExceptionTypeEnum.InvalidXML;
				case "nonmatching-hosts":
					return StreamExceptionTypeEnum.NonMatchingHosts;
				case "not-authorized":
					return StreamExceptionTypeEnum.NotAuthorized;
				case "policy-violation":
					return StreamExceptionTypeEnum.PolicyViolation;
				case "remote-connection-failed":
					return StreamExceptionTypeEnum.RemoteConnectionFailed;
				case "resource-constraint":
					return StreamExceptionTypeEnum.ResourceConstraint;
				case "see-other-host":
					return StreamExceptionTypeEnum.SeeOtherHost;
				case "system-shutdown":
					return StreamExceptionTypeEnum.SystemShutdown;
				case "undefined-condition":
					return StreamExceptionTypeEnum.UndefinedCondition;
				case "unsupported-encoding":
					return StreamExceptionTypeEnum.UnsupportedEncoding;
				case "unsupported-stanza-type":
					return StreamExceptionTypeEnum.UnsupportedStanzaType;
				case "unsupported-version":
					return StreamExceptionTypeEnum.UnsupportedVersion;
				case "xml-not-well-formed":
					return StreamExceptionTypeEnum.XMLNotWellFormed;
				default:
					// For example, "Conflict" with a capital letter, or an empty string, ends up
					// here.
					throw(new UnknownExceptionTypeException(StreamExceptionTypeString));
			}
		}

		/// <summary>
		/// Inverse of ConvertStreamExceptionTypeStringToEnum; an unlisted value yields an empty
		/// string instead of throwing.
		/// </summary>
		public static string ConvertStreamExceptionTypeEnumToString(StreamExceptionTypeEnum StreamExceptionType)
		{
			switch (StreamExceptionType)
			{
				case StreamExceptionTypeEnum.BadFormat:
					return "bad-format";
				case StreamExceptionTypeEnum.BadNamespacePrefix:
					return "bad-namespace-prefix";
				case StreamExceptionTypeEnum.Conflict:
					return "conflict";
				case StreamExceptionTypeEnum.ConnectionTimeout:
					return "connection-timeout";
				case StreamExceptionTypeEnum.HostGone:
					return "host-gone";
				case StreamExceptionTypeEnum.HostUnknown:
					return "host-unknown";
				case StreamExceptionTypeEnum.ImproperAddressing:
					return "improper-addressing";
				case StreamExceptionTypeEnum.InternalServerError:
					return "internal-server-error";
				case StreamExceptionTypeEnum.InvalidFrom:
					return "invalid-from";
				case StreamExceptionTypeEnum.InvalidID:
					return "invalid-id";
				case StreamExceptionTypeEnum.InvalidNamespace:
					return "invalid-namespace";
				case StreamExceptionTypeEnum.InvalidXML:
					return "invalid-xml";
				case StreamExceptionTypeEnum.NonMatchingHosts:
					return "nonmatching-hosts";
				case StreamExceptionTypeEnum.NotAuthorized:
					return "not-authorized";
				case StreamExceptionTypeEnum.PolicyViolation:
					return "policy-violation";
				case StreamExceptionTypeEnum.RemoteConnectionFailed:
					return "remote-connection-failed";
				case StreamExceptionTypeEnum.ResourceConstraint:
					return "resource-constraint";
				case StreamExceptionTypeEnum.SeeOtherHost:
					return "see-other-host";
				case StreamExceptionTypeEnum.SystemShutdown:
					return "system-shutdown";
				case StreamExceptionTypeEnum.UndefinedCondition:
					return "undefined-condition";
				case StreamExceptionTypeEnum.UnsupportedEncoding:
					return "unsupported-encoding";
				case StreamExceptionTypeEnum.UnsupportedStanzaType:
					return "unsupported-stanza-type";
				case StreamExceptionTypeEnum.UnsupportedVersion:
					return "unsupported-version";
				case StreamExceptionTypeEnum.XMLNotWellFormed:
					return "xml-not-well-formed";
				default:
					return String.Empty;
			}
		}

		/// <summary>
		/// Lists the same twenty-four names as the conversion above, so it returns true exactly
		/// when that conversion would succeed.
		/// </summary>
		public static bool IsValidStreamExceptionTypeName(string name)
		{
			switch(name)			
			{
				case "bad-format":
				case "bad-namespace-prefix":
				case "conflict":
				case "connection-timeout":
				case "host-gone":
				case "host-unknown":
				case "improper-addressing":
				case "internal-server-error":
				case "invalid-from":
				case "invalid-id":
				case "invalid-namespace":
				case "invalid-xml":
				case "nonmatching-hosts":
				case "not-authorized":
				case "policy-violation":
				case "remote-connection-failed":
				case "resource-constraint":
				case "see-other-host":
				case "system-shutdown":
				case "undefined-condition":
				case "unsupported-encoding":
				case "unsupported-stanza-type":
				case "unsupported-version":
				case "xml-not-well-formed":
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Builds the concrete exception for a received error packet: it chooses a subclass from
		/// the condition element, then lets SetProperties read the text and any custom element from
		/// the same node.
		/// </summary>
		public static StreamException GetStreamErrorExceptionFromErrorPacket(XmlNode errorPacketXML)
		{
			// Expects the passed node to contain an element named stream:error.
			XmlElement typeNameNode = errorPacketXML["stream:error"];
			// Stays UndefinedCondition when no child names a known condition.
			StreamExceptionTypeEnum type = StreamExceptionTypeEnum.UndefinedCondition;

			// The first recognised condition child decides the class; the text child and unknown
			// children are skipped by the validity check.
			foreach (XmlElement childNode in typeNameNode.ChildNodes)
			{
				if (StreamException.IsValidStreamExceptionTypeName(childNode.Name))
				{
					type = StreamException.ConvertStreamExceptionTypeStringToEnum(childNode.Name);
					break;
				}
			}

			StreamException exp = null;
			switch (type)
			{
				case StreamExceptionTypeEnum.BadFormat:
					exp = new BadFormatStreamException();
					break;
				case StreamExceptionTypeEnum.BadNamespacePrefix:
					exp = new BadNamespacePrefixStreamException();
					break;
				case StreamExceptionTypeEnum.Conflict:
					exp = new ConflictStreamException();
					break;
				case StreamExceptionTypeEnum.ConnectionTimeout:
					exp = new ConnectionTimeoutStreamException();
					break;
				case StreamExceptionTypeEnum.HostGone:
					exp = new HostGoneStreamException();
					break;
				case StreamExceptionTypeEnum.HostUnknown:
					exp = new HostUnknownStreamException();
					break;
				case StreamExceptionTypeEnum.ImproperAddressing:
					exp = new ImproperAddressingStreamException();
					break;
				case StreamExceptionTypeEnum.InternalServerError:
					exp = new InternalServerErrorStreamException();
					break;
				case StreamExceptionTypeEnum.InvalidFrom:
					exp = new InvalidFromStreamException();
					break;
				case StreamExceptionTypeEnum.InvalidID:
					exp = new InvalidIDStreamException();
					break;
				case StreamExceptionTypeEnum.InvalidNamespace:
					exp = new InvalidNamespaceStreamException();
					break;
				case StreamExceptionTypeEnum.InvalidXML:
					exp = new InvalidXMLStreamException();
					break;
				case StreamExceptionTypeEnum.NonMatchingHosts:
					exp = new NonMatchingHostsStreamException();
					break;
				case StreamExceptionTypeEnum.NotAuthorized:
					exp = new NotAuthorizedStreamException();
					break;
				case StreamExceptionTypeEnum.PolicyViolation:
					exp = new PolicyViolationStreamException();
					break;
				case StreamExceptionTypeEnum.RemoteConnectionFailed:
					exp = new RemoteConnectionFailedStreamException();
					break;
				case StreamExceptionTypeEnum.ResourceConstraint:
					exp = new ResourceConstraintStreamException();
					break;
				case StreamExceptionTypeEnum.SeeOtherHost:
					exp = new SeeOtherHostStreamException();
					break;
				case StreamExceptionTypeEnum.SystemShutdown:
					exp = new SystemShutdownStreamException();
					break;
				case StreamExceptionTypeEnum.UndefinedCondition:
					exp = new UndefinedConditionStreamException();
					break;
				case StreamExceptionTypeEnum.UnsupportedEncoding:
					exp = new UnsupportedEncodingStreamException();
					break;
				case StreamExceptionTypeEnum.UnsupportedStanzaType:
					exp = new UnsupportedStanzaTypeStreamException();
					break;
				case StreamExceptionTypeEnum.UnsupportedVersion:
					exp = new UnsupportedVersionStreamException();
					break;
				case StreamExceptionTypeEnum.XMLNotWellFormed:
					exp = new XMLNotWellFormedStreamException();
					break;
				// Unreachable for enum values named above; any other value also gets the
				// undefined-condition class.
				default:
					exp = new UndefinedConditionStreamException();
					break;
			}

			// SetProperties walks the children again and sets _errorType to the last recognised
			// condition. Example: children conflict, text "x" and host-gone give a
			// ConflictStreamException whose ErrorType is HostGone and whose message is "x".
			exp.SetProperties(errorPacketXML);

			return exp;
		}

		#region Properties

		/// <summary>
		/// ErrorType
		/// 
		/// Returns or sets the StreamExceptionType value which represents the error
		/// that generated this exception.
		/// </summary>
		public StreamExceptionTypeEnum ErrorType 
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return this._errorType;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				this._errorType = value;
			}
		}
		
		/// <summary>
		/// CloseStreamPostHandling
		/// 
		/// Returns whether the protocol socket should be closed when this exception is encountered.
		/// </summary>
		public override bool CloseStreamPostHandling()
		{
			// Every stream-level error reports that the socket should be closed after handling.
			return true;
		}


		/// <summary>
		/// SocketID
		/// 
		/// Returns or sets the ID of a XMPPProtocolSocket instance which encountered the
		/// error which resulted in this exception.
		/// </summary>
		public long SocketID 
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return this._socketID;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				this._socketID = value;
			}
		}

		/// <summary>
		/// The XML skeleton as an XMLDocument
		/// </summary>
		public XmlDocument XMLSkeleton
		{
			get
			{
				// A fresh document is built on each read, so callers may change it without
				// affecting later calls.
				XmlDocument xmlSkeleton = new XmlDocument();
				// The stream prefix comes from the qualified name, and the element is bound to the
				// streams namespace.
				XmlElement xmlSkeletonElement = xmlSkeleton.CreateElement("stream:error", "http://etherx.jabber.org/streams");

				// Adds an empty text child; GetProperties clears it and writes its own.
				xmlSkeletonElement.AppendChild(xmlSkeleton.CreateElement(_textSerialization, "urn:ietf:params:xml:ns:xmpp-streams"));

				xmlSkeleton.AppendChild(xmlSkeletonElement);
				return xmlSkeleton;
			}
		}
		#endregion

		#region IPersistable
		/// <summary>
		/// SetProperties
		/// Populates this object from an XmlNode. If other packets need to parse this packet
		/// object then they should override this method and call base.SetProperties to
		/// parse the XML element or attributes.  
		/// </summary>
		/// <param name="Properties">XmlNode which must contain properties to populate
		/// this object with.</param>
		public virtual void SetProperties(XmlNode Properties)
		{
			// Each child is sorted in one of three ways: text sets the message, a known condition
			// name sets the type, and anything else is deep-cloned into
			// CustomExceptionInformation. With several unknown children, only the last one is
			// kept.
			foreach (XmlElement childNode in Properties["stream:error"].ChildNodes)
			{
				if (childNode.Name.Equals(_textSerialization))
				{
					this.SetMessage(childNode.InnerText, true);
				}
				else if (StreamException.IsValidStreamExceptionTypeName(childNode.Name))
				{
					string errorTypeString = childNode.Name;
					this._errorType = StreamException.ConvertStreamExceptionTypeStringToEnum(errorTypeString);
				}
				else
				{
					// The deep clone detaches the stored element from the incoming packet's
					// document.
					this.CustomExceptionInformation = (XmlElement)childNode.CloneNode(true);
				}
			}
		}


		/// <summary>
		/// GetProperties
		/// Writes the properties of this object into an XmlNode.
		/// </summary>
		/// <param name="Properties">XmlNode which receives the object's properties.</param>
		public virtual void GetProperties(XmlNode Properties)
		{
			// RemoveAll drops the skeleton's empty text child, and any attributes, so repeated
			// calls do not duplicate elements.
			Properties["stream:error"].RemoveAll();
			// The condition element is named from the current type, so it always comes before the
			// text element.
			XmlElement error = Properties["stream:error"].OwnerDocument.CreateElement(ConvertStreamExceptionTypeEnumToString(this._errorType));
			// The namespace is written as a plain xmlns attribute rather than through
			// CreateElement's namespace argument.
			error.SetAttribute("xmlns", "urn:ietf:params:xml:ns:xmpp-streams");
			Properties["stream:error"].AppendChild(error);

			XmlElement text = Properties["stream:error"].OwnerDocument.CreateElement(_textSerialization);
			text.InnerText = this.Message;
			text.SetAttribute("xmlns", "urn:ietf:params:xml:ns:xmpp-streams");
			Properties["stream:error"].AppendChild(text);

			if (this.CustomExceptionInformation != null)
			{
				// ImportNode is needed because the custom element can belong to a different
				// document, and AppendChild only accepts nodes from the owner document.
				Properties["stream:error"].AppendChild(Properties["stream:error"].OwnerDocument.ImportNode(this.CustomExceptionInformation, true));
			}
		}

		/// <summary>
		/// GetXMLAsDomDocument
		/// Generates an XMLDocument representing the instance of this object.
		/// </summary>
		/// <returns>XMLDocument representing this object.</returns>
		public XmlDocument GetXMLAsDomDocument()
		{
			// XMLSkeleton supplies the stream:error wrapper that GetProperties looks up by name.
			XmlDocument doc = this.XMLSkeleton;
			GetProperties(doc);

			return doc;
		}

		/// <summary>
		/// GetXML
		/// Returns a string containing an XML representation of the object
		/// </summary>
		/// <returns>String containing an XML representation of the object.</returns>
		public string GetXML()
		{
			return GetXMLAsDomDocument().OuterXml;
		}

		/// <summary>
		/// LoadXML
		/// Populates an instance of this object from an XML string.
		/// </summary>
		/// <param name="XML">XML string used to populate this object.</param>
		/// <exception cref="System.Xml.XmlException">Thrown if an error occurs when
		/// parsing the XmlNode.
		/// </exception>
		public void LoadXML(string XML)
		{
			XmlDocument doc = new XmlDocument();
			System.IO.StringReader sr = new System.IO.StringReader(XML);
			XmlTextReader reader = new XmlTextReader(sr);
			// With no resolver, parsing does not fetch external DTDs or entities.
			reader.XmlResolver = null;

			doc.Load(reader);

			reader.Close();
			sr.Close();
			LoadXML(doc);
		}

		/// <summary>
		/// LoadXML
		/// Populates an instance of this object from an XmlDocument.
		/// </summary>
		/// <param name="XML">XmlDocument used to populate this object.</param>
		/// <exception cref="System.Xml.XmlException">Thrown if an error occurs when
		/// parsing the XmlNode.
		/// </exception>
		public void LoadXML(XmlDocument XML)
		{
			SetProperties(XML);
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Clone
		/// 
		/// Creates a copy of this exception with the same content and socket ID.
		/// </summary>
		/// <returns>The cloned object.</returns>
		public object Clone()
		{
			// The copy is filled by serializing this instance to XML and loading that XML back.
			// The socket ID is copied separately because the XML does not carry it.
			StreamException packet = (StreamException)this.CreateInstance();
			packet.LoadXML(this.GetXMLAsDomDocument());
			packet.SocketID = this._socketID;

			return packet;
		}

		#endregion		
	
		#region ISerializable Members

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Written under the same keys the serialization constructor reads, before the base
			// class adds its own values.
			info.AddValue(_errorTypeSerialization, this.ErrorType);
			info.AddValue(_socketIDSerialization, this.SocketID);

			base.GetObjectData (info, context);
		}
		#endregion
	}
}
