/*
 * Answers directory search submissions. SearchRequestHandler is registered for SearchRequest
 * packets and passes the transaction to the base BasicIQRequestHandler. The work happens in the
 * InboundIQRequestToServer override. It checks permission with UserSearch.CanEntitySearch and
 * requires a submitted data form. It then sends that form, with any paging extension, to
 * UserSearch.Search for the root domain of the addressed server and sends the result back in a
 * SearchResponse. Refusals are raised as errors through UserSearch.DenySearchRequest rather than
 * returned.
 */
using System;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Search;

using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Gateways.Jabber.Handlers;
using Raldatro.Trace;
using WConvert = Raldatro.DrareTro.Server.ServerCore.WConvert;

namespace Raldatro.DrareTro.Server.UserDirectory
{
	#region IQSearchHandlers

	/// <summary>
	/// The IQ Search Protocol based in the XEP-0055 
	/// transaction: Search For Contact<br\>
	/// pktname: The name of the packet. CASE INSENSITIVE.<br\>
	/// </summary>
    [Traceable(TraceLevel.ALL)]
	public class IQSearchHandlers : IQPacketHandlerBase
	{
        /// <summary>
        /// Supplies the configuration and session manager that the permission check and search use.
        /// </summary>
        private UserDirectoryComponent _directory;

        public IQSearchHandlers(UserDirectoryComponent directory)
            : base(directory)
        {
            _directory = directory;
        }

		/// <summary>
		/// Handles the search request
		/// </summary>
		/// <param name="p">the request packet</param>
		/// <returns>result or null</returns>
		[HandlesPacketOfType(typeof(SearchRequest))]
		public void SearchRequestHandler(PacketTransaction pt)
		{
		    BasicIQRequestHandler(pt);
		}

        /// <summary>
        /// These types are the keys for looking up the form and paging extensions in the packet's
        /// extension collection.
        /// </summary>
        private Type _submitFormType = typeof(DataSubmit);
        private Type _pagingType = typeof(RecordLimitAndPagingExtension);
		/// <summary>
		/// Returns null on every path because the reply, or the error, is dispatched directly from
		/// here.
		/// </summary>
		protected override IQResultPacket InboundIQRequestToServer(IQPacket p)
		{
            if (UserSearch.CanEntitySearch(p.From, p.To, _directory))
            {
                //p is IQPacket so it has the dataform extension!
                if (p.Extensions.Contains(_submitFormType))
                {
                    DataSubmit searchForm = (DataSubmit)p.Extensions[_submitFormType];

                    // Paging is optional. A null value is passed on and later replaced by
                    // UserSearch.PagingValidate with a placeholder built from -1 values.
                    RecordLimitAndPagingExtension paging = null;
                    if (p.Extensions.Contains(_pagingType))
                    {
                        paging = (RecordLimitAndPagingExtension)p.Extensions[_pagingType];
                    }


                    // The search runs against the user store of the root domain of the directory's
                    // server, found from the request's target address.
                    DataResult dr = UserSearch.Search(SessionManager.GetRootDomainName(p.To.Server), searchForm, paging, p.From, p.To, _directory);

                    // The response is built from the request, converted by WConvert, so it is tied
                    // to the request it answers.
                    SearchResponse responsePacket = new SearchResponse(WConvert.ToSearchRequest(p));
                    responsePacket.AddExtension(dr);
                    SendAndForget(responsePacket);
                }
                else
                {
                    // An entity that is allowed to search but sends no submitted form also gets
                    // the not-authorized error.
                    UserSearch.DenySearchRequest(p, SessionManager);
                }
            }
            else
            {
                UserSearch.DenySearchRequest(p, SessionManager);            
            }
			return null;
		}

	}

	#endregion IQSearchHandlers
}
