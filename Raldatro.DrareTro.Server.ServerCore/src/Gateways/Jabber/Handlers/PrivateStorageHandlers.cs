#region using directives

using System;
using System.Data;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Private;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Discovery;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.Trace;


#endregion

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
	/// <summary>
	/// Represents a PrivateStorageHandlers object.
	/// </summary>
	[Feature("jabber:iq:private")]
	[Traceable(TraceLevel.debug)]
	public class PrivateStorageHandlers : NonRoutableIQPacketHandlerBase
	{
		#region Constructor
		public PrivateStorageHandlers(InProcessGatewayBase g) : base(g)			
		{
		}
		#endregion

		#region Handlers
		[HandlesPacketOfType(typeof (PrivateGetRequest))]
		protected void PrivateStorageGetRequestHandler (PacketTransaction pt)
		{
			BasicNonRoutableHandler(pt);
		}
		
		[HandlesPacketOfType(typeof (PrivateStorageRequest))]
		protected void PrivateStorageSetHandler (PacketTransaction pt)
		{
			BasicNonRoutableHandler(pt);
		}

		/// <summary>
		/// Handles bookmark private storage get requests
		/// These requests are sent in the private storage get request form without a package as XEP-0048 Version 1.0 5.4
		/// </summary>
		/// <param name="pt">The packet to process</param>
		[HandlesPacketOfType(typeof (Raldatro.DrareTro.Core.IQ.Bookmarks.BookmarkGetRequest))]
		protected void BookmarkGetRequestHandler (PacketTransaction pt)
		{
			// need a clean request
			Raldatro.DrareTro.Core.IQ.Private.PrivateGetRequest clean = new Raldatro.DrareTro.Core.IQ.Private.PrivateGetRequest();
			clean.LoadXML(pt.Packet.GetXML());
			// restore meta
			clean.SocketID = pt.Packet.SocketID;
			// stuff it back
			pt.Packet = clean;
			
			// hand it off to the standard handler
			BasicNonRoutableHandler (pt);
		}

		/// <summary>
		/// Handles bookmark private storage requests
		/// These requests are sent in the private storage set form without a package as XEP-0048 Version 1.0 5.4
		/// </summary>
		/// <param name="pt">The packet to process</param>
		[HandlesPacketOfType(typeof (Raldatro.DrareTro.Core.IQ.Bookmarks.BookmarkStorageRequest))]
		protected void BookmarkStorageRequest (PacketTransaction pt)
		{
			// need a clean request
			Raldatro.DrareTro.Core.IQ.Private.PrivateStorageRequest clean = new Raldatro.DrareTro.Core.IQ.Private.PrivateStorageRequest();
			clean.LoadXML(pt.Packet.GetXML());
			// restore meta
			clean.SocketID = pt.Packet.SocketID;
			// stuff it back
			pt.Packet = clean;
			
			// hand it off to the standard handler
			BasicNonRoutableHandler (pt);
		}
		#endregion

		#region Base Members
		public override IQResultPacket GenerateIQResponse(IQPacket p, PacketTransaction pt)
		{
			if (p is PrivateGetRequest)
			{
				return HandleIQGet (WConvert.ToPrivateGetRequest (p));
			}

			if (p is PrivateStorageRequest)
			{
				return HandleIQSet (WConvert.ToPrivateStorageRequest (p));
			}
			
			return null;
		}
		#endregion

		#region Private IQ Handling Routines

		#region Private Handling
		/// <summary>
		/// HandleIQGet
		/// </summary>
		/// <param name="p"></param>
		public IQResultPacket HandleIQGet (PrivateGetRequest p)
		{
			if (p.PackageNamespaceURI.Equals (string.Empty) || 
				  p.PackageNodeName.Equals (string.Empty))
			{
				SessionManager.Server.HandleException(new NotAcceptablePacketException ("Invalid XML stanza", p));
				return null;
			}

			string storageKey = p.PackageNodeName + p.PackageNamespaceURI;
			JabberID fromJid  = p.From;
			
			// Retrieve user storage from the database based on the storage key and fromJid as the key
			DataSet dsUserStorage = UserStorages.ReadUserStorageByUserJIDNamespace (fromJid.JabberIDNoResource, storageKey);

			PrivateGetResponse reponse = new PrivateGetResponse(p);
			
			if (dsUserStorage.Tables[0].Rows.Count == 0)
			{					
				reponse.Package.InnerXml = string.Format("<{0} xmlns='{1}'/>", p.PackageNodeName, p.PackageNamespaceURI);
			}
			else
			{				
				string storageXml = Convert.ToString(dsUserStorage.Tables["UserStorage"].Rows[0]["StorageXML"]);
				reponse.Package.InnerXml = storageXml;
			}
			
			return reponse;
		}

		/// <summary>
		/// HandleIQSet
		/// </summary>
		/// <param name="p"></param>
		public IQResultPacket HandleIQSet (PrivateStorageRequest p)
		{
			JabberID authenticatedJid = SessionManager.GetJID(p.SocketID);
			XmlNodeList childNodes = p.PackageContainer.ChildNodes;
			XmlElement candidatePackage;
			string storageKey;

			// Ensure the nodes you want to add cannot be empty, there should be at least one
			if (childNodes.Count == 0)
			{
				SessionManager.Server.HandleException(new NotAcceptablePacketException ("Invalid XML stanza, no Storage Nodes", p));
				return null;
			}
		
			foreach (XmlNode n in childNodes)			
			{
				if (!(n is XmlElement))
				{
					SessionManager.Server.HandleException(new NotAcceptablePacketException ("Invalid XML stanza", p));
					return null;
				}
				
				candidatePackage = (XmlElement) n;

				if ( !(candidatePackage.HasAttribute("xmlns")) || (candidatePackage.GetAttribute("xmlns") == null) || (candidatePackage.GetAttribute ("xmlns").Equals (string.Empty)))				
				{
					SessionManager.Server.HandleException(new NotAcceptablePacketException ("Invalid XML stanza, no namespace on Storage Node", p));
					return null;
				}
				
				// By keying storage on the localname + namespace, a storage element is unique.
				storageKey = candidatePackage.Name + candidatePackage.GetAttribute("xmlns");
				
				UserStorages.SaveUserStorage(authenticatedJid.JabberIDNoResource, Constants.PrivateStorageType, storageKey, candidatePackage.OuterXml.Length, candidatePackage.OuterXml);
			}
			
			
			return new IQResultResponse (p);
		}
		#endregion
		
		#endregion
	}
}
