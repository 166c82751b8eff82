using System;
using System.Xml;
using Raldatro.DrareTro.Base;

#pragma warning disable 1591

namespace Raldatro.DrareTro.Core.IQ {
	/// <summary>
	/// Publically exposed packet for whenever a developer uses DrareTro.Send() to
	/// recieve a response and doesnt know the specific response packet type.
	/// This should not be placed in the packagetree (along with all the other generic packets)
	/// as it will match packets in DrareTro form event responses and cause poor behaviour. 
	/// </summary>
	public sealed class GenericIQGetPacket : IQGetPacket {
		/// <summary>
		/// Creates a new instance of this type based off this instance. 
		/// Used for polymorphism from an abstract or virtual class.
		/// The method is overridden in every every subclass in order to support inheritance.
		/// This is a limitation of C# that already exists in C++.
		/// </summary>
		/// <returns>Returns a new instance type of the called derived class.</returns>
		public override Packet CreateInstance() {
			return new GenericIQGetPacket();
		}

		/// <summary>
		/// Checks whether the given XML is a match for this type of IQ
		/// </summary>
		/// <param name="XML">XML to match</param>
		/// <returns><c>true</c> if the IQ matches the XML, otherwise <c>false</c></returns>
		public override bool MatchesXML(XmlDocument XML) {
			// This matches every iq of type get regardless of its child payload, which is why it
			// is kept out of the package tree.
			return XML.DocumentElement.Name.Equals("iq") && XML.DocumentElement.GetAttribute("type").Equals("get");
		}
	}
}
#pragma warning restore 1591
