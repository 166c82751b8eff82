namespace Raldatro.DrareTro.Core.IQ.Bytestreams
{
	using System;
	using System.Xml;
	using Raldatro.DrareTro.Base;
	using System.Net;

	/// <summary>
	///		Represents a streamhost that a peer may try to 
	///		connect to (XEP-0065).  All the necessary properties of a streamhost
	///		are located in this container class and methods for getting
	///		and setting the properties from XML are provided.
	/// </summary>
	public class StreamHost
	{
		/// <summary>
		/// _ip caches the resolved address of _host and is cleared whenever the host changes.
		/// </summary>
		private string _host;
		private IPAddress _ip;
		private JabberID _jid;
		private int _port;
		private string _zeroConf;

		/// <summary>
		///		Constructs an empty <c>StreamHost</c>.
		/// </summary>
		public StreamHost()
		{
			_host = String.Empty;
			_zeroConf = String.Empty;
			_jid = new JabberID();
		}

		
		/// <summary>
		///		Constructs an empty <c>StreamHost</c> from an XML element.
		/// </summary>
		/// <param name="properties">SEt the properties that will determine
		/// the fields of this class.
		///	</param>
		/// <seealso cref="SetProperties"/>
		public StreamHost(XmlElement properties)
		{
			_host = String.Empty;
			_zeroConf = String.Empty;
			_jid = new JabberID();
			SetProperties(properties);
		}

		/// <summary>
		///		Constructs a stream host instance given just the basic parameters.
		/// </summary>
		/// <param name="host">The host.</param>
		/// <param name="port">The port number.</param>
		/// <param name="jid"><see cref="JabberID"/>.</param>
		public StreamHost (string host, int port, JabberID jid )
		{
			// Fields start at safe defaults before the validating setters run, so a bad argument
			// still leaves them non-null.
			_host = string.Empty;
			_zeroConf = string.Empty;
			_jid = new JabberID();

			//initialize vars
			Host = host;
			Port = port;
			JID = jid;
		}

		/// <summary>
		///		Constructs a stream host instance given just the basic parameters.
		/// </summary>
		/// <param name="host">The host.</param>
		/// <param name="port">The port number.</param>
		/// <param name="jid"><see cref="JabberID"/>.</param>
		/// <param name="zeroconf">zero conf string.</param>
		public StreamHost (string host, int port, JabberID jid, string zeroconf)
		{
			_host = string.Empty;
			_zeroConf = string.Empty;
			_jid = new JabberID();

			//initialize vars
			Host = host;
			Port = port;
			JID = jid;
			ZeroConf = zeroconf;
		}

		/// <summary>
		///		Gets the properties from THIS instance and places them in the
		///		<paramref name="properties"/> container---which is a child node.
		/// </summary>
		/// <param name="properties">XML container to be populated.</param>
		public void GetProperties(XmlElement properties)
		{
			XMLNodeUtilities.SetAttribute(properties, "host", _host);
			// The trailing 0 is the value passed with the port.
			XMLNodeUtilities.SetAttribute(properties, "port", _port, 0);
			XMLNodeUtilities.SetAttribute(properties, "jid", _jid.ToString());
			XMLNodeUtilities.SetAttribute(properties, "zeroconf", _zeroConf);
		}

		/// <summary>
		///		Sets the properties on THIS object instance from an <see cref="XmlElement"/>.
		/// </summary>
		/// <param name="properties">XML container containing properties.</param>
		public void SetProperties(XmlElement properties)
		{
			// This bypasses the validating setters, so _ip is not cleared here and a negative port
			// is not rejected.
			_host = properties.GetAttribute("host");
			_port = XMLNodeUtilities.GetIntegerAttribute(properties, "port");
			_jid = JabberID.Parse( properties.GetAttribute("jid") );
			_zeroConf = properties.GetAttribute("zeroconf");
		}
		
		/// <summary>
		///		The host name or IP of the endpoint SOCKS5 stream host.
		/// </summary>
		public string Host
		{
			get {					return _host;								}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				
				_host = value;
				_ip = null;
			}
		}
		
		/// <summary>
		///		The <see cref="IPAddress"/> of the <see cref="StreamHost"/>.
		/// </summary>
		public IPAddress IP
		{
			get
			{ 
				// Name resolution runs lazily on first access and the first address is cached; it
				// can block, and it can fail if no addresses come back.
				if (_ip == null && _host != null && !_host.Equals(String.Empty))
				{
					//try to resolve the host name
					IPHostEntry ipEntry = Dns.GetHostEntry(_host);
					_ip = ipEntry.AddressList[0];
				}

				return _ip;									
			}
			set
			{
				//update the host string
				if (value == null)
					_host = String.Empty;
				else
					_host = value.ToString();

				//set the ip address
				_ip = value;
			}
		}

		/// <summary>
		///		The <see cref="JabberID"/> for THIS stream host.
		/// </summary>
		public JabberID JID
		{
			get {					return _jid;								}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				_jid = value;
			}
		}
		
		/// <summary>
		///		The port number of the endpoint.
		/// </summary>
		public int Port
		{
			get {					return _port;								}
			set
			{
				// Zero is accepted; only negative values are rejected.
				if (value < 0)
					throw new ArgumentException("value must be greater " +
						"than or equal to 0");

				_port = value;
			}
		}
		
		/// <summary>
		///		The zero conf string of the endpoint SOCKS5 stream host.
		/// </summary>
		public string ZeroConf
		{
			get {					return _zeroConf;								}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				_zeroConf = value;
			}
		}
		
	}
}
