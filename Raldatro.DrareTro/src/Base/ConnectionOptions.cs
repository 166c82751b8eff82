using System;
using System.Text.RegularExpressions;
using System.Net;
using System.Globalization;
using Raldatro.Net.Security;
using Raldatro.DrareTro.Base.Dns;
using Raldatro.Proxy.Client;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base
{

	/// <summary>
	/// Specifies the way that XML data is sent and received on this session.
	/// </summary>
	[Traceable(TraceLevel.Warning)]
	public class ConnectionOptions
	{
		/// <summary>
		/// Constructs a ConnectionOptions object.
		/// </summary>
		public ConnectionOptions()
		{
		}

		/// <summary>
		/// Constructs a ConnectionOptions object.
		/// </summary>
		/// <param name="EndPt">IP EndPoint specifying the address and port of the remote host.</param>
		public ConnectionOptions(IPEndPoint EndPt) : this()
		{
			// Setting EndPoint also copies its port and address into Port and IPAddress, and fills
			// HostName with the address text when no host name is set yet.
			EndPoint = EndPt;
		}

		/// <summary>
		///  Constructs a ConnectionOptions object.
		/// </summary>
		/// <param name="Name">String byte array containing the host name to which you wish to connect</param>
		public ConnectionOptions(string Name) : this()
		{
			// HostName's setter throws on null or empty and may run a blocking name-service lookup
			// with retries before the constructor returns.
			HostName = Name;
		}

		/// <summary>
		///  Constructs a ConnectionOptions object.
		/// </summary>
		/// <param name="IP">IP address to which you wish to connect</param>
		/// <param name="PortNumber">Port to which to connect</param>
		public ConnectionOptions(IPAddress IP, int PortNumber) : this()
		{
			// IPAddress is set before Port, so the endpoint is first built with the default port
			// 5222 and then rebuilt by the Port setter.
			IPAddress = IP;
			Port = PortNumber;
		}

		/// <summary>
		/// Constructs a ConnectionOptions object.
		/// </summary>
		/// <param name="EndPt">IP EndPoint specifying the address and port of the remote host.</param>
		/// <param name="SecureProtocol">Specifies the secure protocol to use after connecting.</param>
		public ConnectionOptions(IPEndPoint EndPt, SupportedSecureProtocol SecureProtocol) : this(EndPt)
		{
			_secureProtocol = SecureProtocol;
		}

		/// <summary>
		/// Prefers the first IPv4 address; if there is none, falls back to the first entry. An
		/// empty array throws IndexOutOfRangeException.
		/// </summary>
		protected IPAddress GetIPFromIPList(IPAddress[] IPAddress)
		{
			IPAddress addr = null;
			foreach (IPAddress address in IPAddress)
				if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
				{
					addr = address;
					break;
					}
		
			if (addr == null)
				addr = IPAddress[0];
	
			return addr;
		}
/// <summary>
///  Constructs a ConnectionOptions object.
/// </summary>
/// <param name="Host">Host entry for the host to which you wish to connect</param>
/// <param name="PortNumber">Port to which to connect</param>
public ConnectionOptions(IPHostEntry Host, int PortNumber) : this()
{
	// Port is assigned after IPAddress, so the final endpoint uses PortNumber rather than the
	// default 5222.
	IPAddress = GetIPFromIPList(Host.AddressList);
	Port = PortNumber;
}

/// <summary>
///  Constructs a ConnectionOptions object.
/// </summary>
/// <param name="Name">String byte array containing the host name to which you wish to connect</param>
/// <param name="PortNumber">Port to which to connect</param>
public ConnectionOptions(string Name, int PortNumber) : this()
{
	// HostName is set before Port, so a lookup that finds a service record has its port
	// overwritten by PortNumber here.
	HostName = Name;
	Port = PortNumber;
}

/// <summary>
///  Handy shortcut to construct ConnectionOptions.
/// </summary>
/// <param name="host">String containing the host name to which you wish to connect</param>
/// <param name="domain">String containing the XMPP stream domain to which you wish to connect</param>
public ConnectionOptions(string host, string domain) : this()
{
	// XMPPDomain is set after HostName, replacing the domain that HostName copies in from the host
	// name.
	HostName = host;
	XMPPDomain = domain;
}

		/// <summary>
		///  Constructs a ConnectionOptions object.
		/// </summary>
		/// <param name="IP">IP address to which you wish to connect</param>
		/// <param name="PortNumber">Port to which to connect</param>
		/// <param name="SecureProtocol">Specifies the secure protocol to use after connecting.</param>
		public ConnectionOptions(IPAddress IP, int PortNumber, SupportedSecureProtocol SecureProtocol) : this(IP, PortNumber)
		{
			_secureProtocol = SecureProtocol;
		}

		/// <summary>		
		/// Constructs a ConnectionOptions object.
		/// </summary>
		/// <param name="Host">Host entry for the host to which you wish to connect</param>
		/// <param name="PortNumber">Port to which to connect</param>
		/// <param name="SecureProtocol">Specifies the secure protocol to use after connecting.</param>
		public ConnectionOptions(IPHostEntry Host, int PortNumber, SupportedSecureProtocol SecureProtocol) : this(Host, PortNumber)
		{
			_secureProtocol = SecureProtocol;
		}

		/// <summary>		
		/// Constructs a ConnectionOptions object.
		/// </summary>
		/// <param name="Name">String byte array containing the host name to which you wish to connect</param>
		/// <param name="PortNumber">Port to which to connect</param>
		/// <param name="SecureProtocol">Specifies the secure protocol to use after connecting.</param>
		public ConnectionOptions(string Name, int PortNumber, SupportedSecureProtocol SecureProtocol) : this(Name, PortNumber)
		{
			_secureProtocol = SecureProtocol;
		}

		/// <summary>
		/// Regex pattern to easily check format of a string to see if it is an IP address.
		/// </summary>
		protected const string IP_REGEX = @"^(25[0-5]|2[0-4]\d|[0-1]?\d?\d)(\.(25[0-5]|2[0-4]\d|[0-1]?\d?\d)){3}$"; 

		/// <summary>
		/// Determines if the supplied string is an IP address.
		/// </summary>
		/// <param name="ipAddress">The string to check</param>
		/// <returns>True if the  string is a valid IP address, false otherwise</returns>
		public static bool IsValidIP(string ipAddress)
		{
			return Regex.IsMatch(ipAddress, IP_REGEX);
		}

		#region Fields
		/// <summary>
		/// Compression defaults to on, and setting RequireCompression to true also turns it back
		/// on.
		/// </summary>
		private bool _compressionEnabled = true;
		private bool _compressionRequired;
		private IPAddress[] _clientIPs = null;
		private IPAddress _dnsServer;
		private bool _skipDns;
		private CombinedDnsResult[] _globalDnsResults;
		private bool _enableKeepAlives = true;
		private bool _enableStartTLS = true;
		private IPEndPoint _endPoint;
		private IPAddress _IPAddress;
		/// <summary>
		/// 20000 ms gives one keep-alive every 20 seconds.
		/// </summary>
		private int _keepAliveFrequency = 20000;
		private IPEndPoint _proxyEndPoint = null;
		private string _proxyPass = string.Empty;
		private ProxyTypes _proxyType;
		private string _proxyUser = string.Empty;
		private bool _requireStartTLS;
		private SupportedSecureProtocol _secureProtocol;
		private string _serverName;
		/// <summary>
		/// 5222 is the default client-to-server port, used until an endpoint, a service record or
		/// Port replaces it.
		/// </summary>
		private int _serverPort = 5222;
		private bool _skipSrv;
		private CultureInfo _streamCulture = CultureInfo.CurrentCulture;
		private StreamTypeEnum _streamType = StreamTypeEnum.XMPP;
		private StreamTypesEnum _streamTypes = StreamTypesEnum.XMPP;
		private string _xmppDomain = string.Empty;
		private int _connectionRetries = DEFAULT_CONNECTION_RETRIES;

		/// <summary>
		/// ConnectionRetries rejects values below 1, so at least one connection attempt is always
		/// made.
		/// </summary>
		public const int DEFAULT_CONNECTION_RETRIES = 1;
		public const int DNS_RETRIES = 3;
		/// <summary>
		/// In milliseconds; lookup attempt i is given DNS_TIMEOUT * i, so with three retries the
		/// totals are 3000, 6000 and 9000 ms.
		/// </summary>
		public const int DNS_TIMEOUT = 3000;

		#endregion //Fields


	//----CompressionEnabled----//
	/// <summary>
	/// Specifies whether or not packet compression is enabled on this session before bind.
	/// </summary>
	public virtual bool EnableCompression
	{
			get{return _compressionEnabled;}
			set{_compressionEnabled = value;}
	}
 



		//----ClientIPs----// 
		/// <summary>
		/// A list of IP address over which you wish to try to connect.
		/// </summary>
		public IPAddress[] ClientIPs
		{
			get{return _clientIPs;}
			set{_clientIPs = value;}
		}

	public int ConnectionRetries
	{
		get
		{
			return _connectionRetries;
		}
		set
		{
			if(value < 1)
			{
				throw new ArgumentException("Value must be greater than 0");
			}
			_connectionRetries = value;
		}
	}

		//----DNSResults----// 
		/// <summary>
		/// The results of the last DNS lookup for the host name.
		/// </summary>
		public CombinedDnsResult[] DNSResults
		{
			get{return _globalDnsResults;}
		}


		//----DNSServer----// 
		/// <summary>
		/// The IP address of the name server to use for connection
		/// </summary>
		public virtual IPAddress DNSServer
		{
			get
			{
				// The default name server is found once and cached; a failed lookup leaves the
				// field null, so the next get tries again.
				if (_dnsServer == null)
				{
					// use this exception handler to catch odd network card registry entries
					try
					{
						string ip = DnsQuery.GetDefaultNS();
						_dnsServer = ip == null || ip == string.Empty ? null : IPAddress.Parse(ip);
					}
					catch (Exception)
					{
						_dnsServer = null;
					}
				}
				return _dnsServer;
			}
			set 
			{
				_dnsServer = value;
			}
		}

		//----EnableKeepAlives----// 
		/// <summary>
		/// Specifies whether keep-alives are sent on this connection.
		/// </summary>
		public bool EnableKeepAlives
		{
			get{return _enableKeepAlives;}
			set{_enableKeepAlives = value;}
		}

		//----EnableStartTLS----// 
		/// <summary>
		/// Specifies whether StartTLS may be used on this connection.
		/// </summary>
		public virtual bool EnableStartTLS
		{
			get{return _enableStartTLS;}
			set{_enableStartTLS = value;}
		}
 
		//----EndPoint----// 
		/// <summary>
		/// The IP EndPoint you wish to connect to.
		/// </summary>
		public virtual IPEndPoint EndPoint
		{
			get{return _endPoint;}
			set 
			{
				// The port is copied before the endpoint is stored, so later Port or IPAddress
				// changes rebuild from the same values.
				if (value != null)
					_serverPort = value.Port;
				_endPoint = value;
				if (value != null)
					_IPAddress = value.Address;
				if (value != null && string.IsNullOrEmpty(_serverName))
					_serverName = value.Address.ToString();
			}
		}

		/// <summary>
		/// Gets a bool indicating whether this object has any DNS SRV results
		/// </summary>
		public bool HasDnsSRVResults
		{
			get
			{
				if (_globalDnsResults != null && _globalDnsResults.Length > 0)
				{
					// Returns true as soon as any result carries a service record, even if that
					// record has no host addresses.
					for (int i = _globalDnsResults.Length, j = 0; j < i; j++)
					{
						if (_globalDnsResults[j].SRVRecord != null)
							return true;
					}
				}
				return false;
			}
		}
		//----HostName----// 
		/// <summary>
		/// The name of the host to which you wish to connect.
		/// </summary>
		public virtual string HostName
		{
			get
			{
				return _serverName;
			}
			set 
			{
				if(value == null)
				{
					throw new System.ArgumentNullException("value");
				}

				if(value.Equals(string.Empty))
				{
					throw new System.ArgumentException("value cannot be an empty string");
				}
			
				_serverName = value;

				//strange workflow follows; this object keeps several important pieces
				//of data. Setting the HostName value can force change these other
				//data points.

				if(_xmppDomain == null || _xmppDomain.Equals(string.Empty))
				{
					_xmppDomain = _serverName;
				}

				//we don't need all this work if the value given is already an IP address
				bool isValidIP = false;
				// A dotted IPv4 string sets the address and endpoint directly with the current
				// port, so no lookup is needed.
				if(IsValidIP(value))
				{
					try
					{
						_IPAddress = IPAddress.Parse(value);
						_endPoint = new IPEndPoint(_IPAddress, _serverPort);
						isValidIP = true;
					}
					catch (FormatException)
					{
						isValidIP = false;
					}
					
				}
				// With SkipDNS set, no lookup is made, whether or not the value is an IP literal.
				if(!isValidIP && !SkipDNS)
				{
					if(WTrace.TraceEnabled)
						WTrace.TraceVerbose("Session HostName", typeof(ConnectionOptions), "The specified host name was not an IP address.  Trying DNS.");
					for (int i = 1; i <= DNS_RETRIES; i++)
					{
						if(WTrace.TraceEnabled)
							WTrace.TraceVerbose("Session HostName", typeof(ConnectionOptions), "Starting DNS try {0} of {1} for {2}", i, DNS_RETRIES, value);
						try
						{
							_globalDnsResults = XMPPDnsResolver.Lookup(value, XMPPDnsLookupTypeEnum.ClientToServer, DNS_TIMEOUT, DNS_TIMEOUT * i, DNSServer);
							if (_globalDnsResults != null && _globalDnsResults.Length > 0)
							{
								for (int j = _globalDnsResults.Length, k = 0; k < j; k++)
								{
									CombinedDnsResult curResult = _globalDnsResults[k];
									// The first result with both a service record and host
									// addresses wins, and its record's port replaces the current
									// port.
									if (curResult.SRVRecord != null && curResult.HostIPAddresses != null)
									{
										_IPAddress = GetIPFromIPList(curResult.HostIPAddresses);
										_serverPort = curResult.SRVRecord.Port;
										_endPoint = new IPEndPoint(_IPAddress, _serverPort);
										if (WTrace.TraceEnabled)
											WTrace.TraceVerbose("Session HostName", typeof(ConnectionOptions), "Found SRV for {0}. Remote Endpoint: {1} ", value, _endPoint);
										return;
									}
								}
								// was able to find host record, but not SRV record
								int hostIndex = -1;
								for (int j = _globalDnsResults.Length, k = 0; k < j && hostIndex < 0; k++)
								{
									if (_globalDnsResults[k].HostIPAddresses != null)
										hostIndex = k;
								}
								if (hostIndex >= 0)
								{
									_IPAddress = GetIPFromIPList(_globalDnsResults[hostIndex].HostIPAddresses);
									_endPoint = new IPEndPoint(_IPAddress, _serverPort);
									if (WTrace.TraceEnabled)
										WTrace.TraceVerbose("Session HostName", typeof(ConnectionOptions), "Found host record for {0}. Remote IP: {1}. Using Port {2} ", value, _IPAddress, _serverPort);
									// Leaves the retry loop once a result with host addresses is
									// found; otherwise the next attempt runs instead.
									break;
								}
							}
						}
						catch(TimeoutException)
						{
							if(WTrace.TraceEnabled)
								WTrace.TraceWarning("Client DNS", typeof(ConnectionOptions), "Dns timeout occured on retry {0} of {1}", i, DNS_RETRIES);
							// Only a timeout on the last attempt escapes; other exceptions leave
							// the setter at once. If every attempt returns nothing, the setter
							// completes without changing the address.
							if (i == DNS_RETRIES)
							{
								throw;
							}
						}
					}
				}
			}
		}


		#region Alternative Properties
		//----IPAddress----//
		/// <summary>
		/// The IP address to which you wish to connect.
		/// </summary>
		public virtual IPAddress IPAddress
		{
			get{return _IPAddress;}
			set
			{
				_IPAddress = value;
				// A null value throws from the IPEndPoint constructor after _IPAddress has already
				// been set.
				_endPoint = new IPEndPoint(value, _serverPort);
				if (string.IsNullOrEmpty(_serverName))		
					_serverName = value.ToString();
			}
		}
		#endregion //Alt Properties

		//----KeepAliveFrequencyMilliseconds----// 
		/// <summary>
		/// The interval, in milliseconds, between keep-alives.
		/// </summary>
		public int KeepAliveFrequencyMilliseconds
		{
			get{return _keepAliveFrequency;}
			set{_keepAliveFrequency = value;}
		}

		/// <summary>
		///  Get/Set the port to which you wish to connect.
		/// </summary>
		public virtual int Port
		{
			get{return _serverPort;}
			set 
			{
				_serverPort = value;
				// Before any address is known only the port is stored; the endpoint is built once
				// an address is set.
				if (_IPAddress != null)
					_endPoint = new IPEndPoint(_IPAddress, value);	
			}
		}

		//----ProxyEndpoint----// 
		/// <summary>
		/// Specifies the Endpoint of a running proxy server.
		/// </summary>
		public virtual IPEndPoint ProxyEndpoint
		{
			get{return _proxyEndPoint;}
			set{_proxyEndPoint = value;}
		}
 
		//----ProxyPassword----// 
		/// <summary>
		/// Specifies the password for the proxy server identified by <see cref="ProxyUserName"/>
		/// </summary>
		public virtual string ProxyPassword
		{
			get{return _proxyPass;}
			set{_proxyPass = value;}
		}
 
		//----ProxyType----// 
		/// <summary>
		/// Specifies what type of proxy system is in use.
		/// </summary>
		public virtual ProxyTypes ProxyType
		{
			get{return _proxyType;}
			set{_proxyType = value;}
		}
 
		//----ProxyUserName----// 
		/// <summary>
		/// Specifies the username of the user on the proxy server
		/// </summary>
		public virtual string ProxyUserName
		{
			get{return _proxyUser;}
			set{_proxyUser = value;}
		}
 
		//----RequireCompression----// 
		/// <summary>
		/// Require compression to be enabled OR RAISE EXCEPTION.
		/// </summary>
		public virtual bool RequireCompression
		{
			get{return _compressionRequired;}
			set
			{
				_compressionRequired = value;
				if (_compressionRequired) 
					_compressionEnabled = true;
			}
		}

		//----RequireStartTLS----// 
		/// <summary>
		/// Force Start TLS to be supported OR RAISE EXCEPTION.
		/// </summary>
		public virtual bool RequireStartTLS
		{
			get{return _requireStartTLS;}
			set
			{
				_requireStartTLS = value;
				// Requiring StartTLS forces it on; clearing the requirement leaves EnableStartTLS
				// unchanged.
				if (value && !_enableStartTLS) EnableStartTLS = true;
			}
		}
 
		//----SecureProtocol----// 
		/// <summary>
		/// Gets/Sets the secure protocol to use if StartSecurityWrapper is invoked.
		/// </summary>
		public SupportedSecureProtocol SecureProtocol
		{
			get{return _secureProtocol;}
			set{_secureProtocol = value;}
		}

		public bool SkipDNS
		{
			get { return _skipDns; }
			set { _skipDns = value; }
		}

		public bool SkipSRV
		{
			get { return _skipSrv; }
			set { _skipSrv = value; }
		}

		/// <summary>
		/// Specifies the culture/locale for this connection
		/// </summary>
		public CultureInfo StreamCulture
		{
			get{return _streamCulture;}
			set{_streamCulture = value;}
		}
	
	
		//----StreamType----// 
		/// <summary>
		///  The XML stream type to use for this session (Jabber or XMPP).
		/// </summary>
		public virtual StreamTypeEnum StreamType
		{
			get{return _streamType;}
			set
			{
				_streamType = value;
				// Choosing the Jabber stream turns off StartTLS and its requirement. Switching
				// back to XMPP does not turn them on again.
				if (_streamType == StreamTypeEnum.Jabber)
				{
					//metaphysically change TLS flags as a bi-product of feature toggle.
					_requireStartTLS = _enableStartTLS = false;
				}
			}
		}
 
		//----Supported XML Streams----// 
		/// <summary>
		/// What XMPP/Jabber stream variants this client supports.
		/// </summary>
		public virtual StreamTypesEnum StreamTypes
		{
			get{return _streamTypes;}
			set
			{
				_streamTypes = value;
				// Any flag combination that includes Jabber clears both StartTLS flags, even when
				// XMPP is included too.
				if ((_streamTypes & StreamTypesEnum.Jabber) == StreamTypesEnum.Jabber)
				{
					//metaphysically change TLS flags as a bi-product of feature toggle.
					_requireStartTLS = _enableStartTLS = false;
				}
			}
		}
 
		//----XMPPDomain----// 
		/// <summary>
		/// The general xmpp server name, as opposed to the name of the host that is connected to.
		/// </summary>
		public string XMPPDomain
		{
			get{return _xmppDomain;}
			set{_xmppDomain = value;}
		}

	}
}
