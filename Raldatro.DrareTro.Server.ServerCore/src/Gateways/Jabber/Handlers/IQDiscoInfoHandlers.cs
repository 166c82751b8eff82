using System;

using Raldatro.Trace;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore.Discovery;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
	[Feature("http://jabber.org/protocol/disco#info")]
	[Traceable()]
	public class IQDiscoInfoHandlers : IQPacketHandlerBase
		{
		#region Constructors
		/// <summary>
		/// Only constructor.
		/// </summary>
		public IQDiscoInfoHandlers(InProcessGatewayBase g) : base(g)
			{
			}
		#endregion

		/// <summary>
		/// Handler for incoming DiscoveryInfoRequest packets.
		/// </summary>
		[HandlesPacketOfType(typeof(DiscoveryInfoRequest), false, false, false)]
		protected void DiscoveryInfoRequestHandler(PacketTransaction pt)
			{
			BasicIQRequestHandler(pt);
			return;
			}

		/// <summary>
		/// Handler for incoming DiscoveryInfoResponse packets.
		/// </summary>
		[HandlesPacketOfType(typeof(DiscoveryInfoResponse), false, false, false)]
		protected void DiscoveryInfoResponseHandler(PacketTransaction pt)
			{
			BasicIQResponseHandler(pt);
			return;
			}

		/// <summary>
		/// Handles a Iq request sent to the server.
		/// </summary>
		/// <param name="p">The IQPacket that was just received.</param>
		/// <returns>The Iq result packet to send to the user (or null if there is no response)</returns>
		protected override IQResultPacket InboundIQRequestToServer(IQPacket p)
			{
			return InboundIQRequest(p); // let general handler deal with request
			}

		/// <summary>
		/// Handles a Iq request sent to another user.
		/// </summary>
		/// <param name="p">The IQPacket that was just received.</param>
		/// <returns>The Iq result packet to send to the user (or null if there is no response)</returns>
		protected override IQResultPacket InboundIQRequestToLocalUserNoResource(IQPacket p)
			{
			return InboundIQRequest(p);  // let general handler deal with request
			}

		/// <summary>
		/// Handles a Iq request sent to another user.
		/// </summary>
		/// <param name="p">The IQPacket that was just received.</param>
		/// <returns>The Iq result packet to send to the user/server (or null if there is no response)</returns>
		protected virtual IQResultPacket InboundIQRequest(IQPacket p)
			{
			string toDomain = p.To.Server;

			// get information about the recipient.
			DiscoveryInfoRequest iiReq = WConvert.ToDiscoInfoRequest(p);

			// get all the discovery entiries that support info discovery
			DiscoveryEntityCollection entityCollection = this.SessionManager.BuildDiscoEntityCollectionByJID(p.To); 

			// create a result packet
			DiscoveryInfoResponse resp = new DiscoveryInfoResponse(iiReq);
			// The response swaps From and To and keeps the request ID, so the requester can match
			// it.
			resp.From = p.To;
			resp.ID = p.ID;
			resp.To = p.From;

			// if there aren't any entries at all, then return immediately with the empty response
			if (entityCollection.Count == 0)
				{
				return resp;
				}

			// otherwise go through each of the entries
			string node = iiReq.Node;
			// A missing node attribute means the root node, which is passed to entities as an
			// empty string.
			if (node == null) node = string.Empty;
			foreach (IDiscoveryEntity tentity in entityCollection)
				{
				try
					{
					if (tentity.CanHandleNode(node))
						{
						// this method can handle the specified node so get
						IDiscoveryEntity discoEntity = tentity;

						// let it build the state to handle this request. This will cause IO events to trigger and will involve any internal
						// security stuffs it needs. This is also where parameters for a request will be extracted if it has any.
						object discoInfoState = discoEntity.BuildDiscoInfoState(iiReq);

						// get the identities supported by this entity
						DiscoveryInfoIdentities identities = discoEntity.IdentityList(iiReq, discoInfoState);
						if (identities != null)
							{
							foreach (DiscoveryInfoIdentity tident in identities.Values)
								{
								resp.Identities.Add(tident);
								}
							}

						// add features.
						DiscoveryInfoFeatures features = discoEntity.FeatureList(iiReq, discoInfoState);
						if (features != null)
							{
							foreach (DiscoveryInfoFeature tfeature in features.Values)
								{
								resp.Features.Add(tfeature);
								}
							}

						// finally see if anything in the extension list
						PacketExtensions extns = discoEntity.InfoExtensions(iiReq, discoInfoState);
						if (extns != null)
							{
							foreach (PacketExtension tExtn in extns)
								{
								resp.AddExtension(tExtn);
								}
							}
						}
					}
				catch(PacketException)
					{
					throw;
					}
				catch(StreamException)
					{
					throw;
					}
				catch(Exception inner)
					{
					// this means the delegate had problems getting info for the holder or servers.
					if(WTrace.TraceEnabled)
						{
						WTrace.TraceError("Disco", MyType, "Error {0} Processing Info Query {1}", inner, p);
						}
					}
				}
			return resp;
			}
		}
}
