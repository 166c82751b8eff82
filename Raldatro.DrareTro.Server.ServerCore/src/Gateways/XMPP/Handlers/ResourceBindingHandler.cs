using System;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.ResourceBinding;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.CoreLib.StringPrep;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.XMPP.Handlers {
  /// <summary>
  /// Handles Resource Binding requests. (XMPP-core 7)
  /// </summary>
  [Traceable( TraceLevel.Off )]
  public class ResourceBindingHandler : IQPacketHandlerBase
  {
    #region Class Variables
    /// <summary>
    /// Stored lower-cased so it can be compared against normalized requested resources.
    /// </summary>
    private string _broadcastResource;
    #endregion

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="gw"></param>
    public ResourceBindingHandler(XMPPGateway gw) : base(gw) {
      _broadcastResource = gw.Configuration.BroadcastResource.ToLower();
    }

    #region Handlers
    /// <summary>
    /// Handles a Resource Bind Request
    /// </summary>
    [HandlesPacketOfType(typeof(ResourceBindRequest), false, true, false)]
    public void ResourceBindRequestHandler(PacketTransaction pt)
    {
      // Only client sockets may bind resources; other categories leave the packet for another
      // handler.
      if (pt.Socket.Category != SocketCategoryEnum.Client)
      {
        pt.SetHandledFalseAllowTrue(); 
        return;
      }

      ResourceBindRequest bindReq = Raldatro.DrareTro.Core.WConvert.ToResourceBindRequest(pt.Packet);
      
      try
      {
        string resource = null;
        bool resourceSpecified = false;

        // User has not supplied a resource up front.. We need to generate one
        // GUID-type resources are the default (XMPP-core 7.3.1)
        if (bindReq.Resource.Equals(string.Empty))
        {
          resourceSpecified = false;
          System.Guid guid = System.Guid.NewGuid();
          resource = guid.ToString();
        }
        else
        {
          resourceSpecified = true;
          resource = bindReq.Resource;
        }

        // Normalize the new resource
        try
        {
          resource = JabberID.NormalizeResource(resource);
        }
        catch (StringPrepException)
        {
          SessionManager.Server.HandleException(new JIDMalformedPacketException("The Resource Failed to pass ResourcePrep.", bindReq, PacketExceptionActionTypeEnum.StreamError));
          return;
        }

        // Prohibit the name of the broadcast resource from being chosen
        if (resource.Equals(_broadcastResource)) {
          SessionManager.Server.HandleException(new BadRequestPacketException("The requested resource is prohibited on this domain.", bindReq, PacketExceptionActionTypeEnum.StreamError));
          return;
        }

        // Get the bare JID for this user - we will attempt to bind this new resource to this user
        JabberID jid = SessionManager.GetJID(bindReq.SocketID);
        
        // Perform the resource bind
        JabberID newJID = null;
        // A requested name that cannot be bound is retried once with a GUID; a failure on a
        // generated name, or on the retry, propagates.
        try
        {
          newJID = SessionManager.BindResourceToUser(jid, resource, bindReq.SocketID);
        }
        catch (Exception)
        {
          // If we ask for a specific resource id and we get an exception, we might have picked a bad name..
          // We then try with a GUID - as Jabber spec recommends
          if (resourceSpecified)
          {
            resource = System.Guid.NewGuid().ToString();
            newJID = SessionManager.BindResourceToUser(jid, resource, bindReq.SocketID);
          }
          else
          {
            // have to throw here
            throw;
          }
        }

        // Send a reply
        ResourceBindResponse reply = new ResourceBindResponse(newJID, bindReq.SocketID, bindReq.ID);
        // The reply goes out before the feature is marked applied, using the JID actually bound,
        // which may differ from the requested one.
        SendAndForget(reply);

        // Use the resource binding feature
        SessionManager.StreamFeatureApplied(bindReq.SocketID, Raldatro.DrareTro.Core.Stream.ResourceBindStreamFeature.Name);
      }
      finally
      {
        // Marks the packet handled even on early returns and exceptions so no other handler
        // processes it.
        pt.SetHandledTrueAllowFalse();
      }
    }
    #endregion
  }
}
