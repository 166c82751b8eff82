/*
 * Holds the settings for one XMPP socket listener as a mutable property bag with defaults: a
 * loopback endpoint on port 5222, secondary buffer size limits, socket category and direction,
 * security and certificate data, and BOSH and policy-file settings. The endpoint is kept as two
 * strings and rebuilt into an IPEndPoint on every read, so parse errors surface when the endpoint
 * is read, not when the fields are set.
 */
using System;
using System.Net;
using System.Configuration;

namespace Raldatro.DrareTro.Base.Configuration
{
	/// <summary>
	/// Configuration of an XMPP socket listener.
	/// </summary>
	public class XMPPSocketListenerConfig
	{
		private BufferPoolConfig  _bufferPoolConfig = new BufferPoolConfig();
		private string _localEndPointIP = "127.0.0.1";
		private string _localEndPointPort = "5222";
		/// <summary>
		/// 1024*1024*10 is 10,485,760 bytes; nothing in this class keeps the maximum above the
		/// minimum.
		/// </summary>
		private int _maxBuffer = 1024*1024*10;
		/// <summary>
		/// 1024*16 is 16,384 bytes.
		/// </summary>
		private int _minBuffer = 1024*16;

		private SocketCategoryEnum _newSocketCategory;
		private SocketDirectionEnum _newSocketDirection;
		private SocketStreamTypeEnum _newSocketStreamType;
		private Net.Security.SupportedSecureProtocol _securityType;
        private StreamTypesEnum _streamTypes;

		private string _certificateFile;
		private string _certificatePassword;

        private string _adobePolicyFilename = string.Empty;
	    /// <summary>
	    /// Default of 10; the unit is not fixed by this class.
	    /// </summary>
	    private int _boshSessionInactivityLimit = 10;

		public XMPPSocketListenerConfig()
		{
			// Only category and direction get explicit defaults; stream type, security type and
			// stream types keep their enum zero values.
			_newSocketCategory = SocketCategoryEnum.Client;
			_newSocketDirection = SocketDirectionEnum.BiDirectional;
		}

        public string AdobePolicyFilename
        {
            get { return _adobePolicyFilename;}
            set { _adobePolicyFilename = value; }
        }

	    public int BoshSessionInactivityLimit
	    {
	        get { return _boshSessionInactivityLimit; }
	        set { _boshSessionInactivityLimit = value; }
	    }

		public BufferPoolConfig BufferPoolConfig
		{
			// Read-only: the buffer pool settings are created with this object and can be changed
			// through their own members but never replaced.
			get {return _bufferPoolConfig;}
		}

		public string CertificateFile
		{
			get{return _certificateFile;}
			set{_certificateFile=value;}
		}

		public string CertificatePassword
		{
			get{return _certificatePassword;}
			set{_certificatePassword=value;}
		}

		/// <summary>
		/// read and write property
		/// </summary>
		public IPEndPoint LocalEndPoint
		{
			get{return new IPEndPoint(IPAddress.Parse(_localEndPointIP),  Convert.ToInt32(_localEndPointPort));}
			set
			{
				// The port is stored as its decimal text, e.g. 5222 becomes "5222"; assigning null
				// throws when Port is read.
				_localEndPointPort = value.Port.ToString();
				_localEndPointIP = value.Address.ToString();
			}
		}

		/// <summary>
		/// Get the maximum secondary buffer size in bytes.
		/// </summary>
		public int MaximumSecondaryBufferSize
		{
			get{return _maxBuffer;}
			set{_maxBuffer = value;}
		}

		/// <summary>
		/// Get the minimum secondary buffer size in bytes.
		/// </summary>
		public int MinimumSecondaryBufferSize
		{
			get{return _minBuffer;}
			set{_minBuffer = value;}
		}

		public SocketCategoryEnum NewSocketCategory
		{
			get{return _newSocketCategory;}
			set{_newSocketCategory = value;}
		}

		public SocketDirectionEnum NewSocketDirection
		{
			get{return _newSocketDirection;}
			set{_newSocketDirection = value;}
		}

		public SocketStreamTypeEnum NewSocketStreamType
		{
			get{return _newSocketStreamType;}
			set{_newSocketStreamType=value;}
		}

		public Net.Security.SupportedSecureProtocol SecurityType
		{
			get{return _securityType;}
			set{_securityType=value;}
		}

		public StreamTypesEnum StreamTypes
		{
			get{return _streamTypes;}
			set{_streamTypes=value;}
		}
	}
}
