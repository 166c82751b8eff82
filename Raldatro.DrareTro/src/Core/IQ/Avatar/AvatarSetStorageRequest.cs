namespace Raldatro.DrareTro.Core.IQ.Avatar
{
	using System;
	using System.Xml;

	using Raldatro.DrareTro.Base;

	/// <summary>
	/// A request to store the client's avatar image.
	/// </summary>
	public class AvatarSetStorageRequest : IQSetPacket
	{
		private byte[] _image;
		private AvatarImageTypes _imageType;

		/// <overload>Constructors for the AvatarSetStorageRequest class</overload>
		public AvatarSetStorageRequest() : base("storage:client:avatar")
		{
			// JPEG is the default type when none is set or read.
			_imageType = AvatarImageTypes.JPEG;
		}

		public AvatarSetStorageRequest(JabberID to)
			: base("storage:client:avatar",to )
		{
			_imageType = AvatarImageTypes.JPEG;
		}

		/// <summary>
		/// Writes container's properties to some <see cref="XmlProperties"/>.
		/// </summary>
		/// <param name="properties">The XmlProperties to write the container properties to.</param>
		public override void GetProperties ( XmlNode properties )
		{
			base.GetProperties ( properties );

			// The query and data elements are fetched or created, so a repeated call does not add
			// a second data element.
			XmlElement avatarQuery = XMLNodeUtilities.GetCreateElement ( properties [ "iq" ], "query", "storage:client:avatar", true, true );
			XmlElement avatarElement = XMLNodeUtilities.GetCreateElement ( avatarQuery, "data", "storage:client:avatar", true, true );

			avatarElement.SetAttribute ( "mimetype", MimeTypeHelpers.ToMimeType ( _imageType ) );
			// With no image, the data element is sent with only its mimetype.
			if ( _image != null )
				avatarElement.InnerText = Convert.ToBase64String ( _image );
		}

		/// <summary>
		/// Reads container's properties from some <see cref="XmlProperties"/>.
		/// </summary>
		/// <param name="properties">The XmlProperties to read the container properties from.</param>
		public override void SetProperties ( XmlNode properties )
		{
			base.SetProperties ( properties );

			XmlElement avatarElement = properties [ "iq" ][ "query", "storage:client:avatar" ][ "data", "storage:client:avatar" ];
			if ( avatarElement != null )
			{
				if ( avatarElement.HasAttribute ( "mimetype" ) )
					_imageType = MimeTypeHelpers.FromMimeType ( avatarElement.GetAttribute ( "mimetype" ) );

				// Reset before decoding so a missing or invalid body leaves no earlier image
				// behind.
				_image = null;
				if ( !avatarElement.InnerText.Equals ( String.Empty ) )
				{
					try
					{
						// Base64 that fails to decode is ignored and the image stays null.
						_image = Convert.FromBase64String ( avatarElement.InnerText );
					}
					catch ( Exception )
					{}
				}
			}
		}

		/// <summary>
		/// Gets or sets the avatar image data.
		/// </summary>
		public byte[] Image
		{
			get { return _image; }
			set { _image = value; }
		}
		/// <summary>
		/// Gets or sets the avatar image type.
		/// </summary>
		public AvatarImageTypes ImageType
		{
			get { return _imageType; }
			set { _imageType = value; }
		}
	}
}
