using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.Dialback
{
	/// <summary>
  /// Class represents the erroranous dialback connection response packet: db:result - type = error
	/// </summary>
	public class ErrorDialbackConnectionResponse : DialbackPacket
	{
		#region Members
		/// <summary>
		/// The XML skeleton of this packet in string form.
		/// </summary>
		private string _xmlSkeleton = Tools.GetXMLSkeleton 
      ( "Raldatro.DrareTro.Core.Dialback.XMLSkeletons.DialbackErrorConnectionResponse.xml"
      , typeof(ErrorDialbackConnectionResponse).Assembly 
      );
     

		/// <summary>
		/// Writes the packet's properties.
		/// </summary>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);
		} // GetProperties

		/// <summary>
		/// Method to determine if this is really the type of packet we are decoding
		/// </summary>
		/// <param name="XML"></param>
		/// <returns></returns>
		public override bool MatchesXML(XmlDocument XML)
		{
			XmlElement root = XML.DocumentElement;
      // Compares the qualified name, so the element must carry the "db" prefix. Both checks are
      // ordinal and case-sensitive, and type must be exactly "error".
      return ( root.Name.Equals("db:result", StringComparison.Ordinal) && root.GetAttribute("type").Equals("error", StringComparison.Ordinal) );
		} // MatchesXML

		/// <summary>
		/// The initial set of control properties in form of XML.
		/// </summary>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);
		} // SetProperties


		/// <summary>
		/// The resulting packet 
		/// </summary>
		public override XmlDocument XMLSkeleton
		{
			get
			{
				// The skeleton text is parsed again on every access, so each caller gets its own
				// document and can change it.
				XmlDocument XMLDoc = new XmlDocument();
				XMLDoc.LoadXml(_xmlSkeleton);
				return XMLDoc;
			}
		} // XMLSkeleton
		#endregion
	} // End Class ErrorDialbackConnectionResponse

} // End Namespace DrareTro.Core
