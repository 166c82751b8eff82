using System;
using System.Xml;

using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.Stream
{
	/// <summary>
	/// Represents a stream error element.
	/// </summary>
	public class StreamErrorResponse : StreamPacket
	{
		public const string STREAM_ERROR_NAMESPACE = "urn:ietf:params:xml:ns:xmpp-streams";

		private StreamException _underlyingException;

		public StreamErrorResponse()
		{
			// Starts as undefined-condition so ErrorCondition and ErrorText never see a null
			// exception by default.
			_underlyingException = new UndefinedConditionStreamException();
		} // StreamErrorResponse()


		/// <summary>
		/// Takes the socket ID and culture from the exception so the error goes back with its
		/// language on the same socket.
		/// </summary>
		public StreamErrorResponse(StreamException ex) : this(ex.SocketID)
		{
			UnderlyingException = ex;
			Culture = ex.Culture;
		} // StreamErrorResponse()

		
		public StreamErrorResponse(long socketID) : this()
		{
			this.SocketID = socketID; //Responses are always sent back to the socket that originated the request
			// Also set by this(); repeated here without a change in effect.
			_underlyingException = new UndefinedConditionStreamException();
		} // StreamErrorResponse()


		public override Packet CreateErrorResponsePacket(XMPPException ex)
		{
			// A stream error gets no error response of its own, which prevents error loops.
			return null;
		} // CreateErrorResponsePacket()


		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);

			// The exception writes the condition element; the lang attribute is then added to its
			// text, when there is one.
			if (UnderlyingException != null)
				UnderlyingException.GetProperties(properties);

			XmlElement streamErrorTextElement = properties["stream:error"]["text"];
			if (streamErrorTextElement != null)
				streamErrorTextElement.SetAttributeNode(CreateLangAttribute(streamErrorTextElement.OwnerDocument, Culture.Name));

		} // GetProperties()


		public override bool MatchesXML(XmlDocument XML)
		{
			return XML.DocumentElement.Name.Equals("stream:error");
		} // MatchesXML()


		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);

			// Replaces the exception with one built from the received condition, so its type
			// follows the XML.
			UnderlyingException = StreamException.GetStreamErrorExceptionFromErrorPacket(properties);
			
			XmlElement streamErrorTextElement = properties["stream:error"]["text"];
			if (streamErrorTextElement != null)
				SetCultureFromElement(streamErrorTextElement);
		} // SetProperties()


		/// <summary>
		/// Gets the error condition.
		/// </summary>
		/// <returns>The error condition as a string.</returns>
		public string ErrorCondition
		{
			// Throws if UnderlyingException was set to null.
			get { return StreamException.ConvertStreamExceptionTypeEnumToString(_underlyingException.ErrorType); }  // get
		} // ErrorCondition


		/// <summary>
		/// Gets the error text.
		/// </summary>
		/// <returns>The error text as a string.</returns>
		public string ErrorText
		{
			get { return _underlyingException.Message; }  // get
		} // ErrorText


		public StreamException UnderlyingException
		{
			get { return _underlyingException; }			
			set { _underlyingException = value; }			
		} // UnderlyingException


		public override XmlDocument XMLSkeleton
		{
			get 
			{
				XmlDocument skel = new XmlDocument();
				// The prefix is part of the element name, and MatchesXML checks for this same
				// qualified name.
				skel.AppendChild(skel.CreateElement("stream:error", STREAM_ERROR_NAMESPACE));
				return skel;
			} // get
		} 
	} // StreamErrorResponse
} // namespace Raldatro.DrareTro.Core.Stream
