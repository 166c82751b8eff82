using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Raldatro.DrareTro.Base;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore
{
	/// <summary>
	/// Use this attribute to mark a handler method that will process packets
	/// of a given type.
	/// 
	/// A <b>HandlerMethod</b> must be an instance method. The class it is defined in
	/// must have a public zero-argument constructor.
	/// 
	/// The signature of a <b>HandlerMethod</b> must match or be assignable to the signature:
	/// <code>
	///		public void MyMethod(PacketTransaction p);
	/// </code>
	/// 
	/// An example of a packet handler method contained within a packet handling object is:
	/// <code>
	///		[HandlesPacketOfTypeAttribute(typeof(StreamFeaturesPacket), false)]
	///		public void HandleStreamFeaturesPacket(PacketTransaction pt)
	///		{
	///		}
	/// 
	///	</code>
	///	
	///	In this example, the method <b>HandleStreamFeaturesPacket</b> will handle
	///	all packets of type <b>StreamFeaturesPacket</b> that arrive for this class on
	/// behalf of a session manager.
	/// 
	/// The second argument to the constructor is a boolean indicating whether or not
	/// authentication has to have already been established on a stream in order to
	/// call this packet handler. If this value is true and authentication has not been
	/// established (or been authorized without establishment, like in digest auth)
	/// then the stream will be discarded.
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Method)]
	public sealed class HandlesPacketOfTypeAttribute : Attribute
	{
		private Type _type;
		private bool _intraDomainOnly;
		private bool _authenticationRequired = true;
		private bool _resourceBindingRequired = true;
		private bool _sessionEstablishedRequired = true;
		private PacketMappingSocketCategoryEnum _socketCategoryToHandle = PacketMappingSocketCategoryEnum.Any;

		/// <summary>
		/// Constructs a new HandlesPacketOfType Attribute
		/// </summary>
		/// <param name="packetType">The <see cref="Type"/> of packet this method handles.</param>
		public HandlesPacketOfTypeAttribute(Type packetType)
		{
			// Throws on a null type; Packet itself is rejected because IsSubclassOf is false for
			// the same type.
			if(!packetType.IsSubclassOf(typeof(DrareTro.Base.Packet)))
				throw new ArgumentException("packetType is not a subclass of Packet");

			_type = packetType;

			// Fix for stanza errors: This should be the standard setting -
			// only if a layer has marked its own AttributeU in its method should it get through without
			// authentication
			_authenticationRequired = true;
		}

		/// <summary>
		/// Constructs a new HandlesPacketOfType Attribute
		/// </summary>
		/// <param name="packetType">The <see cref="Type"/> of packet this method handles.</param>
		/// <param name="sessionEstablishmentRequired">True if a call to this method
		/// requires established sessions on the stream the packet was handled on.</param>
		public HandlesPacketOfTypeAttribute(Type packetType, bool sessionEstablishmentRequired) :
			this(packetType)
		{			
			_sessionEstablishedRequired = sessionEstablishmentRequired;
		}

		/// <summary>
		/// Constructs a new HandlesPacketOfType Attribute
		/// </summary>
		/// <param name="packetType">The type of packet this method handles</param>
		/// <param name="sessionEstablishmentRequired">True if a call to this method
		/// requires established sessions on the stream the packet was handled on.</param>
		/// <param name="authRequired">If the method requires authentication</param>
		public HandlesPacketOfTypeAttribute(Type packetType, bool sessionEstablishmentRequired, bool authRequired) :
			this(packetType, sessionEstablishmentRequired)
		{
			_authenticationRequired = authRequired;
		}

		/// <summary>
		/// Constructs a new HandlesPacketOfType Attribute
		/// </summary>
		/// <param name="packetType">The type of packet this method handles</param>
		/// <param name="sessionEstablishmentRequired">True if a call to this method
		/// requires established sessions on the stream the packet was handled on.</param>
		/// <param name="authRequired">If the method requires authentication</param>
		/// <param name="resourceBindRequired">If the method requires resource binding</param>
		public HandlesPacketOfTypeAttribute(Type packetType, bool sessionEstablishmentRequired, bool authRequired, bool resourceBindRequired) :
			this(packetType, sessionEstablishmentRequired, authRequired)
		{
			_resourceBindingRequired = resourceBindRequired;
		}

		/// <summary>
		/// Constructs a new HandlesPacketOfType Attribute
		/// </summary>
		/// <param name="packetType">The type of packet this method handles</param>
		/// <param name="sessionEstablishmentRequired">True if a call to this method
		/// requires established sessions on the stream the packet was handled on.</param>
		/// <param name="authRequired">If the method requires authentication</param>
		/// <param name="resourceBindRequired">If the method requires resource binding</param>
		public HandlesPacketOfTypeAttribute(Type packetType, bool sessionEstablishmentRequired, bool authRequired, bool resourceBindRequired, PacketMappingSocketCategoryEnum categoryToHandle) :
			this(packetType, sessionEstablishmentRequired, authRequired, resourceBindRequired)
		{
			_socketCategoryToHandle = categoryToHandle;
		}

		/// <summary>
		/// The only constructor that sets intraDomainOnly; every other overload leaves it false.
		/// </summary>
		public HandlesPacketOfTypeAttribute(Type packetType, bool sessionEstablishmentRequired, bool authRequired, bool resourceBindRequired, bool intraDomainOnly, PacketMappingSocketCategoryEnum categoryToHandle) :
      this(packetType, sessionEstablishmentRequired, authRequired, resourceBindRequired, categoryToHandle)
		{
      _intraDomainOnly = intraDomainOnly;
		}

    public bool IntraDomainOnly
    {
      get { return _intraDomainOnly; }
    }

		public Type HandlesType
		{
			get { return _type; }
		}

		public bool AuthenticationRequired
		{
			get { return _authenticationRequired; }
		}

		public bool ResourceBindingRequired
		{
			get { return _resourceBindingRequired; }
		}

		public bool SessionEstablishedRequired
		{
			get { return _sessionEstablishedRequired; }
		}

		public PacketMappingSocketCategoryEnum SocketCategoryToHandle
		{
			get { return _socketCategoryToHandle; }
		}

	}

	/// <summary>
	/// Used by a SessionManager to map packets onto handlers. Instances of this
	/// class are also able to call and scan for handlers in objects as well. All
	/// of this is Thread Safe. This class Utilizes a tree of <see cref="HandlesPacketOfTypeAttribute"/>
	/// to do its job.
	/// </summary>
	[Traceable(TraceLevel.High)]
	public sealed class PacketHandlerMappings
	{
		Type _myType;
		System.Collections.Generic.Dictionary<Type, System.Collections.Generic.List<MethodContainer>> _hashtable = new System.Collections.Generic.Dictionary<Type, System.Collections.Generic.List<MethodContainer>>();
		System.Threading.ReaderWriterLock _rwLock = new System.Threading.ReaderWriterLock();
		SessionManager _sessionManager;
		DrareTro.Core.IQ.Disco.DiscoveryInfoFeatures _discoFeatures = new DrareTro.Core.IQ.Disco.DiscoveryInfoFeatures();

		/// <summary>
		/// Constructs a new PacketHandler object.
		/// </summary>
		/// <param name="SM">The session manager that uses this object.</param>
		public PacketHandlerMappings(SessionManager SM)
		{
			if (SM == null)
				throw new ArgumentNullException("SM");

			// Always PacketHandlerMappings, used as the trace source.
			_myType = GetType();
			_sessionManager = SM;
		}

		/// <summary>
		/// Returns a <see cref="DiscoveryInfoFeatures"/> object containing all
		/// of the features defined by the entire set of packet handlers in this instance of this class.
		/// </summary>
		public Raldatro.DrareTro.Core.IQ.Disco.DiscoveryInfoFeatures DiscoveryFeatures
		{
			get { return _discoFeatures; }
		}

		/// <summary>
		/// Scans an instance of a class for methods that handle packets and creates mappings if nothing.
		/// else calls this function and passes an instance of itself.
		/// 
		/// This function may map a method in the class that should not handle packets.
		/// </summary>
		/// <param name="instanceOfClassToScan">Any class with public methods that may map packets.</param>
		public void ScanClassForPacketHandlers(object instanceOfClassToScan)
		{
			// Scanning the same instance twice adds every handler twice, and each copy is then
			// invoked.
			Type myType = instanceOfClassToScan.GetType();
			int countOfMethods = 0;
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(string.Format("Scanning Class {0} for Packet Handlers", myType.Name), GetType());

			// First, check the class for feature attributes
			foreach(Attribute a in myType.GetCustomAttributes(false))
			{
				if (a is Discovery.FeatureAttribute)
				{
					Discovery.FeatureAttribute fa = (Discovery.FeatureAttribute)a;
					Raldatro.DrareTro.Core.IQ.Disco.DiscoveryInfoFeature dif = new DrareTro.Core.IQ.Disco.DiscoveryInfoFeature(fa.FeatureName);
					// Features are deduplicated by VAR, so classes declaring the same feature add
					// it once.
					if(!_discoFeatures.ContainsKey(dif.VAR))
						_discoFeatures.Add(dif);
				}
			}
                                                                  				// Second, enumerate through all public methods and look for attributes ti indicate packet handlers
			foreach(MethodInfo mi in myType.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				foreach(Attribute A in mi.GetCustomAttributes(false))
				{
					if(A is HandlesPacketOfTypeAttribute)
					{
						HandlesPacketOfTypeAttribute pma = (HandlesPacketOfTypeAttribute)A;
						if(WTrace.TraceEnabled)
							WTrace.TraceVerbose("Server", _myType, "Class {0} has a packet handler for Type {1}", myType.Name, pma.HandlesType.Name);

						countOfMethods++;
						AddMapping(pma, mi, instanceOfClassToScan);
					}
				}
			}

			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose(string.Format("Class {0} had {1} Packet Handlers", myType.Name, countOfMethods), GetType());
		}

		/// <summary>
		/// Adds a mapping for a packet to the mapper.
		/// </summary>
		/// <param name="packetAttribute">The <see cref="HandlesPacketOfTypeAttribute"/> for the method.</param>
		/// <param name="M">The <see cref="MethodInfo"/> for the method.</param>
		/// <param name="owningObjectInstance">The instance object that contains the method.</param>
		public void AddMapping(HandlesPacketOfTypeAttribute packetAttribute, MethodInfo M, object owningObjectInstance)
		{
			Type packetType = packetAttribute.HandlesType;

			if(!packetType.IsClass)
				throw new ArgumentException(string.Format("Type {0} is not a valid class.", packetType.Name));

			if(!packetType.IsSubclassOf(typeof(Packet)))
				throw new ArgumentException(string.Format("Type {0} doesn't derive from packet", packetType.Name));

			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose("Server", _myType, "Adding packet handler for type {0} found in class {1}",
					packetType.Name, owningObjectInstance.GetType().Name);

			// The delegate is bound here, outside the lock; a method whose signature does not fit
			// throws before anything is added.
			MethodContainer mContainer = new MethodContainer(M, packetAttribute, owningObjectInstance);


			// Handlers for one type keep the order they were added in, which is the order they are
			// invoked.
			_rwLock.AcquireWriterLock(Timeout.Infinite);
			try
			{
				if(_hashtable.ContainsKey(packetType))
				{
					_hashtable[packetType].Add(mContainer);
				}
				else
				{
					List<MethodContainer> holderList = new List<MethodContainer>();
					holderList.Add(mContainer);
					_hashtable.Add(packetType, holderList);
				}
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Checks to see if the instance can handle a packet.
		/// </summary>
		/// <param name="p">The packet to check.</param>
		/// <returns>True if the instance can handle a packet, false otherwise.</returns>
		public bool CanHandlePacket(Packet p)
		{
			_rwLock.AcquireReaderLock(Timeout.Infinite);
			try
			{
				return _hashtable.ContainsKey(p.GetType());
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}
		}

		/// <summary>
		/// Clears all known packet handlers.
		/// </summary>
		public void Clear()
		{
			_rwLock.AcquireWriterLock(Timeout.Infinite);
			try
			{
				_hashtable.Clear();
			}
			finally
			{
				_rwLock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Method to invoke all packet handlers serially for a given packet.
		/// </summary>
		/// <param name="pt">The PacketTransaction to use when invoking the handler.</param>
		public void InvokePacketHandlersSerial(PacketTransaction pt)
		{
			Packet p = pt.Packet;
			if(WTrace.TraceEnabled)
				WTrace.TraceVerbose("Server", _myType, "Serially invoking packet handlers for type {0}", p.GetType().Name);

			// The list is copied under the read lock, so handlers run without holding it and may
			// add mappings; a type with no handlers throws ArgumentException here.
			List<MethodContainer> invokeList = BuildInvokeList(pt);
			foreach(MethodContainer mapInstance in invokeList)
			{
				try
				{
					if(WTrace.TraceEnabled)
						WTrace.TraceVerbose("Server", _myType, "Invoking {0} on class {1} for packet type {2}",
							mapInstance.DelegateToCall.Method.Name, mapInstance.owningObject.GetType().Name, p.GetType().Name);

					// First Authentication

					// If we are authenticating a c2s connection, check to see if we're authed, session established and resource bound
					// We can only do this for c2s because we don't really have a server connection.

                    if (pt.Socket != null && pt.Socket.Category == SocketCategoryEnum.Client)
                    {
						if (mapInstance.originalAttribute.AuthenticationRequired && !_sessionManager.AssertAuthenticated(p.SocketID))
						{
							if(WTrace.TraceEnabled)
								WTrace.TraceWarning("Server", _myType, "Packet auth violation. Discarding packet of type {0} on socket {1} because the stream isn't authenticated.",
									p.GetType().Name, p.SocketID);
							// Returning here also skips every later handler in the list, not just
							// this one.
							return;
						}

						if (mapInstance.originalAttribute.ResourceBindingRequired && !_sessionManager.AssertResourceBound(p.SocketID))
						{
							if(WTrace.TraceEnabled)
								WTrace.TraceWarning("Server", _myType, "Packet Resource Binding Violation, discarding Packet of Type {0} on socket {1} because the stream is not resource bound."
									,p.GetType().Name, p.SocketID);
							return;
						}

						if(mapInstance.originalAttribute.SessionEstablishedRequired && !_sessionManager.AssertSessionEstablished(p.SocketID))
						{
							if(WTrace.TraceEnabled)
								WTrace.TraceWarning("Server", _myType, "Packet session establishment violation. Discarding packet of type {0} on socket {1} because the stream does not have a session established."
									, p.GetType().Name, p.SocketID);
							return;
						}

					}

          // Then check for intra domain packets
          // None will check if the to is empty
          // Empty is useful for handlers that handle server core packets
          // otherwise, we need to ensure that the packet is intra domain
          if (mapInstance.originalAttribute.IntraDomainOnly)
          {
            // An empty destination domain passes, so packets to the server itself are let through;
            // otherwise the sender and destination domains must be equal.
            if (!p.To.ServerJID.IsEmpty && !p.From.ServerJID.Equals(p.To.ServerJID))
            {
              if (WTrace.TraceEnabled)
                WTrace.TraceWarning("Server", _myType, "Packet Intra Domain Only Violation, discarding Packet of Type {0} on socket {1} because the to and from domains do not match."
                  , p.GetType().Name, p.SocketID);
              return; 
            }
          }
                    

					// Then invoke the packet handler delegate
					try
					{
						mapInstance.DelegateToCall(pt);
					}
					catch(Exception ex)
					{
						if(WTrace.TraceEnabled)
						{
							WTrace.TraceError("Server", mapInstance.owningObject.GetType(), "Unexpected Exception {0} in Handler '{1}' . XML {2}", 
								ex, mapInstance.DelegateToCall.Method.Name, p);
						}
						// A handler exception is reported as an internal server error for the
						// packet and the remaining handlers still run.
						_sessionManager.Server.HandleException(new InternalServerErrorPacketException("Internal Server Error", p));
					}
				}
				catch(Exception e)
				{
					if(WTrace.TraceEnabled)
						WTrace.TraceError("Server", _myType, "Exception {0} while invoking method {1}: {2}. The Packet that caused the Exception was: {3}",
							e.GetType().Name, mapInstance.DelegateToCall.Method.Name, e, p);
					// Only failures outside the handler call, such as in the checks or tracing,
					// reach here and stop the loop by rethrowing.
					throw;
				}
			}
		}

		// Returns a list of methods to invoke for a packet.
		private List<MethodContainer> BuildInvokeList(PacketTransaction pt)
		{
			Packet p = pt.Packet;
			Type packetType = p.GetType();

			List<MethodContainer> invokeList = new List<MethodContainer>();

			_rwLock.AcquireReaderLock(Timeout.Infinite);
			try
			{
				if(!_hashtable.ContainsKey(packetType))
					throw new ArgumentException(string.Format("Unknown Packet Type For Invoking {0}", packetType.Name));

				List<MethodContainer> holderList = (_hashtable[packetType]);
				// A handler limited to Client or Server runs only on a socket of that category;
				// with no socket, or another category, it runs regardless.
				foreach(MethodContainer mC in holderList)
				{
					// Add to the list the if it can handle any packet source,
					// Otherwise evaluate the source
					if (mC.originalAttribute.SocketCategoryToHandle == PacketMappingSocketCategoryEnum.Any)
					{
						invokeList.Add(mC);
					}
					else if(pt.Socket == null)
					{
						// == SHOULD BE SERVER PACKET OR PACKET THAT DOESN'T APPLY TO OUR CATEGORIES ==//
						invokeList.Add(mC);
					}
					else
					{
						switch(pt.Socket.Category)
						{
							case SocketCategoryEnum.Client:
								if (mC.originalAttribute.SocketCategoryToHandle == PacketMappingSocketCategoryEnum.Client) invokeList.Add(mC);
								break;
							case SocketCategoryEnum.Server:
								if (mC.originalAttribute.SocketCategoryToHandle == PacketMappingSocketCategoryEnum.Server) invokeList.Add(mC);
								break;
							default:
								invokeList.Add(mC);
								break;
						}
					}
				}
			}
			finally
			{
				_rwLock.ReleaseReaderLock();
			}

			return invokeList;
		}

		private class MethodContainer
		{
			public HandlesPacketOfTypeAttribute originalAttribute;
			public object owningObject;
			public HandlePacketDelegate DelegateToCall;

			public MethodContainer(MethodInfo m, HandlesPacketOfTypeAttribute packetHandlingAtrribute, object o)
			{
				// Binds by method name, ignoring case and throwing if it cannot bind; with
				// overloads of the same name the bound method may differ from the scanned one.
				DelegateToCall = (HandlePacketDelegate)Delegate.CreateDelegate(
					typeof(PacketHandlerMappings.HandlePacketDelegate), o, m.Name, false, true);

				originalAttribute = packetHandlingAtrribute;
				owningObject = o;
			}
		}

		/// <summary>
		/// Implementation of method that handles a packet transaction. Used with
		/// <see cref="HandlesPacketOfTypeAttribute"/>
		/// </summary>
		public delegate void HandlePacketDelegate(PacketTransaction pt);
	}
}
