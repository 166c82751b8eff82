/*
 * Converts between avatar MIME type strings and AvatarImageTypes values. Matching ignores case,
 * and any type not recognised becomes JPEG, so "image/jpg" read in is written back out as
 * "image/jpeg".
 */
using System;

namespace Raldatro.DrareTro.Core.IQ.Avatar
{
    public class MimeTypeHelpers
    {
        #region Methods
        /// <summary>
        /// A null string throws on ToLower; "IMAGE/PNG" gives PNG, and "image/bmp" falls through to
        /// JPEG.
        /// </summary>
        public static AvatarImageTypes FromMimeType(string s)
        {
            switch (s.ToLower())
            {
                case "image/gif":
                    return AvatarImageTypes.GIF;
                case "image/jpeg": case "image/jpg":
                    return AvatarImageTypes.JPEG;
                case "image/png":
                    return AvatarImageTypes.PNG;
            }
            // Default to JPEG, GIF is Too slow for processing
            return AvatarImageTypes.JPEG;
        }

        /// <summary>
        /// Lists the same four types that FromMimeType matches by name, so callers can reject a
        /// type before it is quietly turned into JPEG.
        /// </summary>
        public static bool IsSupportedMimeType(string s)
        {
            return (s.Equals("image/gif", StringComparison.OrdinalIgnoreCase) ||
                s.Equals("image/jpeg", StringComparison.OrdinalIgnoreCase) ||
                s.Equals("image/jpg", StringComparison.OrdinalIgnoreCase) ||
               s.Equals("image/png", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Any enum value other than GIF, JPEG or PNG gives "image/jpeg".
        /// </summary>
        public static string ToMimeType(AvatarImageTypes t)
        {
            switch (t)
            {
                case AvatarImageTypes.GIF:
                    return "image/gif";
                case AvatarImageTypes.JPEG:
                    return "image/jpeg";
                case AvatarImageTypes.PNG:
                    return "image/png";
                default:
                    return "image/jpeg";
            }
        }
        #endregion
    }
}
