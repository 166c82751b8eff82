using System;

using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.IQ
{
	/// <summary>
	/// The class that is responsible for sending and receiving all IQ packets
	/// </summary>
	[Traceable( TraceLevel.Verbose, "admin", "The class that is responsible for sending and receiving all IQ packets" )]
	public class IQPacketFactory : PacketFactory
	{
        /// <summary>
        /// The prototype trees are static and shared by every factory instance, so this static lock
        /// guards their lazy creation across instances and threads.
        /// </summary>
        private static object _prototypeLock = new object();

		#region Event Handling

		// callback to call when we get a packet in server mode
		/// <summary>
		/// The delegate used when an incoming IQ packet has been processed
		/// </summary>
		public delegate void OnIncomingIQPacketDelegate( IQPacket p );
		/// <summary>
		/// Only invoked when ServerMode is true; a server-mode factory built with a null callback
		/// throws on the first received packet, which OnPacketReceived then routes to
		/// AsynchronousException.
		/// </summary>
		OnIncomingIQPacketDelegate _serverCallback;


		#endregion

		#region Constructors
		/// <summary>
		/// Initializes an instance of the IQ Packet Factory
		/// </summary>
		public IQPacketFactory()
			: base( new string[]{"iq"} )
		{
            // initialize the "can handle packet type" checker variables
            _iqPacketType = typeof( IQPacket );


            // Checking TraceEnabled first skips building the trace message when tracing is off.
            if( WTrace.TraceEnabled )
            {
                WTrace.TraceVerbose("Initializing IQ Packet Factory", GetType());
            }

			// set up performance counters
            _IQPacketsReceivedCounter   = CorePerformanceMonitors.Instance.GetPerformanceCounter( "IQ Packets Received" );
            _IQPacketsSentCounter       = CorePerformanceMonitors.Instance.GetPerformanceCounter( "IQ Packets Sent" );
            _IQErrorPacketsReceivedCounter = CorePerformanceMonitors.Instance.GetPerformanceCounter( "IQ Error Packets Received" );
            _IQErrorPacketsSentCounter = CorePerformanceMonitors.Instance.GetPerformanceCounter( "IQ Error Packets Sent" );
			// Counters are reset to zero on every construction, so creating a second factory wipes
			// the totals gathered by the first.
			_IQPacketsReceivedCounter.RawValue     = 0;
			_IQPacketsSentCounter.RawValue         = 0;
			_IQErrorPacketsReceivedCounter.RawValue  = 0;
			_IQErrorPacketsSentCounter.RawValue    = 0;
		}

		/// <summary>
		/// Initializes an instance of the IQ Packet Factory
		/// </summary>
		/// <param name="RunInServerMode"></param>
		/// <param name="callback"></param>
		public IQPacketFactory( bool RunInServerMode,
								OnIncomingIQPacketDelegate callback )
			: this()
		{
			// ServerMode must be set before InitializePacketPriorityTree runs, since it picks
			// which static tree PrototypePackets returns and which client-only prototypes are
			// registered.
			ServerMode = RunInServerMode;
			_serverCallback = callback;
		}
		#endregion

		#region Methods

		#region Public

		/// <summary>
		/// Asynchronously sends the given IQPacket
		/// </summary>
		/// <param name="packet"></param>
		/// <returns></returns>
		public override IAsyncResult BeginSend(Packet packet)
		{
			// Default timeout of 5000 is passed through unchanged to the base BeginSend; the same
			// value is used by the callback-only overload.
			return BeginSend(packet, 5000, null);
		}
		
		/// <summary>
		/// Asynchronously sends the given IQPacket
		/// </summary>
		/// <param name="packet"></param>
		/// <param name="Callback"></param>
		/// <returns></returns>
		public IAsyncResult BeginSend(Packet packet, AsyncCallback Callback)
		{
			return BeginSend(packet, 5000, Callback);
		}

		/// <summary>
		/// Asynchronously sends the given IQPacket
		/// </summary>
		/// <param name="packet"></param>
		/// <param name="Timeout"></param>
		/// <param name="CallBack"></param>
		/// <returns></returns>
		public IAsyncResult BeginSend(Packet packet, 
										int Timeout, 
										AsyncCallback CallBack)
		{
			return BeginSend(packet, Timeout, CallBack, null );
		}

		/// <summary>
		/// Asynchronously sends the given IQPacket
		/// </summary>
		/// <param name="packet"></param>
		/// <param name="Timeout"></param>
		/// <param name="CallBack"></param>
		/// <param name="State"></param>
		/// <returns></returns>
		public IAsyncResult BeginSend( Packet packet, 
										int Timeout,
										AsyncCallback CallBack,
										object State)
		{
			// Every packet counts as sent, before the base send is started, so a send that later
			// fails is still counted.
			_IQPacketsSentCounter.Increment();

			if( WTrace.TraceEnabled )
			{
				WTrace.TraceInfo(string.Format("Sending IQ Packet of Type {0}", packet.GetType().Name ), GetType() );
			}

			// Error responses are counted twice: once in the total sent counter and once in the
			// error counter.
			if( packet is IQErrorResponse )
			{
				_IQErrorPacketsSentCounter.Increment();
			}

			return base.BeginSend(packet, Timeout, CallBack, State);
		}

		/// <summary>
		/// Checks if the specified packet can be handled by this
		/// packet factory
		/// </summary>
		/// <param name="p">The packet</param>
		/// <returns></returns>
		public override bool CanHandlePacketType(Packet p)
		{
			// Decides by the runtime type of the packet, so any IQPacket subclass is accepted.
			return CanHandlePacketType( p.GetType() );
		}
        
        /// <summary>
        /// Set in the constructor to typeof(IQPacket); the type check below compares against this
        /// cached value.
        /// </summary>
        Type _iqPacketType;
		/// <summary>
		/// Checks if the specified packet can be handled by this
		/// packet factory
		/// </summary>
		/// <param name="packetType">The packet type</param>
		/// <returns></returns>
		public override bool CanHandlePacketType(Type packetType )
		{
            // if its an IQ packet
            if( ( packetType.IsSubclassOf( _iqPacketType) == false ) &&
				( packetType != _iqPacketType ) )
			{
				// Rejects any type that is neither IQPacket itself nor derived from it.
				return false;
			}
			return true;
		}

		
		/// <summary>
		/// This method sets up the packet priority tree for this packet factory.
		/// This is called when the packet factory initially needs the tree
		/// </summary>
		public override void InitializePacketPriorityTree()
		{
			// Extensions are added only once; a factory that already has extensions keeps them and
			// gets none of these added.
			if( Extensions.Count == 0 )
			{
				// add some extensions for the "<x>" tags
				AddExtension( new Extensions.Data.Forms.DataCancel() );
				AddExtension( new Extensions.Data.Forms.DataForm() );
				AddExtension( new Extensions.Data.Forms.DataResult() );
				AddExtension( new Extensions.Data.Forms.DataSubmit() );

				// for RSM/paging support
				AddExtension( new Raldatro.DrareTro.Core.Extensions.RecordLimitAndPagingExtension() );
			}

			// The tree is static and shared per mode, so only the first factory of each mode fills
			// it; later factories skip registration even if their ServerMode-dependent choices
			// would differ.
			if( PrototypePackets.HasRootPackets == false )
			{
				// the DrareTro framework requires at least one root element
				#region IQ Packets
				// register root node
                Packet IQResultResponse = WConvert.ToPacket(new IQResultResponse());
                // The four IQ type prototypes are converted with WConvert.ToPacket and hung under
                // a single generic root, so matching walks root first, then type, then payload.
                Packet IQErrorResponse = WConvert.ToPacket(new IQErrorResponse());

                Packet IQGetPacket = WConvert.ToPacket(new GenericIQGetPacket());
                Packet IQSetPacket = WConvert.ToPacket(new GenericIQSetPacket());
                Packet genericIQ = WConvert.ToPacket( new GenericIQPacket() );

                // The tree needs at least one root element; every relationship below hangs off
                // this root directly or indirectly.
                PrototypePackets.AddRoot( genericIQ );

                PrototypePackets.AddRelationship( genericIQ, IQGetPacket );
                PrototypePackets.AddRelationship( genericIQ, IQSetPacket );
                PrototypePackets.AddRelationship( genericIQ, IQResultResponse );
                PrototypePackets.AddRelationship( genericIQ, IQErrorResponse );

                // result: resource binding
				PrototypePackets.AddRelationship( IQResultResponse, new Raldatro.DrareTro.Core.IQ.ResourceBinding.ResourceBindResponse() );
				
                // set
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.IQ.ResourceBinding.ResourceBindRequest() );
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.IQ.Bytestreams.InBandBytestreamDataRequest() );
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.IQ.Session.SessionRequest() );
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.IQ.Roster.RosterChange() );

				
                // Main IQ: get
				PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.IQ.Roster.RosterRequest() );
				PrototypePackets.AddRelationship( IQResultResponse, new Raldatro.DrareTro.Core.IQ.Roster.RosterResponse() );
				PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.IQ.Agents.AgentsRequest() );
				PrototypePackets.AddRelationship( IQResultResponse, new Raldatro.DrareTro.Core.IQ.Agents.AgentsResponse() );

                // IQ: get auth
				PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.IQ.Auth.AuthDiscoveryRequest() );
				// set auth
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.IQ.Auth.AuthDigestPasswordRequest() );

				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.IQ.Auth.AuthPlainTextPasswordRequest() );
				PrototypePackets.AddRelationship( IQResultResponse, new Raldatro.DrareTro.Core.IQ.Auth.AuthDiscoveryResponse() );

                // IQ: get registeration
				PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.IQ.Register.RegisterInfoRequest() );
				// IQ: set registration
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.IQ.Register.RegisterRequest() );
                // IQ: remove registration
                PrototypePackets.AddRelationship(IQSetPacket, new Raldatro.DrareTro.Core.IQ.Register.RegisterRemoveRequest());
				// IQ: result register
                PrototypePackets.AddRelationship(IQResultResponse, new Raldatro.DrareTro.Core.IQ.Register.RegisterInfoResponse());


                // IQ: get agent
				PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.IQ.Agent.AgentRequest() );
				// IQ result: agent
				PrototypePackets.AddRelationship( IQResultResponse, new Raldatro.DrareTro.Core.IQ.Agent.AgentResponse() );

                // IQ: get last
				PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.IQ.Last.LastRequest() );
                // IQ: get last results
                PrototypePackets.AddRelationship(IQResultResponse, new Raldatro.DrareTro.Core.IQ.Last.LastResponse());

                // IQ: get discovery info
				PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.IQ.Disco.DiscoveryInfoRequest() );
                // IQ: discovery info results
                PrototypePackets.AddRelationship(IQResultResponse, new Raldatro.DrareTro.Core.IQ.Disco.DiscoveryInfoResponse());

                // these two clash in client mode
				Packet discoItemsPacket = new Raldatro.DrareTro.Core.IQ.Disco.DiscoveryItemsRequest();
				// In client mode the room occupancy request is registered as a child of the
				// discovery items request, so it is tried as a refinement of that match; in server
				// mode the occupancy request is not registered at all.
				PrototypePackets.AddRelationship( IQGetPacket, discoItemsPacket );
				if( ServerMode == false )
				{
					PrototypePackets.AddRelationship( discoItemsPacket, new Raldatro.DrareTro.Core.MultiUserChat.IQ.CurrentRoomOccupancyRequest() );
				}
				PrototypePackets.AddRelationship( IQResultResponse, new Raldatro.DrareTro.Core.IQ.Disco.DiscoveryItemsResponse() );

				// IQ: get private/store
                Raldatro.DrareTro.Core.IQ.Private.PrivateGetRequest privateGet = new Raldatro.DrareTro.Core.IQ.Private.PrivateGetRequest();
                Raldatro.DrareTro.Core.IQ.Private.PrivateStorageRequest privateStorage = new Raldatro.DrareTro.Core.IQ.Private.PrivateStorageRequest();
                Raldatro.DrareTro.Core.IQ.Private.PrivateGetResponse privateGetResponse = new Raldatro.DrareTro.Core.IQ.Private.PrivateGetResponse();
                // The private storage prototypes are converted before registration, and the same
                // source objects are converted again below to make separate parent nodes for the
                // bookmark children.
                Packet privateGetRequest = WConvert.ToPrivateGetRequest( privateGet );
                PrototypePackets.AddRelationship( IQGetPacket, privateGetRequest );
				// IQ: set private/store
                Packet privateStorageRequest = WConvert.ToPrivateStorageRequest( privateStorage );
                PrototypePackets.AddRelationship( IQSetPacket, privateStorageRequest );
				// IQ result: get private/store
                Packet privateGetResult = WConvert.ToPrivateGetResponse( privateGetResponse );
                PrototypePackets.AddRelationship( IQResultResponse, privateGetResult );

				// IQ: get bookmark/store
                Raldatro.DrareTro.Core.IQ.Bookmarks.BookmarkGetRequest getBM = new Raldatro.DrareTro.Core.IQ.Bookmarks.BookmarkGetRequest();
                Raldatro.DrareTro.Core.IQ.Bookmarks.BookmarkStorageRequest setBM = new Raldatro.DrareTro.Core.IQ.Bookmarks.BookmarkStorageRequest();
                Raldatro.DrareTro.Core.IQ.Bookmarks.BookmarkGetResponse bookmarksResp = new Raldatro.DrareTro.Core.IQ.Bookmarks.BookmarkGetResponse();
                // A fresh conversion of privateGet gives the bookmark request its own parent node,
                // so bookmark matching nests under a private-get match.
                Packet privateGetBM = WConvert.ToPrivateGetRequest( privateGet );
                Packet bookmarks = WConvert.ToBookmarkGetRequest(getBM);
                PrototypePackets.AddRelationship( privateGetBM, bookmarks );
							
				// IQ: set bookmark/store
                Packet privateStoreSetBM = WConvert.ToPrivateStorageRequest( privateStorage );
                Packet storeBM = WConvert.ToBookmarkStorageRequest(setBM);
				PrototypePackets.AddRelationship( privateStoreSetBM, storeBM );
                
				// IQ result: get bookmark/store
                Packet privateStoreResult = WConvert.ToPrivateGetResponse( privateGetResponse );
                Packet bookmarksResult = WConvert.ToBookmarkGetResponse(bookmarksResp);
				PrototypePackets.AddRelationship( privateStoreResult, bookmarksResult );

                // IQ: get avatar
                PrototypePackets.AddRelationship(IQGetPacket, new Raldatro.DrareTro.Core.IQ.Avatar.AvatarGetRequest());
				PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.IQ.Avatar.AvatarGetStorageRequest() );
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.IQ.Avatar.AvatarSetStorageRequest() );
				PrototypePackets.AddRelationship( IQResultResponse, new Raldatro.DrareTro.Core.IQ.Avatar.AvatarGetResponse() );
				// IQ result get avatar/store
				PrototypePackets.AddRelationship( IQResultResponse, new Raldatro.DrareTro.Core.IQ.Avatar.AvatarGetStorageResponse() );

				// add support for file transfer
				if( ServerMode == false )
				{
                    // File transfer prototypes are registered only in client mode, so a
                    // server-mode factory does not recognize these packets by these types.
                    PrototypePackets.AddRelationship(IQSetPacket, new Raldatro.DrareTro.Core.IQ.FileTransfer.FileTransferRequest());
                    PrototypePackets.AddRelationship(IQResultResponse, new Raldatro.DrareTro.Core.IQ.FileTransfer.FileTransferResponse());
				}

                // IQ: browse
                PrototypePackets.AddRelationship(IQGetPacket, new Raldatro.DrareTro.Core.IQ.Browse.BrowseRequest());
                PrototypePackets.AddRelationship(IQGetPacket, new Raldatro.DrareTro.Core.IQ.Browse.BrowseItemRequest());
                // IQ result: browse
                PrototypePackets.AddRelationship(IQResultResponse, new Raldatro.DrareTro.Core.IQ.Browse.BrowseResponse());

                // IQ: get search
				PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.IQ.Search.SearchInfoRequest() );
                // IQ: set search
                PrototypePackets.AddRelationship(IQSetPacket, new Raldatro.DrareTro.Core.IQ.Search.SearchRequest());
				// IQ result: search
				Raldatro.DrareTro.Core.IQ.Search.SearchResponse searchResponse = new Raldatro.DrareTro.Core.IQ.Search.SearchResponse();
				// The search response is converted twice: one copy is a child of the result
				// response, the other is the parent node for the search info response.
				Packet searchResult = WConvert.ToPacket( searchResponse );
				PrototypePackets.AddRelationship( IQResultResponse, searchResult );
				// IQ results info: search
				Packet searchResults = WConvert.ToPacket( searchResponse );

                PrototypePackets.AddRelationship(searchResults, new Raldatro.DrareTro.Core.IQ.Search.SearchInfoResponse());
				
                // IQ atom: get time
				PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.IQ.Time.TimeRequest() );
				// IQ atom: result time
				PrototypePackets.AddRelationship( IQResultResponse, new Raldatro.DrareTro.Core.IQ.Time.TimeResponse() );

				// IQ: get ping
				PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.IQ.Ping.PingRequest() );
				// IQ result: ping
				PrototypePackets.AddRelationship( IQResultResponse, new Raldatro.DrareTro.Core.IQ.Ping.PingResponse() );

				// IQ: get language support
				PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.IQ.Translation.LanguageSupportRequest() );
				// IQ result: language support
				PrototypePackets.AddRelationship( IQResultResponse, new Raldatro.DrareTro.Core.IQ.Translation.LanguageSupportResponse() );
				// IQ: get translation
				PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.IQ.Translation.TranslationRequest() );
				// IQ result: translation
				PrototypePackets.AddRelationship( IQResultResponse, new Raldatro.DrareTro.Core.IQ.Translation.TranslationResponse() );

                // IQ: version
                PrototypePackets.AddRelationship(IQGetPacket, new Raldatro.DrareTro.Core.IQ.Version.VersionRequest());
                // IQ results: version
				PrototypePackets.AddRelationship( IQResultResponse, new Raldatro.DrareTro.Core.IQ.Version.VersionResponse() );

                // IQ: set admin command
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.IQ.Commands.ExecuteCommandRequest() );
				// IQ result: admin
				PrototypePackets.AddRelationship( IQResultResponse, new Raldatro.DrareTro.Core.IQ.Commands.ExecuteCommandResponse() );



				// IQ: get "stream host" (for bytestreams)
				PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.IQ.Bytestreams.StreamHostRequest() );
				// IQ result: "stream host" (for bytestreams)
				PrototypePackets.AddRelationship( IQResultResponse, new Raldatro.DrareTro.Core.IQ.Bytestreams.StreamHostResponse() );
				// IQ set: "activate bytestreams" (for bytestreams)
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.IQ.Bytestreams.ActivateBytestreamRequest() );
				// IQ set: bytestreams
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.IQ.Bytestreams.OpenInbandBytestreamRequest() );
				// IQ set: bytestreams (for in-band messages)
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.IQ.Bytestreams.CloseInbandBytestreamRequest() );
				

				// IQ set: direct connect cancel
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.Bytestreams.DirectConnectCancelRequest() );
				// IQ set: direct connect incoming call
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.Bytestreams.DirectConnectIncomingRequest() );
				// IQ set: direct connect stream initiation request
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.Bytestreams.DirectConnectStreamInitiationRequest() );


				// IQ: add room configuration
				Packet roomConfigurationPacket = new Raldatro.DrareTro.Core.MultiUserChat.IQ.RoomConfigurationRequest();
				// The room configuration prototype is registered through a converted copy, while
				// the original object is the parent of the instant-room request.
				Packet roomConfigurationXSetPacket = WConvert.ToPacket( roomConfigurationPacket );
				PrototypePackets.AddRelationship( IQSetPacket, roomConfigurationXSetPacket );
				// IQ: add room for instant configuration - owner
				PrototypePackets.AddRelationship( roomConfigurationPacket, new Raldatro.DrareTro.Core.MultiUserChat.IQ.CreateInstantRoomRequest() );
				// IQ: cancel) room for instant configuration - owner
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.MultiUserChat.IQ.RoomCancelConfigurationRequest() );
	
				// IQ: set admin privilege - admin
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.MultiUserChat.IQ.AdminSetRequest() );
				// IQ: get admin privilege - admin
				PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.MultiUserChat.IQ.AdminGetRequest() );
				
				// IQ result: admin
				PrototypePackets.AddRelationship( IQResultResponse, new Raldatro.DrareTro.Core.MultiUserChat.IQ.AdminResultResponse() );
				
				
				// IQ: set owner privilege - owner
				Packet ownerSetPacket = new Raldatro.DrareTro.Core.MultiUserChat.IQ.OwnerSetRequest();
				// The owner set request is both a child of the set packet and the parent of the
				// destroy room request; DestroyRoomRequest is also registered directly under the
				// set packet further down.
				PrototypePackets.AddRelationship( IQSetPacket, ownerSetPacket );
				// IQ: set destruction - owner
				PrototypePackets.AddRelationship( ownerSetPacket, new Raldatro.DrareTro.Core.MultiUserChat.IQ.DestroyRoomRequest() );

				// IQ: get request - owner
				Packet ownerGetPacket = new Raldatro.DrareTro.Core.MultiUserChat.IQ.OwnerGetRequest();
				PrototypePackets.AddRelationship( IQGetPacket, ownerGetPacket );
				// IQ: get request - owner - ** same as instant room configuration/getting room for current configuration options **
				PrototypePackets.AddRelationship( ownerGetPacket, new Raldatro.DrareTro.Core.MultiUserChat.IQ.RoomConfigurationOptionsRequest() );

				// IQ: owner result - owner
				Packet ownerResultPacket = new Raldatro.DrareTro.Core.MultiUserChat.IQ.OwnerResultResponse();
				// The owner result packet is the parent of both the no-options and the options
				// responses, which are distinguished below it.
				PrototypePackets.AddRelationship( IQResultResponse, ownerResultPacket );
				// IQ: owner result - owner - ** does not exist OR provide configuration info **
				PrototypePackets.AddRelationship( ownerResultPacket, new Raldatro.DrareTro.Core.MultiUserChat.IQ.NoRoomConfigurationOptionsResponse() );
				// IQ: owner result - owner - ** provide configuration info **
				PrototypePackets.AddRelationship( ownerResultPacket, new Raldatro.DrareTro.Core.MultiUserChat.IQ.RoomConfigurationOptionsResponse() );
				// IQ: set destruction
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.MultiUserChat.IQ.DestroyRoomRequest() );


				
				// IQ: set node create - owner
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.PublishSubscribe.IQ.CreateInstantNodeRequest() );
                // IQ: create named node - owner
                PrototypePackets.AddRelationship(IQSetPacket, new Raldatro.DrareTro.Core.PublishSubscribe.IQ.CreateNamedNodeRequest());
				// IQ: set node subscribe - user
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.PublishSubscribe.IQ.NodeSubscribeRequest() );
				// IQ: set node unsubscribe - user
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.PublishSubscribe.IQ.NodeUnSubscribeRequest() );

				// IQ: set node configure - owner
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.PublishSubscribe.IQ.ConfigureNodeRequest() );
				// IQ: set node delete - owner
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.PublishSubscribe.IQ.DeleteNodeRequest() );
				// IQ: set node delete as owner - owner
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.PublishSubscribe.IQ.DeleteNodeAsOwnerRequest() );
				// IQ: set affiliation - owner
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.PublishSubscribe.IQ.SetAffiliationsForNodeRequest() );
				// IQ: set delete node item - owner
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.PublishSubscribe.IQ.DeleteNodeItemRequest() );
				// IQ: set delete all node items - owner
				PrototypePackets.AddRelationship( IQSetPacket, new Raldatro.DrareTro.Core.PublishSubscribe.IQ.DeleteAllNodeItemsRequest() );
				// IQ: set node publish form - owner
				Packet publishToNodePacket = new Raldatro.DrareTro.Core.PublishSubscribe.IQ.PublishToNodeRequest();
				// The publish request is the parent of the publish item request, so item publishes
				// are matched as a refinement of a publish.
				PrototypePackets.AddRelationship( IQSetPacket, publishToNodePacket );
				// IQ: set node publish item - owner
				PrototypePackets.AddRelationship( publishToNodePacket, new Raldatro.DrareTro.Core.PublishSubscribe.IQ.PublishItemRequest() );

				// IQ: get node config form - user
				PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.PublishSubscribe.IQ.ExistingNodeConfigurationFormRequest() );
				// IQ: get node default config form - user
				PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.PublishSubscribe.IQ.DefaultNodeConfigurationFormRequest() );
				// IQ: get node affilations form - user
				PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.PublishSubscribe.IQ.GetAffiliationsForNodeRequest() );
				// IQ: get node items - user
				PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.PublishSubscribe.IQ.GetNodeItemsRequest() );

                // IQ: set vcard
                PrototypePackets.AddRelationship(IQSetPacket, new Raldatro.DrareTro.Core.IQ.vCard.vCardUpdateRequest());
				// IQ: get profile
				PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.IQ.vCard.vCardRequest() );
				// IQ result: profile
				PrototypePackets.AddRelationship( IQResultResponse, new Raldatro.DrareTro.Core.IQ.vCard.vCardResponse() );

                
                // if client mode then add client specific response/requests
				if( ServerMode == false )
				{
					// IQ: get media session - client
					PrototypePackets.AddRelationship( IQGetPacket, new Raldatro.DrareTro.Core.IQ.MultimediaSession.MultimediaSessionRequest() );
					// IQ result: media session - client
					PrototypePackets.AddRelationship( IQResultResponse, new Raldatro.DrareTro.Core.IQ.MultimediaSession.MultimediaSessionResponse() );
				}
				
				#endregion
			}
		}
		#endregion

		#region Protected
		/// <summary>
		/// This method is called when a packet is read/sent/received
		/// </summary>
		/// <param name="receivedPacket"></param>
		protected override void OnPacketReceived(Packet receivedPacket)
		{
			// Any exception, including a failing server callback or a failed cast, is handed to
			// AsynchronousException instead of propagating to the reader.
			try
			{
				// IQ method received
				_IQPacketsReceivedCounter.Increment();

				if( WTrace.TraceEnabled )
				{
					WTrace.TraceVerbose(string.Format("Received IQ Packet of Type {0}", receivedPacket.GetType().Name ), GetType() );
				}

				if( receivedPacket is IQErrorResponse )
				{
					_IQErrorPacketsReceivedCounter.Increment();
				}

				// In server mode the server callback runs first, then the base handlers; a throw
				// from the callback skips the base handlers.
				if( ServerMode )
				{
					// update the IQPacket instance and call the owners
					_serverCallback( (IQPacket)receivedPacket );
				}
				// base method also calls the packet handler callbacks
				base.OnPacketReceived (receivedPacket);
			}
			catch( Exception ex )
			{
				base.AsynchronousException( ex );
			}

		}
		#endregion

		#region Private
		/// <summary>
		/// One tree per mode, shared by all instances; which one is used depends on ServerMode at
		/// the time of access.
		/// </summary>
		private static PacketPriorityTree _serverPrototypePackets;
		private static PacketPriorityTree _clientPrototypePackets;
		#endregion
		#endregion
        #region Properties

		/// <summary>
		/// The prototype packet tree for this packet factory
		/// </summary>
		public override PacketPriorityTree PrototypePackets
		{
			get
			{
                lock (_prototypeLock)
                {
                    // Picks the tree by the current ServerMode, so changing ServerMode after
                    // initialization switches to the other, possibly empty, tree.
                    if( ServerMode )
                    {
                        if( _serverPrototypePackets == null )
                        {
                            _serverPrototypePackets = new PacketPriorityTree();
                        }
                        return _serverPrototypePackets;
                    }
                    else
                    {
                        if( _clientPrototypePackets == null )
                        {
                            _clientPrototypePackets = new PacketPriorityTree();
                        }
                        return _clientPrototypePackets;
                    }
                }
			}
		}


        #endregion
        #region performance counters

        // Perf counters
        SafePerformanceCounter
            _IQPacketsReceivedCounter,
            _IQPacketsSentCounter,
            _IQErrorPacketsReceivedCounter,
            _IQErrorPacketsSentCounter;
        #endregion
    }
}
