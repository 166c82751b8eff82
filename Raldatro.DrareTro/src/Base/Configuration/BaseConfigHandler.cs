/*
 * Converts the listener configuration section to a BaseConfig and back: Create reads each listener
 * element and the BufferPool element into the config, and Serialize writes the same shapes into a
 * new listeners element.
 */
using System;
using System.Xml;
using System.Net;
using System.Net.Sockets;
using System.Configuration;
using Microsoft.ApplicationBlocks.ConfigurationManagement;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Base.Configuration
{
	/// <summary>
	/// Reads and writes the listener and buffer pool configuration section.
	/// </summary>
	public class BaseConfigHandler : IConfigurationSectionHandlerWriter, IConfigurationSectionHandler
	{
		public BaseConfigHandler()
		{
		}

		public object Create(object parent, object configContext, XmlNode section)
		{
			BaseConfig returnVal = new BaseConfig();

			XmlElement listenerElements = (XmlElement) section;
			ListenerHandler listenerHandler = new ListenerHandler();
			// Only direct children of the section are scanned; text, comments and elements named
			// other than listener are skipped.
			foreach( XmlNode node in listenerElements.ChildNodes )
			{
				if( node.NodeType == XmlNodeType.Element
					&& node.Name.Equals( "listener" ) )
				{
					XmlElement listenerElem = (XmlElement) node;

					IPEndPoint listenerEndPoint = new IPEndPoint( IPAddress.Parse( listenerElem.GetAttribute( "ip" ) ),
										int.Parse( listenerElem.GetAttribute( "port" ) ) );
					returnVal.SocketListenerConfigs.Add( listenerEndPoint.ToString(),
						listenerHandler.Create( listenerElements, configContext, listenerElem ) );
				}
			}

			returnVal.BufferPoolConfig.SetProperties( XMLNodeUtilities.GetCreateElement( listenerElements, "BufferPool", String.Empty, false ) );
			return returnVal;
		}

		public XmlNode Serialize(object value)
		{
			BaseConfig config = (BaseConfig)value;
			XmlElement listenersElem = ( new XmlDocument() ).CreateElement( "listeners" );

			// for each listenerconfig, output a listener key 
			ListenerHandler lHandler = new ListenerHandler();
			foreach( XMPPSocketListenerConfig lconfig in config.SocketListenerConfigs.Values )
			{
				// Each listener is appended by rewriting InnerXml, so the content already written
				// is parsed again on every pass.
				listenersElem.InnerXml = listenersElem.InnerXml + lHandler.Serialize( lconfig ).OuterXml;
			}

			config.BufferPoolConfig.GetProperties( XMLNodeUtilities.GetCreateElement( listenersElem, "BufferPool", String.Empty, true ) );
			return listenersElem;
		}
	}
}
