/*
 * Answers service-discovery item queries and passes item replies through the base response helper.
 * Requests sent to the server, to a bare local user or to a user's resource all reach one method.
 * That method collects the discovery entities registered for the target JID and asks each entity
 * that accepts the requested node for its items and extensions. It merges everything into a single
 * reply addressed back to the sender.
 */
using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore.Discovery;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
  [TraceableAttribute()]
  [Feature(@"http://jabber.org/protocol/disco#items")]
  public class IQDiscoItemsHandlers : IQPacketHandlerBase
  {
    public IQDiscoItemsHandlers(InProcessGatewayBase g)
      : base(g)
    {
    }

    #region Handler Declarations

    [HandlesPacketOfType(typeof(DiscoveryItemsRequest))]
    protected void DiscoveryItemsRequestHandler(PacketTransaction pt)
    {
      BasicIQRequestHandler(pt);
    }

    [HandlesPacketOfType(typeof(DiscoveryItemsResponse))]
    protected void DiscoveryItemsResponseHandler(PacketTransaction pt)
    {
      BasicIQResponseHandler(pt);
    }

    #endregion

    /// <summary>
    /// All three request targets share InboundIQRequest, so any difference between server and user
    /// targets has to be made inside that method.
    /// </summary>
    protected override IQResultPacket InboundIQRequestToServer(IQPacket p)
    {
      return InboundIQRequest(p);
    }

    protected override IQResultPacket
      InboundIQRequestToLocalUserNoResource(IQPacket p)
    {
      return InboundIQRequest(p);
    }

    protected override IQResultPacket
      InboundIQRequestToLocalUserWithResource(IQPacket p)
    {
      return InboundIQRequest(p);
    }

    protected virtual IQResultPacket InboundIQRequest(IQPacket p)
    {
      DiscoveryItemsRequest request = WConvert.ToDiscoItemsRequest(p);
      DiscoveryItemsResponse response = new DiscoveryItemsResponse();

      DiscoveryEntityCollection entities =
        SessionManager.BuildDiscoEntityCollectionByJID(p.To);

      // With no registered entities, the reply is an empty response with From, To and ID taken
      // from the request.
      if (entities.Count == 0)
      {
        response.From = p.To;
        response.ID = p.ID;
        response.To = p.From;
        return response;
      }

      // A missing node becomes the empty string, so CanHandleNode never receives null; the reply
      // echoes the node only when the request named one.
      string node = request.Node ?? String.Empty;

      foreach (IDiscoveryEntity entity in entities)
      {
        try
        {
          // Every entity that accepts the node adds to the same reply, so two entities that both
          // handle "" place both item lists in it, in collection order.
          if (entity.CanHandleNode(node))
          {
            Object state = entity.BuildDiscoItemsState(request);
            DiscoveryItems items = entity.ItemsQuery(request, state);
            if (items == null)
            {
              // A null item list ends the whole query with a null result, and items already merged
              // from earlier entities are dropped.
              return null;
            }
            foreach (DiscoveryItem item in items)
            {
              response.Items.Add(item);
            }
            PacketExtensions extensions = entity.ItemsExtensions(request, state);
            if (extensions != null)
            {
              foreach (PacketExtension ext in extensions)
              {
                response.Extensions.Add(ext);
              }
            }
          }
        }
        catch (Exception exc)
        {
          // A failing entity is only traced, and only when tracing is on, and the loop moves on,
          // so the reply can carry results from the other entities.
          if (WTrace.TraceEnabled)
          {
            WTrace.TraceError("Disco", MyType,
                              "Error {0} Processing Items Query: {1}", exc, p);
          }
        }
      }
      if (!node.Equals(String.Empty))
      {
        response.Node = request.Node;
      }
      response.From = p.To;
      response.ID = p.ID;
      response.To = p.From;

      return response;
    }
  }
}
