/*
 * Answers last-activity queries. Sent to the server, it reports seconds of uptime since the
 * cluster or server came online, according to the stored record. Sent to a bare local user, it
 * reports seconds since that user's last logoff. A user who is online, or who has no recorded
 * logoff, gets no reply: the case goes to the server's exception handler and the method returns
 * null.
 */
using System;
using System.Data;
using System.Globalization;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.IQ.Last;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Discovery;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers
{
  [Feature(@"jabber:iq:last")]
  [TraceableAttribute(TraceLevel.Monitor)]
  public class IQLastHandlers : IQPacketHandlerBase
  {
    public IQLastHandlers(InProcessGatewayBase g)
      : base(g)
    {
    }

    [HandlesPacketOfType(typeof(LastRequest))]
    protected void LastRequestHandler(PacketTransaction pt)
    {
      BasicIQRequestHandler(pt);
    }

    [HandlesPacketOfType(typeof(LastResponse))]
    protected void LastResponseHandler(PacketTransaction pt)
    {
      BasicIQResponseHandler(pt);
    }

    protected override IQResultPacket 
      InboundIQRequestToServer(IQPacket originalPacket)
    {
      // Both branches below set startup on every path, so this default value never reaches the
      // result.
      DateTime startup = new DateTime();
      // A clustered server reports the cluster's online time rather than its own.
      if (SessionManager.IsClustered)
      {
        using (DataSet ds = Clusters.ReadClusterByID(SessionManager.ClusterID))
        {
          if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0
              || ds.Tables[0].Rows[0].IsNull("ClusterCameOnlineDate"))
          {
            // With no row or a null date, startup is set to the current time, so the reported
            // uptime is about 0 seconds.
            startup = DateTime.Now;
          }
          else
          {
            startup = Convert.ToDateTime(ds.Tables[0].Rows[0]
              ["ClusterCameOnlineDate"]);
          }
        }
      }
      else
      {
        using (DataSet ds = Servers.ReadServerByID(SessionManager.ServerId))
        {
          if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0
              || ds.Tables[0].Rows[0].IsNull("ServerCameOnlineDate"))
          {
            startup = DateTime.Now;
          }
          else
          {
            startup = Convert.ToDateTime(ds.Tables[0].Rows[0]
              ["ServerCameOnlineDate"]);
          }
        }
      }
      TimeSpan up = DateTime.Now.Subtract(startup);
      // Only whole seconds are sent, in invariant format, so 90.5 seconds goes out as "90".
      return new LastResponse(originalPacket as LastRequest)
                           {Seconds = ((long)up.TotalSeconds).ToString(CultureInfo.InvariantCulture)};
    }

    protected override IQResultPacket 
      InboundIQRequestToLocalUserNoResource(IQPacket p)
    {
      // The check uses the bare JID, so a user with any resource online counts as online.
      if (SessionManager.IsJIDOnline(p.To.BareJID))
      {
        SessionManager.Server.HandleException(
          new UnexpectedRequestPacketException(
            @"Behavior is undefined for IQ:Last for a user that is online.",
            p
            )
          );
        return null;
      }
      // The lookup is keyed on the full string form of the To JID, not on BareJID as in the online
      // check above.
      using (DataSet ds = Users.ReadUserByID(p.To.ToString()))
      {
        if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0
            || ds.Tables[0].Rows[0].IsNull("LastLogoffDate"))
        {
          // A missing user row or a null logoff date is reported as an unexpected request, and the
          // caller gets null instead of a reply.
          SessionManager.Server.HandleException(
            new UnexpectedRequestPacketException(@"No Known Logoff Time.", p)
            );
          return null;
        }
        DateTime logout = Convert.ToDateTime(
          ds.Tables[0].Rows[0]["LastLogoffDate"]);

        // For example, a logoff two hours ago gives a span of 7200 seconds, and the reply sends
        // "7200".
        TimeSpan inactivity = DateTime.Now.Subtract(logout);
        // using the TotalSeconds, we report the entire time instead of a day/hr/min/sec breakdown!
        return new LastResponse(p as LastRequest)
                             {
                               Seconds = ((long)inactivity.TotalSeconds).ToString(CultureInfo.InvariantCulture)
                             };
      }
    }
  }
}
