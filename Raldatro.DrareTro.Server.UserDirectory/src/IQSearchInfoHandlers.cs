/*
 * Answers requests for the directory's search form. The constructor copies the configured title
 * and instructions into a default DataForm once. For each permitted request,
 * UserSearch.BuildSearchForm asks the addressed root domain's user manager for the form, starting
 * from that default, and the result is sent in a SearchInfoResponse. Requests that fail the
 * permission check get the not-authorized error instead.
 */
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Search;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers;
using Raldatro.Trace;
using WConvert = Raldatro.DrareTro.Server.ServerCore.WConvert;

namespace Raldatro.DrareTro.Server.UserDirectory
{
	#region IQSearchInfoHandlers

	/// <summary>
	/// The IQ Search Protocol based in the XEP-0055 
	/// transaction: Search For Contact<br\>
	/// pktname: The name of the packet. CASE INSENSITIVE.<br\>
	/// </summary>
    [Traceable(TraceLevel.ALL)]
    public class IQSearchInfoHandlers : IQPacketHandlerBase
	{
        private UserDirectoryComponent _directory;
        /// <summary>
        /// Filled once at construction, so a changed title or instructions appears only when a new
        /// handler instance is built, as UserDirectoryComponent.ReadConfiguration does.
        /// </summary>
        private DataForm _defaultForm;
        public IQSearchInfoHandlers(UserDirectoryComponent directory) 
            :base(directory)
        {
            _directory = directory;

            _defaultForm = new DataForm();
            BuildSearchForms();
        }

        private void BuildSearchForms()
        {
            // Reads Configuration directly, so the component's configuration must be loaded before
            // this handler is constructed.
            _defaultForm.Instructions = _directory.Configuration.Instructions;
            _defaultForm.Title = _directory.Configuration.Title;
        }

		/// <summary>
		/// Handles the search request
		/// </summary>
		/// <param name="p">the request packet</param>
		/// <returns>result or null</returns>
		[HandlesPacketOfType(typeof(SearchInfoRequest))]
		public void IQSearchInfoHandler(PacketTransaction pt)
		{
		    BasicIQRequestHandler(pt);
		}

		/// <summary>
		/// Both branches return null because the reply or error is sent directly rather than
		/// returned.
		/// </summary>
		protected override IQResultPacket InboundIQRequestToServer(IQPacket p)
		{
            if (UserSearch.CanEntitySearch(p.From, p.To, _directory))
            {
                // The requester's socket id is passed so the user manager can build the form for
                // that connection.
                DataForm dataForm = UserSearch.BuildSearchForm(SessionManager.GetRootDomainName(p.To.Server), _defaultForm, p.SocketID, _directory);
                SearchInfoResponse responsePacket = new SearchInfoResponse(WConvert.ToSearchInfoRequest(p));
                responsePacket.AddExtension(dataForm);
                SendAndForget(responsePacket);
                
                return null;
            }
            else
            {
                UserSearch.DenySearchRequest(p, SessionManager);
                return null;
            }
        }
	}

	#endregion IQSearchInfoHandlers
}
