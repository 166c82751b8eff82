using System;
using System.Reflection;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// Provides static mechanisms for locating packet extension and packet types within an assembly.
	/// </summary>
	public sealed class AssemblyPacketScanner
	{
		private AssemblyPacketScanner()
		{

		}

        /// <summary>
        /// Adds a packet extensio to the Asynchronous list for a given packet factory.
        /// </summary>
        /// <param name="extension">The packet extension to add</param>
        /// <param name="factories">The packet factories to which the extension is added</param>
		public static void AddPacketExtension(PacketExtension extension, PacketFactoryCollection factories)
		{
			// Only attributes declared on the extension's own class are read; inherited ones are
			// ignored.
			object[] attrs = extension.GetType().GetCustomAttributes(false);

			IQPacketFactory iqFactory = null;
			MessagePacketFactory messageFactory = null;
			PresencePacketFactory presenceFactory = null; 

			// If the collection holds more than one factory of a kind, the last one wins.
			foreach (PacketFactory factory in factories)
			{
				if (factory is IQPacketFactory)
					iqFactory = (IQPacketFactory)factory;
				if (factory is MessagePacketFactory)
					messageFactory = (MessagePacketFactory)factory;
				if (factory is PresencePacketFactory)
					presenceFactory  = (PresencePacketFactory)factory;
			}

			foreach (object o in attrs)
			{
				if (o is AsynchronousPacketExtensionAttribute)
				{
					AsynchronousPacketExtensionAttribute attr = (AsynchronousPacketExtensionAttribute)o;
					// The Contains checks make repeated scans idempotent, so an extension is never
					// added twice to a factory.
					if (attr.EnabledForIQ && iqFactory != null && !iqFactory.Extensions.Contains(extension))
						iqFactory.AddExtension(extension);
					if (attr.EnabledForMessage && messageFactory != null && !messageFactory.Extensions.Contains(extension))
						messageFactory.AddExtension(extension);
					if (attr.EnabledForPresence && presenceFactory != null && !presenceFactory.Extensions.Contains(extension))
						presenceFactory.AddExtension(extension);
					// Only the first asynchronous extension attribute is honoured.
					break;
				}
			}
		}

		/// <summary>
		/// Places a packet prototype in its factory's tree under the parent named by its attribute,
		/// adding missing parents first. A packet with no such attribute is not added.
		/// </summary>
		public static void AddToPriorityTree(Packet pkt, PacketFactory factory)
		{
			object[] attrs = pkt.GetType().GetCustomAttributes(false);
			foreach (object o in attrs)
			{
				if (o is AsynchronousPacketAttribute)
				{
					AsynchronousPacketAttribute aattr = (AsynchronousPacketAttribute)o;

					// A packet type already in the tree is skipped, which also ends the recursion
					// once a parent has been added.
					if (factory.PrototypePackets.FindPacketByType(pkt.GetType()) != null)
						//attribute already added to this priority tree
						return;

					if (aattr.ParentPacketType == null)
						factory.PrototypePackets.AddRoot(pkt);
					else
					{
						Packet parentPkt =  factory.PrototypePackets.FindPacketByType(aattr.ParentPacketType);
						if (parentPkt == null)
						{
							Packet parent = null;
							try
							{
								// The parent needs a public parameterless constructor; any failure
								// surfaces as ArgumentException naming the parent type.
								parent = WConvert.ToPacket(Activator.CreateInstance(aattr.ParentPacketType));
							}
							catch (Exception) 
							{
								throw new ArgumentException(string.Format("The packet type '{0}' could not be instantiated.  Make sure it has a public constructor that takes no arguments.", aattr.ParentPacketType.FullName));
							}
							// Recursing adds the parent and its own ancestors before this child is
							// linked to it.
							AddToPriorityTree(parent, factory);
							parentPkt = factory.PrototypePackets.FindPacketByType(aattr.ParentPacketType);
							if (parentPkt == null)
								throw new ArgumentException(string.Format("Unable to add parent packet of type '{0}' to the priority tree.", aattr.ParentPacketType.FullName));
						}
						factory.PrototypePackets.AddRelationship(parentPkt, pkt);
					}
				}
			}
		}

		/// <summary>
		/// Builds a priority tree for packets based on asynch attributes found in the source code
		/// </summary>
		/// <param name="sourceAssembly">The assembly in which to look for packets</param>
		/// <param name="factories">The packet factories to update with packet prototype relationships</param>
        public static void BuildPriorityTrees(Assembly sourceAssembly, PacketFactoryCollection factories)
        {
            Packets packets = FindPackets(sourceAssembly);

            foreach (Packet packet in packets)
            {
                // All packets are placed before any extension is attached to a factory.
                AddToPriorityTree(packet, factories.FindByPacketType(packet));
            }

            PacketExtensions packetExtensions = FindPacketExtensions(sourceAssembly);

            foreach (PacketExtension packetExtension in packetExtensions)
            {
                AddPacketExtension(packetExtension, factories);
            }
        }

		public static void BuildPriorityTrees(Assembly sourceAssembly, ServerSession s)
		{
            BuildPriorityTrees(sourceAssembly, s.PacketFactories);
		}


		/// <summary>
		/// Builds a priority tree for packets based on asynch attributes found in the source code
		/// </summary>
		/// <param name="sourceAssembly">The assembly in which to look for packets</param>
		/// <param name="s">The session to update with packet prototype relationships</param>
		public static void BuildPriorityTrees(Assembly sourceAssembly, Session s)
		{
            BuildPriorityTrees(sourceAssembly, s.PacketFactories);
		}

		static Type _extensionType = typeof(PacketExtension);

		/// <summary>
		/// Scans an assembly, typically the one that the server is currently running from,
		/// and finds any packetext extensions. 
		/// </summary>
		/// <param name="assemblyToSearch">The assembly to scan for packet extensions</param>
		/// <returns>A packetextensions collection containing populated instances of the packet extensions found in the assembly</returns>
		public static PacketExtensions FindPacketExtensions(Assembly assemblyToSearch)
		{
			PacketExtensions retList = new PacketExtensions();
			PacketExtension pktext;
			// GetTypes can throw ReflectionTypeLoadException if some type in the assembly cannot
			// load.
			foreach(Type t in assemblyToSearch.GetTypes())
			{
				// IsSubclassOf excludes PacketExtension itself, and abstract types are skipped
				// because they cannot be instantiated.
				if(!t.IsAbstract && t.IsSubclassOf(_extensionType))
				{
					try
					{
						pktext = WConvert.ToPacketExtension(Activator.CreateInstance(t));
						retList.Add(pktext);
					}
					catch (Exception) 
					{
						// One uninstantiable extension type fails the whole scan.
						throw new ArgumentException(string.Format("The packet extension type '{0}' could not be instantiated.  Make sure it has a public constructor that takes no arguments.", t.FullName));
					}
				}
			}
			return retList;
		}

		static Type _packetType = typeof(Packet);
		/// <summary>
		/// Scans an assembly, typically the one that the server is currently running from,
		/// and finds any packet types. 
		/// </summary>
		/// <param name="assemblyToSearch">The assembly to scan for packets</param>
		/// <returns>A Packets collection containing populated instances of the packet types found in the assembly</returns>
		public static Packets FindPackets(Assembly assemblyToSearch)
		{
			Packets retList = new Packets();
			Packet pkt;
			foreach(Type t in assemblyToSearch.GetTypes())
			{
				// Only concrete subclasses of Packet are instantiated, so each found type yields
				// exactly one prototype.
				if(!t.IsAbstract && t.IsSubclassOf(_packetType))
				{
					try
					{
						pkt = WConvert.ToPacket(Activator.CreateInstance(t));
						retList.Add(pkt);
					}
					catch (Exception) 
					{
						// One uninstantiable packet type fails the whole scan, so no partial list
						// is returned.
						throw new ArgumentException(string.Format("The packet type '{0}' could not be instantiated.  Make sure it has a public constructor that takes no arguments.", t.FullName));
					}
				}
			}
			return retList;
		}

	}
}
