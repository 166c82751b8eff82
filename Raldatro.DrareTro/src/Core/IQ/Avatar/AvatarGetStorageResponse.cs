using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Avatar
{
	/// <summary>
	/// This class represents a storage element, and as such is used to upload either a personal icon.
	/// </summary>
	public class AvatarGetStorageResponse : IQResultPacket
	{
		private byte[] _image;
		private AvatarImageTypes _imageType;

		/// <summary>
		/// Constructor.
		/// </summary>
		public AvatarGetStorageResponse() : base("storage:client:avatar")
		{
			this._imageType = AvatarImageTypes.JPEG;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="p">The request we are responding to.</param>
		public AvatarGetStorageResponse(AvatarGetStorageRequest p) : base("storage:client:avatar", p)
		{
			this._imageType = AvatarImageTypes.JPEG;
		}

		/// <see cref="Packet.GetProperties"/>
		public override void GetProperties(System.Xml.XmlNode properties)
		{
			base.GetProperties (properties);

			// Creates the query and data elements in the avatar storage namespace when absent, so
			// the mimetype attribute is written even when there is no image.
			XmlElement xmlNode = XMLNodeUtilities.GetCreateElement(XMLNodeUtilities.GetCreateElement(properties["iq"], "query", "storage:client:avatar", true, true), "data", "storage:client:avatar", true, true);
			xmlNode.SetAttribute("mimetype", MimeTypeHelpers.ToMimeType(_imageType));

			// A null image leaves the data element without text.
			if (_image != null)
				xmlNode.InnerText = Convert.ToBase64String(_image);
		}
		/// <see cref="Packet.SetProperties"/>
		public override void SetProperties(System.Xml.XmlNode properties)
		{
			base.SetProperties (properties);

			XmlElement xmlNode = properties["iq"]["query", "storage:client:avatar"]["data", "storage:client:avatar"];
			
			if (xmlNode != null)
			{
				// Without a mimetype attribute the previous image type is kept, which is JPEG for
				// a new instance.
				if (xmlNode.HasAttribute("mimetype"))
					_imageType = MimeTypeHelpers.FromMimeType(xmlNode.GetAttribute("mimetype"));

				// Cleared first so that empty text leaves Image null rather than holding a value
				// from an earlier read.
				_image = null;
				if (!xmlNode.InnerText.Equals(String.Empty))
				{
					try
					{
						// Text that is not valid base64 is swallowed here, leaving Image null.
						_image = Convert.FromBase64String(xmlNode.InnerText);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Gets/sets the image for this response.
		/// </summary>
		public byte[] Image
		{
			get { return _image; }
			set { _image = value; }
		}

		/// <summary>
		/// Gets/sets the type of image that Image contains.
		/// </summary>
		public AvatarImageTypes ImageType
		{
			get { return _imageType; }
			set { _imageType = value; }
		}
	}
}
