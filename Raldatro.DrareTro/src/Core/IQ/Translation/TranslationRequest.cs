using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Raldatro.Trace;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Translation
{
	/// <summary>
	/// Represents a packet used by the Translation module
	/// </summary>
	public sealed class TranslationRequest : IQGetPacket
	{
		/// <summary>
		/// Created in every constructor, so Items is never null.
		/// </summary>
		private TranslationItemCollection _translationItems;

		/// <summary>
		/// Creates a new TranslationRequest object
		/// </summary>
		public TranslationRequest() : base( "http://raldatro/protocol/translateitems" , "translation" , typeof(TranslationResponse) )
		{
			_translationItems = new TranslationItemCollection();			
		}

		/// <summary>
		/// Creates a new TranslationRequest object
		/// </summary>
		/// <param name="to">Receiver of the packet</param>
		public TranslationRequest(JabberID to) : base( "http://raldatro/protocol/translateitems", "translation" , typeof(TranslationResponse), to )
		{
			_translationItems = new TranslationItemCollection();
		}

		/// <summary>
		/// Creates a new TranslationRequest object
		/// </summary>
		/// <param name="to">Receiver of the packet</param>
		/// <param name="items">Set the translation items for the request</param>
		public TranslationRequest(JabberID to, IList<TranslationItem> items) : base( "http://raldatro/protocol/translateitems", "translation" , typeof(TranslationResponse), to )
		{
			_translationItems = new TranslationItemCollection();
			// The given items are copied into a new collection, so later changes to the caller's
			// list are not seen here.
			_translationItems.AddRange(items);
		}

		/// <summary>
		/// Creates a new instance of TranslationRequest
		/// </summary>
		/// <returns>The newly created instance</returns>
		public override DrareTro.Base.Packet CreateInstance()
		{
			return new TranslationRequest();
		}
		
		/// <summary>
		/// Writes the object state to XML 
		/// </summary>
		/// <param name="properties">The node to which members are written</param>
		public override void GetProperties (XmlNode properties)
		{
			base.GetProperties(properties);
			// The base call must run first, because it builds the iq and translation elements
			// indexed here; if they are missing, the indexer returns null and the cast yields
			// null.
			XmlElement childEl = properties["iq"]["translation", "http://raldatro/protocol/translateitems"];
			_translationItems.GetProperties(childEl);
		}

		/// <summary>
		/// Sets properties on an object using the properties XML
		/// </summary>
		/// <param name="properties">The node from where the data will be extracted to populate the object</param>
		public override void SetProperties (XmlNode properties)
		{
			base.SetProperties(properties);
			// Expects a translation child in the translateitems namespace under iq.
			XmlElement childEl = properties["iq"]["translation", "http://raldatro/protocol/translateitems"];
			_translationItems.SetProperties(childEl);
		}

		/// <summary>
		/// Gets the Items held in the packet
		/// </summary>
		public TranslationItemCollection Items
		{
			get
			{
				return _translationItems;
			}
		}
	}
}
