using System;
using System.Runtime.Serialization;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// If a certificate that is not of on the
	/// extension types X509Certificate Class
	/// supports, will result in this exception
	/// being raised.
	/// </summary>
	[Serializable()]
	public class UnsupportedCertificateTypeException : ApplicationException, ISerializable
	{
		#region Constructors

		/// <summary>
		/// Creates a new instance of the
		/// UnsupportedCertificateTypeException Class.
		/// </summary>
		public UnsupportedCertificateTypeException () :
			base(@"The specified certificate file is not of a supported type.  Certificates can have either PFX, PEM, or CER extensions.")
		{
		}

		/// <summary>
		/// Creates a new instance of the UnsupportedCertificateTypeException
		/// Class.
		/// </summary>
		/// <param name="description">Description of the exception.</param>
		public UnsupportedCertificateTypeException (string description) :
			base(description)
		{
		}

		/// <summary>
		/// Creates a new instance of the UnsupportedCertificateTypeException
		/// Class.
		/// </summary>
		/// <param name="info">Serialization information for the exception.</param>
		/// <param name="context">Streaming context of the exception.</param>
		protected UnsupportedCertificateTypeException (SerializationInfo info, StreamingContext context) :
			base(info, context)
		{
		}

		/// <summary>
		/// Creates a new instance of the UnsupportedCertificateTypeException
		/// Class.
		/// </summary>
		/// <param name="description">Description of the exception.</param>
		/// <param name="innerExeception">Inner exception to gather
		/// information from.</param>
		public UnsupportedCertificateTypeException (string description, Exception innerExeception) :
			base(description, innerExeception)
		{
		}

		#endregion
	}
}
