/*
 * Returns the server-to-server filter lists of a root domain as XML, together with the action
 * those filters apply. The domain comes from the request's target server, not from the caller's
 * session. The filter collection is read under its reader lock while it is written out.
 */
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Auth;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.IQ.Roster;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using System.Xml;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.AdministrationGateway.ServerToServer
{
    public class GetListsCommand:S2SCommand
    {
        public GetListsCommand(InProcessGatewayBase gw):base(gw)
        {}
        public override string Name
        {
            get { return "Get S2S White/Black Lists"; }
        }

        public override string NodeName
        {
            get { return "administration.s2s.filters.enumerate"; }
        }
        public override string PolicyName()
        {
            return "s2sfilters_enumerate";
        }
        public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p)
        {
            ExecuteCommandResponse resp = new ExecuteCommandResponse(p, CommandStatusAttributeEnum.completed);
            // The target server name is mapped to its root domain, so a request to a subdomain
            // returns the root domain's filters.
            DomainProperties dp = _sessionManager.GetDomainProperties(_sessionManager.GetRootDomainName(p.To.Server));
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("filters"));
            // A timeout of -1 waits with no limit for the reader lock, so a long-held writer lock
            // blocks this command.
            dp.S2SFilters.Lock.AcquireReaderLock(-1);
            try
            {
                dp.S2SFilters.WriteXml(doc.DocumentElement);
            }
            finally
            {
                // The lock is released in finally, so an exception while writing the XML cannot
                // leave the filters locked.
                dp.S2SFilters.Lock.ReleaseReaderLock();
            }
            
            // The filters element goes into the package first, and the action follows it as a
            // separate named value.
            resp.Package.Add(doc.DocumentElement);
            resp.Package.Add("action", dp.S2SFilterAction.ToString());
            return resp;
        }
    }
}
