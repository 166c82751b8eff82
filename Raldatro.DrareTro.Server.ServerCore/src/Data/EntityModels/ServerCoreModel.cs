/*
 * Defines the Entity Framework object layer for packets and the parties and domains they relate
 * to. Each class is an EntityObject, or derives from PacketExtension, and the EdmEntityType
 * attributes map it into the conceptual model namespace. Every scalar setter runs the same
 * sequence: a partial changing hook, change-tracker notification, validation through
 * StructuralObject.SetValidValue, a changed notification, and then a partial changed hook, so an
 * attached ObjectContext sees every edit. Navigation properties keep no fields of their own; they
 * read and write through the RelationshipManager by relationship and role name, and the two ends
 * of each relationship sit in different classes and must use identical strings. A Packet links to
 * one PacketType, one PacketXML, a To and a From Presentity, and many PacketExtensions; a
 * Presentity links to one PresentityBase, which links to one PresentityDomain.
 */
namespace Raldatro.DrareTro.Server.ServerCore.Data.EntityModels
{
    using System;
    using System.ComponentModel;
    using System.Data.EntityClient;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", Name="PacketExtensionUltimateEmoticons")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class PacketExtensionUltimateEmoticons : PacketExtension
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new PacketExtensionUltimateEmoticons object.
        /// </summary>
        /// <param name="packetExtensionID">Initial value of the PacketExtensionID property.</param>
        public static PacketExtensionUltimateEmoticons CreatePacketExtensionUltimateEmoticons(global::System.Int32 packetExtensionID)
        {
            // This factory fills in only the ID passed in. UEType, Rendertype, Displaymode,
            // Destination, ContentData and CanUseSharePane all stay null until they are set, which
            // their nullable mappings accept. The new object is detached from any context until a
            // caller adds or attaches it.
            PacketExtensionUltimateEmoticons packetExtensionUltimateEmoticons = new PacketExtensionUltimateEmoticons();
            // PacketExtensionID is not declared in this class, so this assignment goes through the
            // base class property. For example, CreatePacketExtensionUltimateEmoticons(12) returns
            // an object whose inherited PacketExtensionID is 12 and whose own string properties
            // are all null.
            packetExtensionUltimateEmoticons.PacketExtensionID = packetExtensionID;
            return packetExtensionUltimateEmoticons;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String UEType
        {
            // The getter returns the backing field directly, with no hook or notification, so
            // reading a property never marks the entity as modified.
            get
            {
                return _UEType;
            }
            set
            {
                // This hook runs first, before the change tracker hears of anything. A partial
                // implementation of OnUETypeChanging can inspect the incoming value, or throw to
                // abandon the set while the old value is still in place. If the partial method is
                // never implemented, the call is dropped at compile time and costs nothing.
                OnUETypeChanging(value);
                // This tells the change tracker and any PropertyChanging listeners that UEType is
                // about to change. It has to come before the field is written so the tracker can
                // still record the current value.
                ReportPropertyChanging("UEType");
                // The true argument marks UEType as nullable, so null passes straight through. The
                // string is stored exactly as given; this layer does no trimming and no length
                // check.
                _UEType = StructuralObject.SetValidValue(value, true);
                // This pairs with ReportPropertyChanging above. After it runs, an attached
                // Unchanged entity moves to Modified, and PropertyChanged subscribers can read the
                // new value.
                ReportPropertyChanged("UEType");
                // This hook comes last, so a partial OnUETypeChanged implementation sees the
                // stored value after both notifications have gone out.
                OnUETypeChanged();
            }
        }
        /// <summary>
        /// Assigning this backing field directly skips the hooks and both notifications, so an
        /// attached context would not see the change.
        /// </summary>
        private global::System.String _UEType;
        /// <summary>
        /// These are partial hook declarations; another part of this partial class may implement
        /// them to validate or react to UEType changes.
        /// </summary>
        partial void OnUETypeChanging(global::System.String value);
        partial void OnUETypeChanged();
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String Rendertype
        {
            get
            {
                return _Rendertype;
            }
            set
            {
                // Rendertype uses the same sequence as UEType (hook, notify, store, notify, hook)
                // and also accepts null.
                OnRendertypeChanging(value);
                ReportPropertyChanging("Rendertype");
                _Rendertype = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Rendertype");
                OnRendertypeChanged();
            }
        }
        private global::System.String _Rendertype;
        partial void OnRendertypeChanging(global::System.String value);
        partial void OnRendertypeChanged();
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String Displaymode
        {
            get
            {
                return _Displaymode;
            }
            set
            {
                OnDisplaymodeChanging(value);
                ReportPropertyChanging("Displaymode");
                // Displaymode is a nullable string stored as passed, with no case folding and no
                // check against a list of allowed values in this setter.
                _Displaymode = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Displaymode");
                OnDisplaymodeChanged();
            }
        }
        private global::System.String _Displaymode;
        partial void OnDisplaymodeChanging(global::System.String value);
        partial void OnDisplaymodeChanged();
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String Destination
        {
            get
            {
                return _Destination;
            }
            set
            {
                OnDestinationChanging(value);
                ReportPropertyChanging("Destination");
                // Destination is an independent nullable string. Nothing in this setter checks it
                // against other data or against any relationship.
                _Destination = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Destination");
                OnDestinationChanged();
            }
        }
        private global::System.String _Destination;
        partial void OnDestinationChanging(global::System.String value);
        partial void OnDestinationChanged();
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String ContentData
        {
            get
            {
                return _ContentData;
            }
            set
            {
                OnContentDataChanging(value);
                ReportPropertyChanging("ContentData");
                // ContentData accepts null and any string length at this layer. Any limit would
                // come from the store mapping, not from this code.
                _ContentData = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("ContentData");
                OnContentDataChanged();
            }
        }
        private global::System.String _ContentData;
        partial void OnContentDataChanging(global::System.String value);
        partial void OnContentDataChanged();
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public Nullable<global::System.Boolean> CanUseSharePane
        {
            get
            {
                return _CanUseSharePane;
            }
            set
            {
                OnCanUseSharePaneChanging(value);
                ReportPropertyChanging("CanUseSharePane");
                // This is the Nullable<bool> overload of SetValidValue, which takes no nullability
                // flag. Null, true and false are three distinct values that can be stored and
                // tracked.
                _CanUseSharePane = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("CanUseSharePane");
                OnCanUseSharePaneChanged();
            }
        }
        private Nullable<global::System.Boolean> _CanUseSharePane;
        partial void OnCanUseSharePaneChanging(Nullable<global::System.Boolean> value);
        partial void OnCanUseSharePaneChanged();
        #endregion
    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", Name="Packet")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class Packet : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new Packet object.
        /// </summary>
        /// <param name="packetID">Initial value of the PacketID property.</param>
        public static Packet CreatePacket(global::System.Int32 packetID)
        {
            // This creates a detached Packet with only its key set. Thread and TimeStamp start
            // null, PacketExtensions is empty, and the PacketType, PacketXML, ToPresentities and
            // FromPresentities references start with no related entity.
            Packet packet = new Packet();
            // PacketID is the entity key (EntityKeyProperty=true). For example, CreatePacket(7)
            // gives a Packet whose key value becomes 7 once it is added to a context.
            packet.PacketID = packetID;
            return packet;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 PacketID
        {
            get
            {
                return _PacketID;
            }
            set
            {
                // PacketID follows the same hook, notify, store sequence as the other scalars.
                // However, once the entity is tracked in a state other than Added, the change
                // tracker rejects a key change at ReportPropertyChanging with an
                // InvalidOperationException. OnPacketIDChanging has already run by that point, so
                // set the key before attaching.
                OnPacketIDChanging(value);
                ReportPropertyChanging("PacketID");
                // This is the Int32 overload, which has no null case and simply returns the value.
                // Zero and negative IDs pass through without any check here.
                _PacketID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("PacketID");
                OnPacketIDChanged();
            }
        }
        private global::System.Int32 _PacketID;
        partial void OnPacketIDChanging(global::System.Int32 value);
        partial void OnPacketIDChanged();
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String Thread
        {
            get
            {
                return _Thread;
            }
            set
            {
                OnThreadChanging(value);
                ReportPropertyChanging("Thread");
                // Thread is a nullable string; null and any text are stored unchanged.
                _Thread = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Thread");
                OnThreadChanged();
            }
        }
        private global::System.String _Thread;
        partial void OnThreadChanging(global::System.String value);
        partial void OnThreadChanged();
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> TimeStamp
        {
            get
            {
                return _TimeStamp;
            }
            set
            {
                OnTimeStampChanging(value);
                ReportPropertyChanging("TimeStamp");
                // This is the Nullable<DateTime> overload. Null clears the timestamp, and any
                // DateTime is stored as passed, with no conversion in this setter.
                _TimeStamp = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("TimeStamp");
                OnTimeStampChanged();
            }
        }
        private Nullable<global::System.DateTime> _TimeStamp;
        partial void OnTimeStampChanging(Nullable<global::System.DateTime> value);
        partial void OnTimeStampChanged();
        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_PacketExtensions_Packets", "PacketExtensions")]
        public EntityCollection<PacketExtension> PacketExtensions
        {
            get
            {
                // This returns the collection the RelationshipManager keeps for
                // FK_PacketExtensions_Packets under the role PacketExtensions. Adding or removing
                // a PacketExtension here updates the relationship for both ends. The relationship
                // name and role strings must match the attribute above and the opposite navigation
                // on PacketExtension exactly, or the RelationshipManager cannot resolve the
                // relationship.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<PacketExtension>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PacketExtensions_Packets", "PacketExtensions");
            }
            set
            {
                // A null value is ignored, so assigning null never clears the collection. A
                // non-null collection is handed to InitializeRelatedCollection, which lets a
                // DataContract deserializer supply the whole collection for this DataMember
                // instead of adding items one at a time.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<PacketExtension>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PacketExtensions_Packets", "PacketExtensions", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_Packets_PacketTypes", "PacketTypes")]
        public PacketType PacketType
        {
            get
            {
                // This is the single-valued end of FK_Packets_PacketTypes. The getter unwraps the
                // EntityReference and returns its Value, which is null when the reference
                // currently holds no PacketType.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PacketType>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Packets_PacketTypes", "PacketTypes").Value;
            }
            // Setting Value replaces the related PacketType, or clears it when value is null, and
            // the change tracker records a relationship change rather than a scalar change.
            // PacketTypeReference below exposes the same EntityReference.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PacketType>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Packets_PacketTypes", "PacketTypes").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<PacketType> PacketTypeReference
        {
            get
            {
                // This exposes the EntityReference itself for work the plain PacketType property
                // cannot do, such as loading the related PacketType or reading its EntityKey
                // without loading it. Browsable(false) keeps it out of property grids.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PacketType>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Packets_PacketTypes", "PacketTypes");
            }
            set
            {
                // As with the collection setter, null is ignored, and a non-null reference is
                // installed through InitializeRelatedReference so deserialization can restore this
                // DataMember.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<PacketType>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Packets_PacketTypes", "PacketTypes", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_Packets_Presentities", "Presentities")]
        public Presentity ToPresentities
        {
            get
            {
                // ToPresentities uses FK_Packets_Presentities, whose other end is
                // Presentity.Packets. FromPresentities uses FK_Packets_Presentities1, whose other
                // end is Presentity.Packets1. Both ends carry the role name Presentities, so only
                // the relationship name distinguishes the two links.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Presentity>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Packets_Presentities", "Presentities").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Presentity>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Packets_Presentities", "Presentities").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Presentity> ToPresentitiesReference
        {
            get
            {
                // This is the reference form of ToPresentities. It is used to load the related
                // Presentity on demand, or to read or set its EntityKey without having the
                // Presentity object in memory.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Presentity>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Packets_Presentities", "Presentities");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Presentity>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Packets_Presentities", "Presentities", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_Packets_Presentities1", "Presentities")]
        public Presentity FromPresentities
        {
            get
            {
                // A Packet may point at the same Presentity through both ToPresentities and
                // FromPresentities. The two links are separate relationships, so changing one
                // leaves the other untouched.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Presentity>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Packets_Presentities1", "Presentities").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Presentity>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Packets_Presentities1", "Presentities").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Presentity> FromPresentitiesReference
        {
            get
            {
                // This is the reference form of FromPresentities, tied to
                // FK_Packets_Presentities1. Using the FK_Packets_Presentities string here by
                // mistake would silently read the To link instead.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Presentity>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Packets_Presentities1", "Presentities");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Presentity>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Packets_Presentities1", "Presentities", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_PacketXML_Packets", "PacketXML")]
        public PacketXML PacketXML
        {
            get
            {
                // FK_PacketXML_Packets is single-valued on both sides. This end yields at most one
                // PacketXML, and PacketXML.Packets yields at most one Packet in return.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PacketXML>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PacketXML_Packets", "PacketXML").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PacketXML>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PacketXML_Packets", "PacketXML").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<PacketXML> PacketXMLReference
        {
            get
            {
                // This is the reference form of PacketXML, used to load or key the linked
                // PacketXML without touching its XML text.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PacketXML>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PacketXML_Packets", "PacketXML");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<PacketXML>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PacketXML_Packets", "PacketXML", value);
                }
            }
        }
        #endregion
    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", Name="PacketType")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class PacketType : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new PacketType object.
        /// </summary>
        /// <param name="packetTypeID">Initial value of the PacketTypeID property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        public static PacketType CreatePacketType(global::System.Int32 packetTypeID, global::System.String name)
        {
            // Both arguments are required here because Name is mapped as non-nullable.
            PacketType packetType = new PacketType();
            packetType.PacketTypeID = packetTypeID;
            // This assignment goes through the Name setter, which rejects null. For example,
            // CreatePacketType(3, null) throws before any PacketType is returned, so a caller
            // never receives an object with a null Name from this factory.
            packetType.Name = name;
            return packetType;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 PacketTypeID
        {
            get
            {
                return _PacketTypeID;
            }
            set
            {
                // PacketTypeID is this entity's key. The rule that a tracked, non-Added entity
                // cannot change its key applies here as it does for PacketID.
                OnPacketTypeIDChanging(value);
                ReportPropertyChanging("PacketTypeID");
                _PacketTypeID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("PacketTypeID");
                OnPacketTypeIDChanged();
            }
        }
        private global::System.Int32 _PacketTypeID;
        partial void OnPacketTypeIDChanging(global::System.Int32 value);
        partial void OnPacketTypeIDChanged();
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                OnNameChanging(value);
                ReportPropertyChanging("Name");
                // The false argument marks Name as non-nullable, so passing null makes
                // SetValidValue throw a ConstraintException. That happens after
                // ReportPropertyChanging has already fired: the field keeps its old value, but
                // listeners have seen a pending change that never completes.
                _Name = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
                OnNameChanged();
            }
        }
        private global::System.String _Name;
        partial void OnNameChanging(global::System.String value);
        partial void OnNameChanged();
        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_Packets_PacketTypes", "Packets")]
        public EntityCollection<Packet> Packets
        {
            get
            {
                // This lists every Packet whose PacketType is this instance. Adding a Packet here
                // has the same effect as setting that Packet's PacketType property to this object,
                // because both use FK_Packets_PacketTypes.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Packet>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Packets_PacketTypes", "Packets");
            }
            set
            {
                // A null value is ignored; a non-null collection is installed through
                // InitializeRelatedCollection for deserialization.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Packet>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Packets_PacketTypes", "Packets", value);
                }
            }
        }
        #endregion
    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", Name="PacketXML")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class PacketXML : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new PacketXML object.
        /// </summary>
        /// <param name="packetXMLID">Initial value of the PacketXMLID property.</param>
        /// <param name="xML">Initial value of the XML property.</param>
        public static PacketXML CreatePacketXML(global::System.Int32 packetXMLID, global::System.String xML)
        {
            // Both the key and the XML text are required here because XML is mapped as
            // non-nullable.
            PacketXML packetXML = new PacketXML();
            packetXML.PacketXMLID = packetXMLID;
            // If the xML argument is null, the setter throws and this factory returns nothing. The
            // text is not parsed or checked for well-formed XML here.
            packetXML.XML = xML;
            return packetXML;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 PacketXMLID
        {
            get
            {
                return _PacketXMLID;
            }
            set
            {
                OnPacketXMLIDChanging(value);
                ReportPropertyChanging("PacketXMLID");
                _PacketXMLID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("PacketXMLID");
                OnPacketXMLIDChanged();
            }
        }
        private global::System.Int32 _PacketXMLID;
        partial void OnPacketXMLIDChanging(global::System.Int32 value);
        partial void OnPacketXMLIDChanged();
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String XML
        {
            get
            {
                return _XML;
            }
            set
            {
                OnXMLChanging(value);
                ReportPropertyChanging("XML");
                // As with PacketType.Name, null raises a ConstraintException after the changing
                // notification has fired. Any non-null string is stored unchanged.
                _XML = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("XML");
                OnXMLChanged();
            }
        }
        private global::System.String _XML;
        partial void OnXMLChanging(global::System.String value);
        partial void OnXMLChanged();
        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_PacketXML_Packets", "Packets")]
        public Packet Packets
        {
            get
            {
                // Packets holds a single Packet despite its plural name. It is the other end of
                // Packet.PacketXML on FK_PacketXML_Packets, so setting the link from either side
                // changes the same relationship.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Packet>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PacketXML_Packets", "Packets").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Packet>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PacketXML_Packets", "Packets").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Packet> PacketsReference
        {
            get
            {
                // This is the reference form of Packets, used to load the linked Packet or to read
                // its key while leaving the Packet unloaded.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Packet>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PacketXML_Packets", "Packets");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Packet>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PacketXML_Packets", "Packets", value);
                }
            }
        }
        #endregion
    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", Name="Presentity")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class Presentity : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new Presentity object.
        /// </summary>
        /// <param name="presentityID">Initial value of the PresentityID property.</param>
        public static Presentity CreatePresentity(global::System.Int32 presentityID)
        {
            // Only PresentityID is set; Resource stays null, PresentityBase is unset, and both
            // Packet collections start empty.
            Presentity presentity = new Presentity();
            presentity.PresentityID = presentityID;
            return presentity;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 PresentityID
        {
            get
            {
                return _PresentityID;
            }
            set
            {
                // PresentityID is the key. It goes through the same hook and notify sequence, and
                // it is subject to the same restriction on changing a key once tracked.
                OnPresentityIDChanging(value);
                ReportPropertyChanging("PresentityID");
                _PresentityID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("PresentityID");
                OnPresentityIDChanged();
            }
        }
        private global::System.Int32 _PresentityID;
        partial void OnPresentityIDChanging(global::System.Int32 value);
        partial void OnPresentityIDChanged();
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String Resource
        {
            get
            {
                return _Resource;
            }
            set
            {
                OnResourceChanging(value);
                ReportPropertyChanging("Resource");
                // Resource is a nullable string stored as passed.
                _Resource = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Resource");
                OnResourceChanged();
            }
        }
        private global::System.String _Resource;
        partial void OnResourceChanging(global::System.String value);
        partial void OnResourceChanged();
        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_Packets_Presentities", "Packets")]
        public EntityCollection<Packet> Packets
        {
            get
            {
                // Packets lists the Packet objects whose ToPresentities is this Presentity,
                // through the relationship FK_Packets_Presentities.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Packet>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Packets_Presentities", "Packets");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Packet>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Packets_Presentities", "Packets", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_Packets_Presentities1", "Packets")]
        public EntityCollection<Packet> Packets1
        {
            get
            {
                // Packets1 lists the Packet objects whose FromPresentities is this Presentity,
                // through FK_Packets_Presentities1. Its role name is Packets, the same as the
                // property above, so the relationship string alone keeps the two collections
                // apart.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Packet>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Packets_Presentities1", "Packets");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Packet>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Packets_Presentities1", "Packets", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_Presentities_PresentityBase", "PresentityBase")]
        public PresentityBase PresentityBase
        {
            get
            {
                // This is the single PresentityBase for this Presentity.
                // PresentityBase.Presentities holds the reverse end of
                // FK_Presentities_PresentityBase, so one PresentityBase can be shared by many
                // Presentity objects.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PresentityBase>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Presentities_PresentityBase", "PresentityBase").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PresentityBase>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Presentities_PresentityBase", "PresentityBase").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<PresentityBase> PresentityBaseReference
        {
            get
            {
                // This is the reference form of PresentityBase. Null is ignored by its setter; the
                // getter returns the live EntityReference.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PresentityBase>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Presentities_PresentityBase", "PresentityBase");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<PresentityBase>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Presentities_PresentityBase", "PresentityBase", value);
                }
            }
        }
        #endregion
    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", Name="PresentityBase")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class PresentityBase : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new PresentityBase object.
        /// </summary>
        /// <param name="presentityBaseID">Initial value of the PresentityBaseID property.</param>
        public static PresentityBase CreatePresentityBase(global::System.Int32 presentityBaseID)
        {
            // Only PresentityBaseID is set; PresentityName stays null, PresentityDomains is unset,
            // and Presentities starts empty.
            PresentityBase presentityBase = new PresentityBase();
            presentityBase.PresentityBaseID = presentityBaseID;
            return presentityBase;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 PresentityBaseID
        {
            get
            {
                return _PresentityBaseID;
            }
            set
            {
                OnPresentityBaseIDChanging(value);
                ReportPropertyChanging("PresentityBaseID");
                _PresentityBaseID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("PresentityBaseID");
                OnPresentityBaseIDChanged();
            }
        }
        private global::System.Int32 _PresentityBaseID;
        partial void OnPresentityBaseIDChanging(global::System.Int32 value);
        partial void OnPresentityBaseIDChanged();
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMemberAttribute()]
        public global::System.String PresentityName
        {
            get
            {
                return _PresentityName;
            }
            set
            {
                OnPresentityNameChanging(value);
                ReportPropertyChanging("PresentityName");
                // PresentityName is nullable, so null and any text are stored unchanged.
                _PresentityName = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("PresentityName");
                OnPresentityNameChanged();
            }
        }
        private global::System.String _PresentityName;
        partial void OnPresentityNameChanging(global::System.String value);
        partial void OnPresentityNameChanged();
        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_Presentities_PresentityBase", "Presentities")]
        public EntityCollection<Presentity> Presentities
        {
            get
            {
                // This lists the Presentity objects whose PresentityBase is this instance, through
                // FK_Presentities_PresentityBase.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Presentity>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Presentities_PresentityBase", "Presentities");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Presentity>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_Presentities_PresentityBase", "Presentities", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_PresentityBase_PresentityDomains", "PresentityDomains")]
        public PresentityDomain PresentityDomains
        {
            get
            {
                // PresentityDomains holds a single PresentityDomain despite its plural name, so
                // each PresentityBase links to at most one domain. PresentityDomain.PresentityBase
                // is the matching collection end.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PresentityDomain>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PresentityBase_PresentityDomains", "PresentityDomains").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PresentityDomain>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PresentityBase_PresentityDomains", "PresentityDomains").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<PresentityDomain> PresentityDomainsReference
        {
            get
            {
                // This is the reference form of PresentityDomains, used to load the domain or to
                // work with its key alone.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PresentityDomain>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PresentityBase_PresentityDomains", "PresentityDomains");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<PresentityDomain>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PresentityBase_PresentityDomains", "PresentityDomains", value);
                }
            }
        }
        #endregion
    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", Name="PresentityDomain")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class PresentityDomain : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new PresentityDomain object.
        /// </summary>
        /// <param name="domainID">Initial value of the DomainID property.</param>
        /// <param name="domainName">Initial value of the DomainName property.</param>
        public static PresentityDomain CreatePresentityDomain(global::System.Int32 domainID, global::System.String domainName)
        {
            // Both arguments are required here because DomainName is mapped as non-nullable.
            PresentityDomain presentityDomain = new PresentityDomain();
            presentityDomain.DomainID = domainID;
            // This goes through the DomainName setter, so a null domainName makes the factory
            // throw before returning.
            presentityDomain.DomainName = domainName;
            return presentityDomain;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 DomainID
        {
            get
            {
                return _DomainID;
            }
            set
            {
                OnDomainIDChanging(value);
                ReportPropertyChanging("DomainID");
                // DomainID is the key of PresentityDomain, and the same key-change restriction
                // applies once the entity is tracked.
                _DomainID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DomainID");
                OnDomainIDChanged();
            }
        }
        private global::System.Int32 _DomainID;
        partial void OnDomainIDChanging(global::System.Int32 value);
        partial void OnDomainIDChanged();
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String DomainName
        {
            get
            {
                return _DomainName;
            }
            set
            {
                OnDomainNameChanging(value);
                ReportPropertyChanging("DomainName");
                // The false argument makes a null DomainName raise a ConstraintException; any
                // non-null string is stored as given.
                _DomainName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("DomainName");
                OnDomainNameChanged();
            }
        }
        private global::System.String _DomainName;
        partial void OnDomainNameChanging(global::System.String value);
        partial void OnDomainNameChanged();
        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_PresentityBase_PresentityDomains", "PresentityBase")]
        public EntityCollection<PresentityBase> PresentityBase
        {
            get
            {
                // Despite its singular name, PresentityBase is a collection. It lists every
                // PresentityBase whose PresentityDomains reference points at this domain.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<PresentityBase>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PresentityBase_PresentityDomains", "PresentityBase");
            }
            set
            {
                // A null value is ignored; a non-null collection is installed through
                // InitializeRelatedCollection so deserialization can restore it.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<PresentityBase>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PresentityBase_PresentityDomains", "PresentityBase", value);
                }
            }
        }
        #endregion
    
    }
}
