/*
 * Holds the StartTLS settings for one domain: whether TLS is enabled or required for C2S and for
 * S2S, plus the certificate file and its password. SetProperties fills the object from the
 * attributes of an XML element, and GetProperties writes the same seven attributes back. Clone
 * copies the settings into a new instance. The certificate is loaded lazily on the first read of
 * Certificate and then cached for the life of the object.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
	[Serializable()]
	public class StartTLSConfig :  ICloneable
	{
		#region Constructors

		public StartTLSConfig()
		{
		}
		#endregion Constructors

		#region Properties

		/// <summary>
		/// Stored lower-cased, so "Example.COM" is kept as "example.com". Assigning null throws
		/// from the ToLower call.
		/// </summary>
		public string Domain
		{
			get
			{
				return _domain;
			}
			set
			{
				_domain = value.ToLower();
			}
		}

		public string CertificateFile
		{
			get
			{
				return _certificateFile;
			}
			set
			{
				_certificateFile = value;
			}
		}

		public string CertificatePassword
		{
			get
			{
				return _certificatePassword;
			}
			set
			{
				_certificatePassword = value;
			}
		}

		/// <summary>
		/// Built from CertificateFile and CertificatePassword on the first read, then cached; later
		/// changes to either property do not rebuild it. A null password is replaced with an empty
		/// string, and that replacement stays in the stored password.
		/// </summary>
		public X509Certificate2 Certificate
		{
			get
			{
				if (_cachedCert == null)
				{
					if (_certificatePassword == null)
					{
						_certificatePassword = string.Empty;
					}

					_cachedCert = CertificateHelper.CreateCertificateFromFile(_certificateFile, _certificatePassword);
				}

				return _cachedCert;
			}
		}

		public bool RequiredForC2S
		{
			get
			{
				return _requiredForC2S;
			}
			set
			{
				_requiredForC2S = value;
			}
		}

		public bool RequiredForS2S
		{
			get
			{
				return _requiredForS2S;
			}
			set
			{
				_requiredForS2S = value;
			}
		}

		public bool EnabledForS2S
		{
			get
			{
				return _enabledForS2S;
			}
			set
			{
				_enabledForS2S = value;
			}
		}

		public bool EnabledForC2S
		{
			get
			{
				return _enabledForC2S;
			}
			set
			{
				_enabledForC2S = value;
			}
		}
		#endregion Properties

		#region Public Methods
		/// <summary>
		/// Copies the seven settings but not the cached certificate, so the clone loads its own on
		/// its first read. Domain goes through the setter, so the clone's domain is lower-cased.
		/// </summary>
		public object Clone()
		{
			StartTLSConfig subdomain = new StartTLSConfig();

			subdomain.CertificateFile		= CertificateFile;
			subdomain.CertificatePassword	= CertificatePassword;
			subdomain.Domain				= Domain;
			subdomain.EnabledForC2S			= EnabledForC2S;
			subdomain.RequiredForC2S		= RequiredForC2S;
			subdomain.EnabledForS2S			= EnabledForS2S;
			subdomain.RequiredForS2S		= RequiredForS2S;

			return subdomain;
		}

		/// <summary>
		/// A missing string attribute reads as an empty string, since XmlElement.GetAttribute
		/// returns that. The domain is written to the field directly rather than through the Domain
		/// setter, so it keeps the case it has in the XML.
		/// </summary>
		public void SetProperties(XmlElement xml)
		{
			this.EnabledForS2S	= XMLNodeUtilities.GetBooleanAttribute(xml, "enabledfors2s");
			this.RequiredForS2S	= XMLNodeUtilities.GetBooleanAttribute(xml, "requiredfors2s");
			this.EnabledForC2S	= XMLNodeUtilities.GetBooleanAttribute(xml, "enabledforc2s");
			this.RequiredForC2S	= XMLNodeUtilities.GetBooleanAttribute(xml, "requiredforc2s");

			this.CertificateFile	= xml.GetAttribute("certificatefile");
			this.CertificatePassword= xml.GetAttribute("certificatepassword");
			this._domain			= xml.GetAttribute("domain");
		}

		public void GetProperties(XmlElement xml)
		{
			// Booleans are written with bool.ToString, which gives "True" or "False".
			xml.SetAttribute("enabledfors2s",		this.EnabledForS2S.ToString());
			xml.SetAttribute("requiredfors2s",		this.RequiredForS2S.ToString());
			xml.SetAttribute("enabledforc2s",		this.EnabledForC2S.ToString());
			xml.SetAttribute("requiredforc2s",		this.RequiredForC2S.ToString());

			xml.SetAttribute("certificatefile",		this.CertificateFile);
			xml.SetAttribute("certificatepassword",	this.CertificatePassword);
			xml.SetAttribute("domain",				this.Domain);
		}
		#endregion Public Methods
		
		#region Variables
		
		private bool		_enabledForC2S		= false;
		private bool		_enabledForS2S		= false;
		private bool		_requiredForC2S		= false;
		private bool		_requiredForS2S		= false;
		private string		_domain				= string.Empty;
		private string		_certificateFile	= string.Empty;
		private string		_certificatePassword= string.Empty;
		/// <summary>
		/// Null until Certificate is first read.
		/// </summary>
		private X509Certificate2	_cachedCert;
		
		#endregion Variables
	}
}
