using System;
using System.Collections.Generic;
using System.Net;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.IQ.MultimediaSession
{
	/// <summary>
	/// An object representing the response to a MultimediaSessionRequest.
	/// </summary>
	[Traceable(TraceLevel.Verbose)]
	public class MultimediaSessionResponse : IQResultPacket
	{
		private bool											_accept;
		private Dictionary<int, IPAddress>						_addresses;
		private bool											_audio;
		private bool											_audioReceive;
		private bool											_video;
		private bool											_videoReceive;

		/// <summary>
		/// Instantiates a new blank instance of the <see cref="MultimediaSessionResponse"/>
		/// IQ Response packet.
		/// </summary>
		public MultimediaSessionResponse() : base(XMPPNamespaces.Raldatro.RTCNamespace)
		{			
			// Never null after this constructor, so GetProperties has a dictionary to check. The
			// addresses constructor and the setter may still store null, which GetProperties
			// tolerates.
			_addresses = new Dictionary<int, IPAddress>();
		}

		/// <summary>
		/// Constructs a new Multimedia Session Response IQ packet.
		/// </summary>		
		/// <param name="p">The request to being handled by this response packet.</param>
		public MultimediaSessionResponse(MultimediaSessionRequest p) : 
			base(XMPPNamespaces.Raldatro.RTCNamespace, p)
		{
			_addresses = new Dictionary<int, IPAddress>();
		}

		/// <summary>
		/// Constructs a new Multimedia Session Response IQ packet.
		/// </summary>		
		/// <param name="p">The request to being handled by this response packet.</param>
		/// <param name="accept">The indication whether we accept this multimedia request</param>
		public MultimediaSessionResponse(MultimediaSessionRequest p, bool accept) : 
			base(XMPPNamespaces.Raldatro.RTCNamespace, p)
		{
			_addresses = new Dictionary<int, IPAddress>();
			_accept = accept;
		}

		/// <summary>
		/// Constructs a new Multimedia Session Response IQ packet.
		/// </summary>		
		/// <param name="p">The request to being handled by this response packet.</param>
		/// <param name="addresses">The addresses of bounded sockets at specific priorities.</param>
		public MultimediaSessionResponse(MultimediaSessionRequest p, Dictionary<int, IPAddress> addresses) :
			base(XMPPNamespaces.Raldatro.RTCNamespace, p)
		{
			_addresses		= new Dictionary<int, IPAddress>();
			_accept			= true;
			// The caller's dictionary is kept by reference, so later changes to it appear in the
			// packet built from this object. Passing addresses also marks the response as
			// accepted.
			_addresses		= addresses;
		}

		/// <summary>
		/// Adds the additional properties provided by Multimedia Session packet
		/// to the passed in XML node.
		/// </summary>
		/// <param name="properties">The node build upon to add the Multimedia Session specific
		/// XML here.</param>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);

			// Fetches or creates the query element under iq in the RTC namespace. Each flag below
			// adds an empty marker element, and its presence means true.
			XmlElement result		= XMLNodeUtilities.GetCreateElement(properties["iq"], 
				"query", XMPPNamespaces.Raldatro.RTCNamespace, true, true);
			XmlElement temp;

			if(_video)
			{
				temp				= result.OwnerDocument.CreateElement("video", XMPPNamespaces.Raldatro.RTCNamespace);
				result.AppendChild(temp);	
			}
			if(_audio)
			{
				temp				= result.OwnerDocument.CreateElement("audio", XMPPNamespaces.Raldatro.RTCNamespace);
				result.AppendChild(temp);	
			}
			if(_videoReceive)
			{
				temp				= result.OwnerDocument.CreateElement("videoreceive", XMPPNamespaces.Raldatro.RTCNamespace);
				result.AppendChild(temp);	
			}
			if(_audioReceive)
			{
				temp				= result.OwnerDocument.CreateElement("audioreceive", XMPPNamespaces.Raldatro.RTCNamespace);
				result.AppendChild(temp);	
			}
			if(_accept)
			{
				temp				= result.OwnerDocument.CreateElement("accept", XMPPNamespaces.Raldatro.RTCNamespace);
				result.AppendChild(temp);	
			}
			if(_addresses != null && _addresses.Count > 0)
			{
				IPAddress address;
				foreach (int priority in _addresses.Keys)
				{
					address	= _addresses[priority];
					if(address != null)
					{
						temp			= result.OwnerDocument.CreateElement("address", XMPPNamespaces.Raldatro.RTCNamespace);
						temp.SetAttribute("priority", priority.ToString());
						temp.InnerText	= address.ToString();
						result.AppendChild(temp);
					}
				}
			}
		}

		/// <summary>
		/// Loads the additional class properties provided by the Multimedia Session Response packet from
		/// the provided XML data.
		/// </summary>
		/// <param name="properties"></param>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);

			// A fresh dictionary, so loading never merges into addresses left from an earlier load
			// or into a dictionary the caller owns.
			_addresses	= new Dictionary<int, IPAddress>();

			_video		= false;
			_accept		= false;

			// The indexer returns null when there is no query element in this namespace, so such a
			// packet cannot be loaded.
			XmlElement result = properties["iq"]["query", XMPPNamespaces.Raldatro.RTCNamespace];
			foreach(XmlNode node in result.ChildNodes)
			{
				if(node.NodeType == XmlNodeType.Element)
				{
					XmlElement element = node as XmlElement;
					if(element != null && element.NamespaceURI.Equals(XMPPNamespaces.Raldatro.RTCNamespace))
					{
						if(element.Name.Equals("address"))
						{
							if(element.HasAttribute("priority"))
							{
								try
								{
									// A bad priority or IP text throws FormatException, which is
									// caught below so one bad address does not stop the rest from
									// loading.
									int index				= int.Parse(element.GetAttribute("priority"));
									IPAddress ipAddress		= IPAddress.Parse(element.InnerText);
									// When priorities repeat, the first address in document order
									// wins.
									if(!_addresses.ContainsKey(index))
									{
										_addresses[index]	= ipAddress;
									}
								}
								catch(FormatException ex)
								{
									if(WTrace.TraceEnabled)
									{
										WTrace.TraceWarning(typeof(MultimediaSessionResponse), 
											"Invalid {0} address. {1}", XMPPNamespaces.Raldatro.RTCNamespace,
											ex);
									}
								}
							}
						}
						else if(element.Name.Equals("video"))
						{
							_video = true;			
						}
						else if(element.Name.Equals("accept"))
						{
							_accept = true;			
						}
						else if(element.Name.Equals("audio"))
						{
							_audio	= true;
						}
						else if(element.Name.Equals("audioreceive"))
						{
							_audioReceive = true;
						}
						else if(element.Name.Equals("videoreceive"))
						{
							_videoReceive = true;
						}
					}
				}
			}
		}

		#region Properties
		/// <summary>
		/// Indicates if the service is accepting the media session request
		/// </summary>
		public bool Accept
		{
			get {return _accept;}
			set	{_accept = value;}
		}

		/// <summary>
		/// The remote addresses, indexed by their associated priorities.
		/// </summary>
		public Dictionary<int, IPAddress> Addresses
		{
			get {return _addresses;}
			set {_addresses = value;}
		}
	
		/// <summary>
		///  Whether you can send audio over the media session
		/// </summary>
		public bool Audio
		{
			get {return _audio;}
			set	{_audio = value;}
		}

		/// <summary>
		///  Whether you can receive audio over the media session
		/// </summary>
		public bool AudioReceive
		{
			get {return _audioReceive;}
			set	{_audioReceive = value;}
		}

		/// <summary>
		/// Whether you can send video over the media session
		/// </summary>
		public bool Video
		{
			get {return _video;}
			set	{_video = value;}
		}

		/// <summary>
		/// Whether you can receive video over the media session
		/// </summary>
		public bool VideoReceive
		{
			get {return _videoReceive;}
			set	{_videoReceive = value;}
		}
		#endregion
	}
}
