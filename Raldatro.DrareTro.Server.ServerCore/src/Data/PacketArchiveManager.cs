/*
 * Writes packets into an archive database through an Entity Framework context. Every Archive
 * overload ends in the single-packet version. That version can first rescan the packet's
 * extensions against the prototype set. It then opens an ArchiveEntities context on
 * ConnectionString and fills a new Packet entity with a timestamp, a type row, the XML, extension
 * rows and to/from presentities, then saves it. All state is static and shared, so
 * PrototypePacketExtensions (set by Intialize) and ConnectionString must be assigned before
 * packets are archived with scanning on. Addresses are resolved or created as a domain, then a
 * user name under it, then a resource under that.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects.DataClasses;
using System.Linq;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.Message;
using Raldatro.DrareTro.Core.Presence;
using Raldatro.DrareTro.Server.ServerCore.Data.EntityModels;

namespace Raldatro.DrareTro.Server.ServerCore.Data
{
    public class PacketArchiveManager
    {
        /// <summary>
        /// Only stores the prototype set used by the extension scan in Archive; it does not fill
        /// ExtensionTypes or ExtensionMappings. Until it runs, a scanning Archive call passes null
        /// to ScanForPacketExtensions.
        /// </summary>
        public static void Intialize(PacketExtensions prototypeExtensions)
        {
            PrototypePacketExtensions = prototypeExtensions;
        }

        /// <summary>
        /// Rebuilds both lookup tables from scratch on each call, replacing any earlier lists. It
        /// collects the distinct runtime types of the prototypes, then pairs each type with a
        /// PacketExtensionType row whose TypeName equals the class name.
        /// </summary>
        static void ConfigureExtensionMappings(PacketExtensions prototypeExtensions, ArchiveEntities context)
        {
            ExtensionTypes = new List<Type>();
            ExtensionMappings = new Dictionary<Type, PacketExtensionType>();

            PrototypePacketExtensions = prototypeExtensions;

            foreach (Base.PacketExtension extension in PrototypePacketExtensions)
            {
                if (!ExtensionTypes.Contains(extension.GetType()))
                {
                    ExtensionTypes.Add(extension.GetType());
                }
            }

            foreach (Type extensionType in ExtensionTypes)
            {
                //match type name
                var possExtensionType = from t in context.PacketExtensionTypeSet
                                        where t.TypeName == extensionType.Name
                                        select t;

                // Namespace narrowing happens only when several rows share the class name. If none
                // of them has a matching namespace, all same-named rows are kept and the first is
                // taken below. For example, with two rows named the same and one whose namespace
                // matches, that one is used.
                if (possExtensionType.Count() > 1)
                {
                    // narrow down by namespace
                    var possExtensionTypes = from t in possExtensionType
                                             where t.TypeNamespace == extensionType.Namespace
                                             select t;

                    // ensure a valid type
                    if (possExtensionTypes.Count() > 0)
                    {
                        possExtensionType = possExtensionTypes;
                    }
                }

				// A type with no row by that name is left out of the mapping. ExtensionTypes holds
				// no duplicates, so Add never meets an existing key within one call.
				if (possExtensionType.Count() > 0)
				{
					// links the extension type extracted from db
					PacketExtensionType pet = possExtensionType.First();
					ExtensionMappings.Add(extensionType, pet);
				}
            }
        }

        private static PacketExtensions _prototypePacketExtensions = null;
        public static PacketExtensions PrototypePacketExtensions
        {
            get { return PacketArchiveManager._prototypePacketExtensions; }
            set { PacketArchiveManager._prototypePacketExtensions = value; }
        }

        /// <summary>
        /// Holds the distinct extension classes found among the prototypes, not the prototype
        /// instances.
        /// </summary>
        private static List<Type> _rawPacketExtensionTypes;
        public static List<Type> ExtensionTypes
        {
            get { return PacketArchiveManager._rawPacketExtensionTypes; }
            set { PacketArchiveManager._rawPacketExtensionTypes = value; }
        }
        
        private static Dictionary<Type, PacketExtensionType> _extensionMappings;
        public static Dictionary<Type, PacketExtensionType> ExtensionMappings
        {
            get { return PacketArchiveManager._extensionMappings; }
            set { PacketArchiveManager._extensionMappings = value; }
        }

        private static IQueryable<PacketType> _packetTypes;
        public static IQueryable<PacketType> PacketTypes
        {
            get { return PacketArchiveManager._packetTypes; }
            set { PacketArchiveManager._packetTypes = value; }
        }

        private static IQueryable<PacketExtensionType> _packetExtensionTypes;
        public static IQueryable<PacketExtensionType> PacketExtensionTypes
        {
            get { return PacketArchiveManager._packetExtensionTypes; }
            set { PacketArchiveManager._packetExtensionTypes = value; }
        }

        private static String _connectionString = String.Empty;
        /// <summary>
        /// The getter returns the finished string, not the value that was assigned.
        /// </summary>
        public static String ConnectionString
        {
            get { return PacketArchiveManager._connectionString; }
            // Assigning does not store the value: it re-reads the configured template and
            // substitutes the value. Assigning the getter's result back would therefore insert a
            // whole connection string into the placeholder.
            set { PacketArchiveManager._connectionString = CreateConnectionString(value); }
        }

        private static string CreateConnectionString(string connectionString)
        {
            // Reads the entry named "ArchiveEntities" from the application configuration. If that
            // entry is missing, the indexer yields null and reading ConnectionString from it
            // throws.
            string archiveCS = System.Configuration.ConfigurationManager.ConnectionStrings["ArchiveEntities"].ConnectionString;
            // Every occurrence of the placeholder is replaced; a template without it is returned
            // unchanged.
            return archiveCS.Replace("%%ADMIN%%", connectionString);
        }
		
		/// <summary>
		/// Defaults to scanning each packet for extensions.
		/// </summary>
		public static void Archive(IEnumerable<Base.Packet> packets)
		{
			PacketArchiveManager.Archive(packets, true);
		}
		
		public static void Archive(IEnumerable<Base.Packet> packets, bool scanForExtensions)
        {
			// All packets in the batch share one local-time stamp taken here.
			PacketArchiveManager.Archive(packets, scanForExtensions, DateTime.Now);
        }
		
		public static void Archive(IEnumerable<Base.Packet> packets, bool scanForExtensions, DateTime packetSendDate)
		{
			// Each packet is saved in its own context and SaveChanges call. An exception part way
			// through leaves the packets before it stored and the rest not.
			foreach(Base.Packet packet in packets)
			{
				Archive(packet, scanForExtensions, packetSendDate);
			}
		}
		
		/// <summary>
		/// Scans for extensions and stamps the packet with the current local time.
		/// </summary>
		public static EntityModels.Packet Archive(Base.Packet packet)
		{
            return PacketArchiveManager.Archive(packet, true, DateTime.Now);
		}

        public static EntityModels.Packet Archive(Base.Packet packet, bool scanForExtensions, DateTime packetSendDate)
        {
			if( scanForExtensions )
			{
				// When scanning is on, extensions are detected against the prototype set first, so
				// the extension loop below sees them; with scanning off, only extensions already
				// on the packet are archived.
				// Reading extensions found there reloads the packet from its XML as received, which lacks the
				// From that the server set from the session: kept for the archive and for the packet's delivery.
				JabberID from = packet.From;
				packet.ScanForPacketExtensions(PrototypePacketExtensions);
				packet.From = from;
			}

            EntityModels.Packet archivePacket = new EntityModels.Packet();

            // The context lives only for this one packet; lookups and new rows for domains, users
            // and resources are shared just within it.
            using (ArchiveEntities context = new ArchiveEntities(ConnectionString))
            {
                // GetPresentity looks for a domain's users and a user's resources among those already stored.
                context.ContextOptions.LazyLoadingEnabled = true;
                archivePacket.TimeStamp = packetSendDate;
                // Throws if the database has no PacketType row for the packet's kind, before
                // anything is added to the context.
                SetPacketType(packet, archivePacket, context);
                archivePacket.PacketXML = GetPacketXML(packet);
                // Extension rows are attached to the packet's collection while the packet is still
                // unadded; adding the packet below brings them into the context with it.
                GetPacketExtensions(packet, archivePacket.PacketExtensions, context);
                SetPacketPresentities(packet, archivePacket, context);
                context.AddToPacketSet(archivePacket);

                // One SaveChanges stores the packet with any new domain, user, resource and
                // extension rows together.
                context.SaveChanges();
            }

            return archivePacket;
        }

        /// <summary>
        /// To is resolved before From. A domain created for To is still unsaved when From is
        /// resolved, which is why GetPresentity also searches added entries.
        /// </summary>
        public static void SetPacketPresentities(Base.Packet packet, EntityModels.Packet archivePacket, ArchiveEntities context)
        {
            archivePacket.ToPresentities = GetPresentity(packet.To, context);
            archivePacket.FromPresentities = GetPresentity(packet.From, context);
        }

        public static Presentity GetPresentity(JabberID jid, ArchiveEntities context)
        {
            // Only the server part of the address selects the domain row.
            string domain = jid.Server;
            
            //grab the domain or create it if it doesn't exist.
            var possDomains = from d in context.PresentityDomainSet
                              where d.DomainName == domain
                              select d;
            PresentityDomain archiveDomain;
            // A domain added for the packet's other address is not stored yet.
            var addedDomains = context.ObjectStateManager.GetObjectStateEntries(System.Data.EntityState.Added)
                .Select(e => e.Entity).OfType<PresentityDomain>().Where(d => d.DomainName == domain);
            // The database query cannot see a domain added earlier in this context but not yet
            // saved. Checking the Added entries first stops a second row for the same new domain.
            // For example, when To and From share a new domain, the first call creates it and the
            // second call finds it here.
            if (addedDomains.Any())
            {
                archiveDomain = addedDomains.First();
            }
            else if (possDomains.Count() > 0)
            {
                archiveDomain = possDomains.First();
            }
            else
            {
                archiveDomain = new PresentityDomain();
                archiveDomain.DomainName = domain;
                context.AddToPresentityDomainSet(archiveDomain);
            }

            //grab the node or create it if it doesn't exist.
            string root = jid.UserName;

            // Filters the domain's loaded user collection in memory instead of querying the table.
            // For a new domain, that collection holds only users added in this context.
            var possPresentities = from p in archiveDomain.PresentityBase
                                 where p.PresentityName == root
                                 select p;

            PresentityBase archivePresentityBase;
            if (possPresentities.Count() > 0)
            {
                archivePresentityBase = possPresentities.First();
            }
            else
            {
                archivePresentityBase = new PresentityBase();
                archivePresentityBase.PresentityName = root;
                archivePresentityBase.PresentityDomains = archiveDomain;
                context.AddToPresentityBase(archivePresentityBase);
            }
			
			// A JID with no resource maps to a presentity whose Resource is the empty string, so
			// all bare addresses of one user share one row.
			String resource;
			if (jid.HasResource)
			{
				resource = jid.Resource;
			}
			else
			{
				resource = String.Empty;
			}
            // Same lookup-or-create step as for users, one level down, again through the
            // navigation collection.
            var possComps = from c in archivePresentityBase.Presentities
                                   where c.Resource == resource 
                                   select c;

            Presentity archivePresentity; 
            if (possComps.Count() > 0)
            {
                archivePresentity = possComps.First();
            }
            else
            {
                archivePresentity = new Presentity();
                archivePresentity.Resource = resource;
                archivePresentity.PresentityBase = archivePresentityBase;
                context.AddToPresentitySet(archivePresentity);
            }

            return archivePresentity;
        }

        public static PacketXML GetPacketXML(Base.Packet packet)
        {
            PacketXML archiveXML = new PacketXML();
            // The XML is taken after any extension scan and the restored From, so it reflects the
            // packet as it is now.
            archiveXML.XML = packet.GetXML();  
            return archiveXML;
        }

        public static void SetPacketType(Base.Packet packet, EntityModels.Packet archivePacket, ArchiveEntities context)
        {
            // Any enum value outside the three named kinds becomes "other", which then needs its
            // own row.
            String typeName = GetPacketTypeName(packet.TypeOfPacket);

            // The stored names are lowercased before comparison, so a row named "Message" still
            // matches "message". First throws when no row matches.
            archivePacket.PacketType =
                (from t in context.PacketTypeSet
                 where t.Name.ToLower() == typeName
                 select t).First();

            // The checks are independent, and only the message overload copies anything (the
            // thread); the presence and IQ overloads leave the entity as it is.
            if (packet is MessagePacket)
            {
                SetPacketProperties(packet as MessagePacket, archivePacket);
            }
            if (packet is PresencePacket)
            {
                SetPacketProperties(packet as PresencePacket, archivePacket);
            }
            if (packet is IQPacket)
            {
                SetPacketProperties(packet as IQPacket, archivePacket);
            }
        }

        public static void SetPacketProperties(MessagePacket packet, EntityModels.Packet archivePacket)
        {
            archivePacket.Thread = packet.Thread;
        }

        public static void SetPacketProperties(PresencePacket packet, EntityModels.Packet archivePacket)
        {
        }

        public static void SetPacketProperties(IQPacket packet, EntityModels.Packet archivePacket)
        {
        }

        /// <summary>
        /// Fills the supplied collection instead of returning a result. Type rows are matched by
        /// simple class name only, with no namespace narrowing as in ConfigureExtensionMappings.
        /// </summary>
        public static void GetPacketExtensions(Base.Packet packet, EntityCollection<EntityModels.PacketExtension> extensions, ArchiveEntities context)
        {
            EntityModels.PacketExtension archiveExtension;
            foreach (Base.PacketExtension extension in packet.Extensions)
            {
                string extensionType = extension.GetType().Name;

                if (extension is UltimateEmoticonsExtension)
                {
                    // An emoticons extension yields one archive row per item, each carrying the
                    // same extension Id. A row is added even when no type row matches, unlike
                    // other extension kinds.
                    foreach (var item in (extension as UltimateEmoticonsExtension).Items)
                    {
                        archiveExtension = CreateExtension(extension as UltimateEmoticonsExtension, item);
                        var dbType = from d in context.PacketExtensionTypeSet
                                     where d.TypeName == extensionType
                                     select d;

                        if (dbType != null && dbType.FirstOrDefault() != null)
						{
							archiveExtension.PacketExtensionType = dbType.First();
						}
                        extensions.Add(archiveExtension);
                    }

                    // Keeps emoticon extensions out of the single-argument CreateExtension path,
                    // since their rows are already added per item.
                    continue;
                }

                // Returns null for any extension other than delay, broadcast or emoticons; such an
                // extension is not archived, even where a type row with its class name exists.
                archiveExtension = CreateExtension(extension);
                var matchingTypes = from d in context.PacketExtensionTypeSet
                                          where d.TypeName == extensionType
                                          select d;
									 
                // A row is added only when a converter exists and a type row with the class name
                // exists. Such extensions are dropped from the archive silently.
                if (archiveExtension != null && matchingTypes.Count() > 0)
                {
                    if (matchingTypes != null && matchingTypes.First() != null)
					{
						archiveExtension.PacketExtensionType = matchingTypes.First();
					}
                    extensions.Add(archiveExtension);
                }
            }
        }

        /// <summary>
        /// Chooses the converter by the extension's runtime type, tested in the order shown.
        /// </summary>
        public static EntityModels.PacketExtension CreateExtension(Base.PacketExtension extension)
        {
            if (extension is Raldatro.DrareTro.Core.Extensions.PacketDelayProperties)
            {
                return CreateExtension(extension as Raldatro.DrareTro.Core.Extensions.PacketDelayProperties);
            }
            if (extension is BroadcastExtension)
            {
                return CreateExtension(extension as BroadcastExtension);
            }
            if (extension is UltimateEmoticonsExtension)
            {
                return CreateExtension(extension as UltimateEmoticonsExtension);
            }

            return null;
        }

        public static EntityModels.PacketExtension CreateExtension(Core.Extensions.PacketDelayProperties extension)
        {
            PacketExtensionDelay packetExtension = new PacketExtensionDelay();
            // The delay's sender address is stored as its string form, not linked to a presentity
            // row.
            packetExtension.FromAddress = extension.From.ToString();
            packetExtension.Stamp = extension.Stamp;
            packetExtension.Reason = extension.Reason;
            packetExtension.Priority = extension.Priority;
            
            return packetExtension;
        }

        public static EntityModels.PacketExtension CreateExtension(BroadcastExtension extension)
        {
            PacketExtensionBroadcast packetExtension = new PacketExtensionBroadcast();
            packetExtension.AutoConfirm = extension.AutoConfirm;
            packetExtension.CancelationRequest = extension.CancelationRequest;
            packetExtension.ClassificationNodeID = extension.ClassificationNodeID;
            packetExtension.Confirmation = extension.Confirmation;
			// The extension's own Id is kept in a separate attribute column, apart from the row's
			// key.
			packetExtension.PacketExtensionIDAttribute = extension.Id;
            packetExtension.RequestReceipt = extension.RequestReceipt;
            packetExtension.Silent = extension.Silent;
            packetExtension.TemplateItemID = extension.TemplateItemID;
            packetExtension.TemplateName = extension.TemplateName;
            packetExtension.TemplateNodeID = extension.TemplateNodeID;
            packetExtension.Test = extension.Test;
            packetExtension.TimeoutEnabled = extension.TimeoutEnabled;
            packetExtension.TimeoutValue = extension.TimeoutValue;

            return packetExtension;
        }

        public static EntityModels.PacketExtension CreateExtension(UltimateEmoticonsExtension extension, UEExtensionItem ueItem)
        {
            PacketExtensionUltimateEmoticons packetExtension = new PacketExtensionUltimateEmoticons();

			packetExtension.PacketExtensionIDAttribute = extension.Id;
            // Without display options, the share-pane, destination and display-mode columns are
            // left at their defaults.
            if (ueItem.DisplayOptions != null)
            {
                packetExtension.CanUseSharePane = ueItem.DisplayOptions.CanUseSharePane;
                packetExtension.Destination = ueItem.DisplayOptions.Destination;
                packetExtension.Displaymode = ueItem.DisplayOptions.DisplayMode;
            }

            // The render type is stored as its ToString text, not as a number.
            packetExtension.Rendertype = ueItem.RenderType.ToString();
            packetExtension.UEType = ueItem.UEType;
            packetExtension.ContentData = ueItem.Content;

            return packetExtension;
        }

        /// <summary>
        /// Produces the lowercase names that SetPacketType compares with the lowercased PacketType
        /// row names.
        /// </summary>
        public static string GetPacketTypeName(Base.Packet.TypeOfPacketEnum packetType)
        {
            switch (packetType)
            {
                case Base.Packet.TypeOfPacketEnum.Message:
                    return "message";
                case Base.Packet.TypeOfPacketEnum.Presence:
                    return "presence";
                case Base.Packet.TypeOfPacketEnum.IQ:
                    return "iq";
                default:
                    return "other";
            }
        }
    }
}
