using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.IQ.Avatar
{
	/// <summary>
	/// Represents a response to a request for an avatar
	/// </summary>
	public class AvatarGetResponse : IQResultPacket
	{
		private byte[] _image;
		private AvatarImageTypes _imageType;

		/// <summary>
		/// Creates a new AvatarGetResponse object
		/// </summary>
		public AvatarGetResponse() : base ("jabber:iq:avatar")
		{
			// Defaults to JPEG when no mimetype is given.
			_imageType = AvatarImageTypes.JPEG;
		}

		/// <summary>
		/// Creates a new AvatarGetResponse object
		/// </summary>
		/// <param name="p">The avatar request</param>
		public AvatarGetResponse(AvatarGetRequest p) : base ("jabber:iq:avatar", p)
		{
			_imageType = AvatarImageTypes.JPEG;
		}

		/// <summary>
		/// Reads properties from the object
		/// </summary>
		/// <param name="properties">Parent node for the extraction of the properties</param>
		public override void GetProperties (XmlNode properties)
		{
			base.GetProperties(properties);
			
			XmlElement queryEl, childEl;
			// Creates the query and data elements when they are missing.
			queryEl = XMLNodeUtilities.GetCreateElement( properties["iq"], "query", "jabber:iq:avatar", true, true);
			childEl = XMLNodeUtilities.GetCreateElement( queryEl, "data", "jabber:iq:avatar", true, true);
			
			childEl.SetAttribute("mimetype", MimeTypeHelpers.ToMimeType(_imageType));
			
			// A null image leaves the data element empty, but the mimetype is still written.
			if (_image != null)
				childEl.InnerText = Convert.ToBase64String(_image);	
		}

		/// <summary>
		/// Loads the properties from the XmlNode into the object
		/// </summary>
		/// <param name="properties">Parent XmlNode the properties will be read from</param>
		public override void SetProperties (XmlNode properties)
		{
			base.SetProperties (properties);
			
			XmlElement queryEl = properties["iq"]["query", "jabber:iq:avatar"];
			// If the query element is missing, queryEl is null and this line throws.
			XmlElement childEl = queryEl["data", "jabber:iq:avatar"];

			if (childEl != null)
			{
				// A mimetype on the data element overrides one on the query element, because it is
				// read second.
				if (queryEl.HasAttribute("mimetype"))
					_imageType = MimeTypeHelpers.FromMimeType(queryEl.GetAttribute("mimetype"));

				if (childEl.HasAttribute("mimetype"))
					_imageType = MimeTypeHelpers.FromMimeType(childEl.GetAttribute("mimetype"));

				// Cleared first, so empty or invalid data gives a null Image rather than the
				// previous one.
				_image = null;
				if (childEl.InnerText.Equals(string.Empty) == false)
				{
					// make sure our Inner text is acceptable base64 data, if not do nothing
					try 
					{
						// Bad Base64 is ignored and Image stays null.
						_image = Convert.FromBase64String(childEl.InnerText);
					} 
					catch (Exception) 
					{
						// if we encountered errors in converting the string to bytes, do nothing
					}
				}
			}
		}

		/// <summary>
		/// Gets/Sets the character data of the response
		/// </summary>
		public byte[] Image
		{
			get
			{
				return _image; 
			}
			set
			{
				_image = value;
			}
		}
	
		/// <summary>
		/// Gets/Sets the type of image represented by this response
		/// </summary>
		public AvatarImageTypes ImageType
		{
			get
			{
				return _imageType;
			}
			set
			{
				_imageType = value;
			}
		}
	}
}
