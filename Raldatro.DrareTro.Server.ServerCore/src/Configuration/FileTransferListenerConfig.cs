/*
 * Describes one listening endpoint of the file transfer proxy: an IP address, a port and a buffer
 * pool configuration, with an XML round trip. The IP and Port setters reject null and values below
 * 1. SetProperties assigns the fields directly, so values read from XML do not pass through those
 * checks.
 */
using System;
using Raldatro.DrareTro.Base.Configuration;
using System.Xml;
using System.Net;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
	public class FileTransferListenerConfig
	{
		System.Net.IPAddress _ip;
		int _port;
		BufferPoolConfig _bufferPool;

		/// <summary>
		/// Defaults: any local address, port 1080, and a freshly constructed buffer pool
		/// configuration.
		/// </summary>
		public FileTransferListenerConfig()
		{
			_ip = System.Net.IPAddress.Any;
			_port = 1080;
			_bufferPool = new BufferPoolConfig();
		}

		/// <summary>
		/// The IP and port go through the property setters, so a null address or a port below 1
		/// throws; bufferConfig is stored as given.
		/// </summary>
		public FileTransferListenerConfig(IPAddress listenIP, int listenPort, BufferPoolConfig bufferConfig)
		{
			IP = listenIP;
			Port = listenPort;
			_bufferPool = bufferConfig;
		}

		public BufferPoolConfig BufferPool
		{
			get {return _bufferPool;}
		}

		public IPAddress IP
		{
			get { return _ip; }
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				_ip = value;
			}
		}

		public int Port
		{
			get { return _port; }
			set
			{
				// Only the lower bound is checked, so 0 and negative ports throw and any positive
				// value is accepted.
				if (value < 1) throw new ArgumentException("value must be greater than 0");
				_port = value;
			}
		}

		public void GetProperties(XmlElement xml)
		{
			xml.SetAttribute("ip", _ip.ToString());
			xml.SetAttribute("port", _port.ToString());
			// The buffer pool is nested in a "BufferPool" child element with no namespace.
			_bufferPool.GetProperties(XMLNodeUtilities.GetCreateElement(xml, "BufferPool", String.Empty, true));
		}

		public void SetProperties(XmlElement xml)
		{
			// IPAddress.Parse throws FormatException for an empty or malformed value, so a missing
			// "ip" attribute (read as "") fails the load.
			_ip = IPAddress.Parse( xml.GetAttribute("ip"));
			_port = XMLNodeUtilities.GetIntegerAttribute(xml, "port");
			_bufferPool.SetProperties( XMLNodeUtilities.GetCreateElement(xml, "BufferPool", String.Empty, false));
		}
	}
}
