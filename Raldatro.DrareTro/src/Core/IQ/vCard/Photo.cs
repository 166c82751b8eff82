/*
 * vCard photo held either as a URL reference or as inline image bytes with a MIME type.
 * GetProperties appends to a given photo element either an EXTVAL child holding the URL or TYPE
 * and BINVAL children holding the MIME type and the Base64 bytes. SetProperties reads those
 * children back and chooses the URL form only when EXTVAL appears without BINVAL and TYPE.
 * AvatarImageType maps between PhotoImageTypes and AvatarImageTypes over the same image-type field
 * that ImageType exposes.
 */
using System;
using System.Xml;
using Raldatro.Trace;
using Raldatro.DrareTro.Core.IQ.Avatar;

namespace Raldatro.DrareTro.Core.IQ.vCard
{
    [Traceable(TraceLevel.Config)]
    public class Photo
    {
        #region Constructors

        public Photo()
        {
           
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called by the vCard packets GetProperties to have the needed XML
        /// added to the XML document
        /// </summary>
        /// <param name="photoElement">The XML to append in the correct location</param>
        public void GetProperties(XmlElement photoElement)
        {
            if(_useURLForImage)
            {
                // Child elements are created through the target's owner document in the vcard-temp
                // namespace, so they belong to that document and can be appended to it.
                XmlElement extelement = photoElement.OwnerDocument.CreateElement("EXTVAL", "vcard-temp");
                photoElement.AppendChild(extelement);

                extelement.InnerText = _imageUrl;

            }
            else
            {
                XmlElement typeElement = photoElement.OwnerDocument.CreateElement("TYPE", "vcard-temp");
                photoElement.AppendChild(typeElement);
                switch (_imageType)
                {
                    case PhotoImageTypes.GIF:
                        typeElement.InnerText = "image/gif";
                        break;
                    case PhotoImageTypes.JPEG:
                        typeElement.InnerText = "image/jpeg";
                        break;
                    case PhotoImageTypes.PNG:
                        typeElement.InnerText = "image/png";
                        break;
                    // OTHER, like any other unlisted value, writes an empty TYPE element instead
                    // of omitting it. SetProperties later reads an empty TYPE back as OTHER.
                    default:
                        typeElement.InnerText = string.Empty;
                        break;
                    
                }

                XmlElement binvalElement = photoElement.OwnerDocument.CreateElement("BINVAL", "vcard-temp");
                photoElement.AppendChild(binvalElement);
                // With no image bytes, BINVAL is still written but left empty.
                if(_encodedImage != null)
                {
                    binvalElement.InnerText = Convert.ToBase64String(_encodedImage);
                }

            }
                                                    
        }

        /// <summary>
        /// Called by the vCards SetProperties to allow the packet to get the needed data
        /// off of the XML
        /// </summary>
        /// <param name="photoElement">The xml of to get the properties from</param>
        public void SetProperties(XmlElement photoElement)
        {
            // Children are looked up by local name and the vcard-temp namespace. Elements with the
            // same name in another namespace are not found.
            XmlElement extElement = photoElement["EXTVAL", "vcard-temp"];

            XmlElement binvalElement = photoElement["BINVAL", "vcard-temp"];

            XmlElement typeElement = photoElement["TYPE", "vcard-temp"];            

            // The URL form needs EXTVAL with neither BINVAL nor TYPE present. When EXTVAL sits
            // beside both, the inline branch below wins. When neither branch fits, for example
            // BINVAL without TYPE, every field keeps its previous value.
            if(extElement != null && binvalElement == null && typeElement == null)
            {
                _useURLForImage = true;
                _imageUrl = extElement.InnerText;
            }
            else if (binvalElement != null && typeElement != null)
            {
                _useURLForImage = false;

                // MIME types are compared after ToLower, so IMAGE/PNG maps to PNG. Any
                // unrecognized type becomes OTHER.
                if (typeElement.InnerText.ToLower().Equals("image/gif"))
                {
                    _imageType = PhotoImageTypes.GIF;
                }
                else if (typeElement.InnerText.ToLower().Equals("image/jpeg"))
                {
                    _imageType = PhotoImageTypes.JPEG;
                }
                else if (typeElement.InnerText.ToLower().Equals("image/png"))
                {
                    _imageType = PhotoImageTypes.PNG;
                }
                else
                {
                    _imageType = PhotoImageTypes.OTHER;
                }

                // Invalid Base64 is logged at verbose level when tracing is on and is otherwise
                // ignored, which leaves the previous image bytes in place.
                try
                {
                    _encodedImage = Convert.FromBase64String(binvalElement.InnerText);
                }
                catch(Exception e)
                {
                    if (WTrace.TraceEnabled)
                    {
                        WTrace.TraceVerbose("Avatar", GetType(), "Error Decoding Avatar: {0} ",
                                            e);
                    }
                }
            
                
                
            }
        }
        #endregion

        #region Properties

        public AvatarImageTypes AvatarImageType
        {
            get
            {
                // OTHER has no avatar counterpart and reads as PNG here, so reading this property
                // and writing it back turns OTHER into PNG.
                switch(_imageType)
                {
                    case PhotoImageTypes.GIF: 
                        return AvatarImageTypes.GIF;
                    case PhotoImageTypes.JPEG:
                        return AvatarImageTypes.JPEG;
                    case PhotoImageTypes.PNG:
                        return AvatarImageTypes.PNG;
                    default:
                        return AvatarImageTypes.PNG;
                }
            }
            set
            {
                switch(value)
                {
                    case AvatarImageTypes.GIF:
                        _imageType = PhotoImageTypes.GIF;
                        break;
                    case AvatarImageTypes.JPEG:
                        _imageType = PhotoImageTypes.JPEG;
                        break;
                    case AvatarImageTypes.PNG:
                        _imageType = PhotoImageTypes.PNG;
                        break;
                    // Any avatar type beyond the three listed is stored as OTHER.
                    default:
                        _imageType = PhotoImageTypes.OTHER;
                        break;
                }

            }
        }

        public byte[] EncodedImage
        {
            get
            {
                return _encodedImage;
            }
            set
            {
                _encodedImage = value;
            }
        }

        public PhotoImageTypes ImageType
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

        public string ImageURL
        {
            get
            {
                return _imageUrl;
            }
            set
            {
                _imageUrl = value;
            }
        }

        /// <summary>
        /// Selects which form GetProperties writes: true emits only EXTVAL from ImageURL, and false
        /// emits TYPE and BINVAL from ImageType and EncodedImage.
        /// </summary>
        public bool UseURLForImage
        {
            get
            {
                return _useURLForImage;
            }
            set
            {
                _useURLForImage = value;
            }
        }
        #endregion

        #region Members

        /// <summary>
        /// Raw image bytes; Base64 appears only in the XML.
        /// </summary>
        private byte[] _encodedImage;
        private PhotoImageTypes _imageType;
        private string _imageUrl;
        private bool _useURLForImage;
        #endregion

    }
}
