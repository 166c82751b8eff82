// The model's schema and relationships, which the attribute-mapped entity classes below are loaded by (ArchiveEntities.csdl).
[assembly: System.Data.Objects.DataClasses.EdmSchemaAttribute()]
[assembly: System.Data.Objects.DataClasses.EdmRelationshipAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_PacketExtensions_PacketExtensionTypes", "PacketExtensionTypes", System.Data.Metadata.Edm.RelationshipMultiplicity.ZeroOrOne, typeof(Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.PacketExtensionType), "PacketExtensions", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.PacketExtension))]
[assembly: System.Data.Objects.DataClasses.EdmRelationshipAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_PacketExtensions_Packets", "Packets", System.Data.Metadata.Edm.RelationshipMultiplicity.ZeroOrOne, typeof(Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.Packet), "PacketExtensions", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.PacketExtension))]
[assembly: System.Data.Objects.DataClasses.EdmRelationshipAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_Packets_PacketTypes", "PacketTypes", System.Data.Metadata.Edm.RelationshipMultiplicity.ZeroOrOne, typeof(Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.PacketType), "Packets", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.Packet))]
[assembly: System.Data.Objects.DataClasses.EdmRelationshipAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_Packets_Presentities", "Presentities", System.Data.Metadata.Edm.RelationshipMultiplicity.ZeroOrOne, typeof(Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.Presentity), "Packets", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.Packet))]
[assembly: System.Data.Objects.DataClasses.EdmRelationshipAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_Packets_Presentities1", "Presentities", System.Data.Metadata.Edm.RelationshipMultiplicity.ZeroOrOne, typeof(Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.Presentity), "Packets", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.Packet))]
[assembly: System.Data.Objects.DataClasses.EdmRelationshipAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_PacketXML_Packets", "Packets", System.Data.Metadata.Edm.RelationshipMultiplicity.ZeroOrOne, typeof(Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.Packet), "PacketXML", System.Data.Metadata.Edm.RelationshipMultiplicity.ZeroOrOne, typeof(Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.PacketXML))]
[assembly: System.Data.Objects.DataClasses.EdmRelationshipAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_Presentities_PresentityBase", "PresentityBase", System.Data.Metadata.Edm.RelationshipMultiplicity.One, typeof(Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.PresentityBase), "Presentities", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.Presentity))]
[assembly: System.Data.Objects.DataClasses.EdmRelationshipAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_PresentityBase_PresentityDomains", "PresentityDomains", System.Data.Metadata.Edm.RelationshipMultiplicity.One, typeof(Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.PresentityDomain), "PresentityBase", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.PresentityBase))]

namespace Raldatro.DrareTro.Server.ServerCore.Data.EntityModels
{
    using System;
    using System.ComponentModel;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    using System.Data.EntityClient;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    public partial class ArchiveEntities : ObjectContext
    {
        #region Constructors
    
        /// <summary>
        /// Initializes a new ArchiveEntities object using the connection string found in the 'ArchiveEntities' section of the application configuration file.
        /// </summary>
        public ArchiveEntities() : 
                base("name=ArchiveEntities", "ArchiveEntities")
        {
        }
    
        /// <summary>
        /// Initialize a new ArchiveEntities object.
        /// </summary>
        public ArchiveEntities(string connectionString) : 
                base(connectionString, "ArchiveEntities")
        {
        }
    
        /// <summary>
        /// Initialize a new ArchiveEntities object.
        /// </summary>
        public ArchiveEntities(EntityConnection connection) : 
                base(connection, "ArchiveEntities")
        {
        }

        /// <summary>
        /// Each of these fields caches the query for one entity set. It stays null until the
        /// matching property below is first read, and from then on that property returns the same
        /// ObjectQuery instance for the life of this context.
        /// </summary>
        private ObjectQuery<PacketExtension> _PacketExtensionSet;
        private ObjectQuery<PacketExtensionType> _PacketExtensionTypeSet;
        private ObjectQuery<Packet> _PacketSet;
        private ObjectQuery<PacketType> _PacketTypeSet;
        private ObjectQuery<PacketXML> _PacketXML;
        private ObjectQuery<Presentity> _PresentitySet;
        private ObjectQuery<PresentityBase> _PresentityBase;
        private ObjectQuery<PresentityDomain> _PresentityDomainSet;

        #endregion
    
        #region ObjectSet Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectQuery<PacketExtension> PacketExtensionSet
        {
            // Reading this property builds no SQL and touches no database; rows are fetched only
            // when the returned query is enumerated or further composed and executed.
            get
            {
                // Null means the query has not been created yet for this context, so only the
                // first read pays the cost of building it.
                if ((_PacketExtensionSet == null))
                {
                    // The bracketed text is an Entity SQL reference to the entity set named
                    // PacketExtensionSet in the ArchiveEntities container. If the set in the model
                    // is renamed, this string must change with it or the query fails when it is
                    // built.
                    _PacketExtensionSet = base.CreateQuery<PacketExtension>("[PacketExtensionSet]");
                }
                // Later reads return this same cached instance. Query options set on it, such as
                // merge behaviour, therefore carry over to every caller that goes through this
                // property.
                return _PacketExtensionSet;
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectQuery<PacketExtensionType> PacketExtensionTypeSet
        {
            get
            {
                // The query is created once per context on first access, just as for the other set
                // properties.
                if ((_PacketExtensionTypeSet == null))
                {
                    // The name inside the brackets must match the container's entity set for
                    // PacketExtensionType exactly, or CreateQuery throws on first use.
                    _PacketExtensionTypeSet = base.CreateQuery<PacketExtensionType>("[PacketExtensionTypeSet]");
                }
                return _PacketExtensionTypeSet;
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectQuery<Packet> PacketSet
        {
            get
            {
                // Packets are created lazily on first read, following the same pattern as the
                // other set properties.
                if ((_PacketSet == null))
                {
                    // PacketSet is the set that the relationship attributes above link to
                    // PacketTypes, Presentities, PacketExtensions and PacketXML through navigation
                    // properties.
                    _PacketSet = base.CreateQuery<Packet>("[PacketSet]");
                }
                return _PacketSet;
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectQuery<PacketType> PacketTypeSet
        {
            get
            {
                if ((_PacketTypeSet == null))
                {
                    // The string is the Entity SQL name of the set that holds PacketType entities.
                    _PacketTypeSet = base.CreateQuery<PacketType>("[PacketTypeSet]");
                }
                return _PacketTypeSet;
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectQuery<PacketXML> PacketXML
        {
            get
            {
                // This set is named PacketXML, not PacketXMLSet, so the property, the query text
                // and the AddObject call below all use that bare name.
                if ((_PacketXML == null))
                {
                    // The bracketed name must stay identical to the string passed to AddObject in
                    // AddToPacketXML, because both refer to the same entity set.
                    _PacketXML = base.CreateQuery<PacketXML>("[PacketXML]");
                }
                return _PacketXML;
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectQuery<Presentity> PresentitySet
        {
            get
            {
                if ((_PresentitySet == null))
                {
                    // Presentity rows are queried through PresentitySet. Each Presentity must
                    // relate to exactly one PresentityBase, since that end of the relationship has
                    // a multiplicity of One.
                    _PresentitySet = base.CreateQuery<Presentity>("[PresentitySet]");
                }
                return _PresentitySet;
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectQuery<PresentityBase> PresentityBase
        {
            get
            {
                if ((_PresentityBase == null))
                {
                    // Like PacketXML, this set carries no Set suffix, so its entity set name and
                    // its entity type name are both PresentityBase.
                    _PresentityBase = base.CreateQuery<PresentityBase>("[PresentityBase]");
                }
                return _PresentityBase;
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectQuery<PresentityDomain> PresentityDomainSet
        {
            get
            {
                if ((_PresentityDomainSet == null))
                {
                    // Each PresentityBase must relate to exactly one PresentityDomain, because the
                    // domain end of that relationship has a multiplicity of One.
                    _PresentityDomainSet = base.CreateQuery<PresentityDomain>("[PresentityDomainSet]");
                }
                return _PresentityDomainSet;
            }
        }

        #endregion
        #region AddTo Methods
    
        /// <summary>
        /// Method for adding a new object to the PacketExtensionSet EntitySet.
        /// </summary>
        public void AddToPacketExtensionSet(PacketExtension packetExtension)
        {
            // AddObject puts the entity into the context in the Added state; nothing is written
            // until SaveChanges runs on this context. Because PacketExtension is abstract, the
            // argument is always an instance of one of its subclasses.
            base.AddObject("PacketExtensionSet", packetExtension);
        }
    
        /// <summary>
        /// Method for adding a new object to the PacketExtensionTypeSet EntitySet.
        /// </summary>
        public void AddToPacketExtensionTypeSet(PacketExtensionType packetExtensionType)
        {
            // A PacketExtensionType added here needs non-null Name and xmlns values. Their setters
            // reject null before the object ever reaches the context.
            base.AddObject("PacketExtensionTypeSet", packetExtensionType);
        }
    
        /// <summary>
        /// Method for adding a new object to the PacketSet EntitySet.
        /// </summary>
        public void AddToPacketSet(Packet packet)
        {
            // The first argument is the entity set name and must match the set used by the
            // PacketSet query. Adding an entity that is already tracked by another context throws.
            base.AddObject("PacketSet", packet);
        }
    
        /// <summary>
        /// Method for adding a new object to the PacketTypeSet EntitySet.
        /// </summary>
        public void AddToPacketTypeSet(PacketType packetType)
        {
            base.AddObject("PacketTypeSet", packetType);
        }
    
        /// <summary>
        /// Method for adding a new object to the PacketXML EntitySet.
        /// </summary>
        public void AddToPacketXML(PacketXML packetXML)
        {
            // The set name is the bare PacketXML, the same name used by the query property above.
            base.AddObject("PacketXML", packetXML);
        }
    
        /// <summary>
        /// Method for adding a new object to the PresentitySet EntitySet.
        /// </summary>
        public void AddToPresentitySet(Presentity presentity)
        {
            base.AddObject("PresentitySet", presentity);
        }
    
        /// <summary>
        /// Method for adding a new object to the PresentityBase EntitySet.
        /// </summary>
        public void AddToPresentityBase(PresentityBase presentityBase)
        {
            // The set name PresentityBase has no Set suffix, unlike most of the sets in this
            // container.
            base.AddObject("PresentityBase", presentityBase);
        }
    
        /// <summary>
        /// Method for adding a new object to the PresentityDomainSet EntitySet.
        /// </summary>
        public void AddToPresentityDomainSet(PresentityDomain presentityDomain)
        {
            // A PresentityDomain added here becomes the required parent that PresentityBase rows
            // point to.
            base.AddObject("PresentityDomainSet", presentityDomain);
        }

        #endregion
    }

    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", Name="PacketExtension")]
    [Serializable()]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [KnownType(typeof(PacketExtensionEvent))]
    [KnownType(typeof(PacketExtensionUltimateEmoticons))]
    [KnownType(typeof(PacketExtensionTimeout))]
    [KnownType(typeof(PacketExtensionBroadcast))]
    [KnownType(typeof(PacketExtensionDelay))]
    public abstract partial class PacketExtension : EntityObject
    {
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PacketExtensionID
        {
            // The entity key of every PacketExtension subclass lives on this base type, so all of
            // them are keyed by this single integer.
            get
            {
                return _PacketExtensionID;
            }
            set
            {
                // ReportPropertyChanging must run before the field changes so the state manager
                // can record the original value. For a key property on an entity the context
                // already tracks, this call throws instead of letting the key change.
                this.ReportPropertyChanging("PacketExtensionID");
                // For a value type, SetValidValue returns the value unchanged; the call exists to
                // keep the same pattern as the nullable and string setters.
                this._PacketExtensionID = StructuralObject.SetValidValue(value);
                // ReportPropertyChanged marks the property as modified so that SaveChanges
                // includes it. The name passed here must be the exact model property name.
                this.ReportPropertyChanged("PacketExtensionID");
            }
        }
        /// <summary>
        /// Writing this backing field directly bypasses change tracking, so a change made only here
        /// is not saved by SaveChanges.
        /// </summary>
        private int _PacketExtensionID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PacketExtensionIDAttribute
        {
            get
            {
                return _PacketExtensionIDAttribute;
            }
            set
            {
                this.ReportPropertyChanging("PacketExtensionIDAttribute");
                // The second argument, true, lets this string be null. That makes
                // PacketExtensionIDAttribute optional, unlike the non-nullable strings on
                // PacketExtensionType.
                this._PacketExtensionIDAttribute = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("PacketExtensionIDAttribute");
            }
        }
        /// <summary>
        /// The field is null until it is set or loaded, because the subclass factories set only the
        /// integer key.
        /// </summary>
        private string _PacketExtensionIDAttribute;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_PacketExtensions_PacketExtensionTypes", "PacketExtensionTypes")]
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlIgnore()]
        [System.Xml.Serialization.SoapIgnore()]
        public PacketExtensionType PacketExtensionType
        {
            get
            {
                // The relationship name is fully qualified with the model namespace, and
                // "PacketExtensionTypes" is the target role. Since that end is ZeroOrOne, Value
                // may be null: either no type is assigned, or the related entity has not been
                // loaded into the context.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PacketExtensionType>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PacketExtensions_PacketExtensionTypes", "PacketExtensionTypes").Value;
            }
            // Assigning Value changes the relationship inside the context; assigning null removes
            // the link to the current type. The foreign key is updated when SaveChanges runs.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PacketExtensionType>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PacketExtensions_PacketExtensionTypes", "PacketExtensionTypes").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EntityReference<PacketExtensionType> PacketExtensionTypeReference
        {
            get
            {
                // The EntityReference returned here is the handle for loading the related type
                // explicitly, for example by calling Load, and for checking IsLoaded before
                // reading Value.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<PacketExtensionType>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PacketExtensions_PacketExtensionTypes", "PacketExtensionTypes");
            }
            set
            {
                // A null assignment is ignored. InitializeRelatedReference exists so that a
                // reference restored during serialization can be reattached, which is why this
                // property carries DataMember.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<PacketExtensionType>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PacketExtensions_PacketExtensionTypes", "PacketExtensionTypes", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_PacketExtensions_Packets", "Packets")]
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlIgnore()]
        [System.Xml.Serialization.SoapIgnore()]
        public Packet Packet
        {
            get
            {
                // Like PacketExtensionType, this end is ZeroOrOne, so an extension can exist
                // without a Packet and Value can be null.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Packet>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PacketExtensions_Packets", "Packets").Value;
            }
            // Setting Packet also makes this extension appear in that Packet's collection of
            // extensions inside the context, because both ends belong to the same
            // FK_PacketExtensions_Packets relationship.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Packet>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PacketExtensions_Packets", "Packets").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EntityReference<Packet> PacketReference
        {
            get
            {
                // Use this reference to load the owning Packet explicitly when Value returns null
                // only because the Packet has not been fetched yet.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Packet>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PacketExtensions_Packets", "Packets");
            }
            set
            {
                // Only a non-null reference is passed on, so assigning null leaves the current
                // relationship as it is.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Packet>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PacketExtensions_Packets", "Packets", value);
                }
            }
        }

        #endregion
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", Name="PacketExtensionBroadcast")]
    [Serializable()]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public partial class PacketExtensionBroadcast : PacketExtension
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new PacketExtensionBroadcast object.
        /// </summary>
        /// <param name="packetExtensionID">Initial value of the PacketExtensionID property.</param>
        public static PacketExtensionBroadcast CreatePacketExtensionBroadcast(int packetExtensionID)
        {
            // Because PacketExtension is abstract, a factory method like this one or a public
            // constructor is how a concrete extension gets created.
            PacketExtensionBroadcast packetExtensionBroadcast = new PacketExtensionBroadcast();
            // Only the key is set here. Every other property of the broadcast extension stays null
            // until it is assigned, which is allowed because all of them are nullable.
            packetExtensionBroadcast.PacketExtensionID = packetExtensionID;
            // The object is returned untracked; it is saved only after it is passed to
            // AddToPacketExtensionSet.
            return packetExtensionBroadcast;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TemplateNodeID
        {
            get
            {
                return _TemplateNodeID;
            }
            set
            {
                this.ReportPropertyChanging("TemplateNodeID");
                // Passing true permits null, so a broadcast extension may have no template node
                // ID.
                this._TemplateNodeID = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("TemplateNodeID");
            }
        }
        private string _TemplateNodeID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TemplateItemID
        {
            get
            {
                return _TemplateItemID;
            }
            set
            {
                this.ReportPropertyChanging("TemplateItemID");
                this._TemplateItemID = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("TemplateItemID");
            }
        }
        private string _TemplateItemID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TemplateName
        {
            get
            {
                return _TemplateName;
            }
            set
            {
                this.ReportPropertyChanging("TemplateName");
                this._TemplateName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("TemplateName");
            }
        }
        private string _TemplateName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ClassificationNodeID
        {
            get
            {
                return _ClassificationNodeID;
            }
            set
            {
                this.ReportPropertyChanging("ClassificationNodeID");
                // ClassificationNodeID is a nullable string, stored as given with no format
                // checks.
                this._ClassificationNodeID = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("ClassificationNodeID");
            }
        }
        private string _ClassificationNodeID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<bool> TimeoutEnabled
        {
            get
            {
                return _TimeoutEnabled;
            }
            set
            {
                this.ReportPropertyChanging("TimeoutEnabled");
                // Nullable<bool> has three states: true, false, and null for not set. Code reading
                // this property has to handle the null case separately from false.
                this._TimeoutEnabled = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("TimeoutEnabled");
            }
        }
        private Nullable<bool> _TimeoutEnabled;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<int> TimeoutValue
        {
            get
            {
                return _TimeoutValue;
            }
            set
            {
                this.ReportPropertyChanging("TimeoutValue");
                // On this class TimeoutValue is a Nullable<int>, while PacketExtensionTimeout
                // declares its own TimeoutValue as a string. The two properties are separate
                // members on separate subclasses, so code that handles both types must read them
                // differently.
                this._TimeoutValue = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("TimeoutValue");
            }
        }
        private Nullable<int> _TimeoutValue;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<bool> RequestReceipt
        {
            get
            {
                return _RequestReceipt;
            }
            set
            {
                this.ReportPropertyChanging("RequestReceipt");
                // RequestReceipt, AutoConfirm, Silent, Test, CancelationRequest and Confirmation
                // all follow the same nullable-bool pattern, with null stored as a database null.
                this._RequestReceipt = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("RequestReceipt");
            }
        }
        private Nullable<bool> _RequestReceipt;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<bool> AutoConfirm
        {
            get
            {
                return _AutoConfirm;
            }
            set
            {
                this.ReportPropertyChanging("AutoConfirm");
                this._AutoConfirm = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("AutoConfirm");
            }
        }
        private Nullable<bool> _AutoConfirm;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<bool> Silent
        {
            get
            {
                return _Silent;
            }
            set
            {
                this.ReportPropertyChanging("Silent");
                this._Silent = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Silent");
            }
        }
        private Nullable<bool> _Silent;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<bool> Test
        {
            get
            {
                return _Test;
            }
            set
            {
                this.ReportPropertyChanging("Test");
                this._Test = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Test");
            }
        }
        private Nullable<bool> _Test;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<bool> CancelationRequest
        {
            get
            {
                return _CancelationRequest;
            }
            set
            {
                this.ReportPropertyChanging("CancelationRequest");
                // The string passed to both Report calls must match the property name
                // CancelationRequest exactly, spelling included. A different string would make the
                // change-tracking calls fail.
                this._CancelationRequest = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("CancelationRequest");
            }
        }
        private Nullable<bool> _CancelationRequest;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<bool> Confirmation
        {
            get
            {
                return _Confirmation;
            }
            set
            {
                this.ReportPropertyChanging("Confirmation");
                this._Confirmation = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Confirmation");
            }
        }
        private Nullable<bool> _Confirmation;

        #endregion

    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", Name="PacketExtensionDelay")]
    [Serializable()]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public partial class PacketExtensionDelay : PacketExtension
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new PacketExtensionDelay object.
        /// </summary>
        /// <param name="packetExtensionID">Initial value of the PacketExtensionID property.</param>
        public static PacketExtensionDelay CreatePacketExtensionDelay(int packetExtensionID)
        {
            PacketExtensionDelay packetExtensionDelay = new PacketExtensionDelay();
            // The delay extension is created with only its key; Stamp, FromAddress, Priority and
            // Reason all begin as null.
            packetExtensionDelay.PacketExtensionID = packetExtensionID;
            return packetExtensionDelay;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<System.DateTime> Stamp
        {
            get
            {
                return _Stamp;
            }
            set
            {
                this.ReportPropertyChanging("Stamp");
                // Stamp is a Nullable<DateTime>, so a delay with no timestamp is stored as null
                // rather than as a default date.
                this._Stamp = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Stamp");
            }
        }
        private Nullable<System.DateTime> _Stamp;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FromAddress
        {
            get
            {
                return _FromAddress;
            }
            set
            {
                this.ReportPropertyChanging("FromAddress");
                // FromAddress is stored as a free-form string, with null allowed through the
                // second argument.
                this._FromAddress = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("FromAddress");
            }
        }
        private string _FromAddress;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<int> Priority
        {
            get
            {
                return _Priority;
            }
            set
            {
                this.ReportPropertyChanging("Priority");
                // Priority is an optional integer; null and zero are different stored values.
                this._Priority = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Priority");
            }
        }
        private Nullable<int> _Priority;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Reason
        {
            get
            {
                return _Reason;
            }
            set
            {
                this.ReportPropertyChanging("Reason");
                // Reason is an optional string and accepts null.
                this._Reason = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Reason");
            }
        }
        private string _Reason;

        #endregion

    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", Name="PacketExtensionEvent")]
    [Serializable()]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public partial class PacketExtensionEvent : PacketExtension
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new PacketExtensionEvent object.
        /// </summary>
        /// <param name="packetExtensionID">Initial value of the PacketExtensionID property.</param>
        public static PacketExtensionEvent CreatePacketExtensionEvent(int packetExtensionID)
        {
            PacketExtensionEvent packetExtensionEvent = new PacketExtensionEvent();
            // An event extension is created with only its key set; Composing and Offline stay null
            // until they are assigned.
            packetExtensionEvent.PacketExtensionID = packetExtensionID;
            return packetExtensionEvent;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<bool> Composing
        {
            get
            {
                return _Composing;
            }
            set
            {
                this.ReportPropertyChanging("Composing");
                // Composing is tri-state like the other nullable flags, so null means the value
                // was never set.
                this._Composing = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Composing");
            }
        }
        private Nullable<bool> _Composing;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<bool> Offline
        {
            get
            {
                return _Offline;
            }
            set
            {
                this.ReportPropertyChanging("Offline");
                // Offline follows the same change-tracking sequence: report changing, store,
                // report changed.
                this._Offline = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Offline");
            }
        }
        private Nullable<bool> _Offline;

        #endregion

    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", Name="PacketExtensionTimeout")]
    [Serializable()]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public partial class PacketExtensionTimeout : PacketExtension
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new PacketExtensionTimeout object.
        /// </summary>
        /// <param name="packetExtensionID">Initial value of the PacketExtensionID property.</param>
        public static PacketExtensionTimeout CreatePacketExtensionTimeout(int packetExtensionID)
        {
            PacketExtensionTimeout packetExtensionTimeout = new PacketExtensionTimeout();
            // Only the inherited key is set; both timeout properties on this subclass start as
            // null.
            packetExtensionTimeout.PacketExtensionID = packetExtensionID;
            return packetExtensionTimeout;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TimeoutValue
        {
            get
            {
                return _TimeoutValue;
            }
            set
            {
                this.ReportPropertyChanging("TimeoutValue");
                // Here TimeoutValue is a string that accepts null, unlike the integer property of
                // the same name on PacketExtensionBroadcast.
                this._TimeoutValue = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("TimeoutValue");
            }
        }
        private string _TimeoutValue;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<bool> TimeoutEnabled
        {
            get
            {
                return _TimeoutEnabled;
            }
            set
            {
                this.ReportPropertyChanging("TimeoutEnabled");
                // TimeoutEnabled on this class is a separate member from the property of the same
                // name on PacketExtensionBroadcast, even though both have the same type.
                this._TimeoutEnabled = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("TimeoutEnabled");
            }
        }
        private Nullable<bool> _TimeoutEnabled;

        #endregion

    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", Name="PacketExtensionType")]
    [Serializable()]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public partial class PacketExtensionType : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new PacketExtensionType object.
        /// </summary>
        /// <param name="packetExtensionTypeID">Initial value of the PacketExtensionTypeID property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        /// <param name="xmlns">Initial value of the xmlns property.</param>
        public static PacketExtensionType CreatePacketExtensionType(int packetExtensionTypeID, string name, string xmlns)
        {
            // Unlike the extension factories, this one takes every non-nullable property. That way
            // a newly created type already satisfies the null checks enforced by the Name and
            // xmlns setters.
            PacketExtensionType packetExtensionType = new PacketExtensionType();
            packetExtensionType.PacketExtensionTypeID = packetExtensionTypeID;
            // Passing a null name makes SetValidValue in the Name setter throw a
            // ConstraintException, so the factory fails before any object is returned.
            packetExtensionType.Name = name;
            // The same null rule applies to xmlns; TypeName and TypeNamespace are left null
            // because they are optional.
            packetExtensionType.xmlns = xmlns;
            return packetExtensionType;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PacketExtensionTypeID
        {
            get
            {
                return _PacketExtensionTypeID;
            }
            set
            {
                // This is the entity key of PacketExtensionType. After the entity is attached to a
                // context, attempting to change it through this setter throws.
                this.ReportPropertyChanging("PacketExtensionTypeID");
                this._PacketExtensionTypeID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("PacketExtensionTypeID");
            }
        }
        private int _PacketExtensionTypeID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(IsNullable=false)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                this.ReportPropertyChanging("Name");
                // The false argument makes null invalid. Assigning null throws a
                // ConstraintException, and because ReportPropertyChanging has already run at that
                // point, the field keeps its old value.
                this._Name = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }
        private string _Name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(IsNullable=false)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string xmlns
        {
            get
            {
                return _xmlns;
            }
            set
            {
                this.ReportPropertyChanging("xmlns");
                // xmlns is required on every type. The property keeps its lower-case name because
                // it is the exact model property name that the Report calls rely on.
                this._xmlns = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("xmlns");
            }
        }
        private string _xmlns;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TypeName
        {
            get
            {
                return _TypeName;
            }
            set
            {
                this.ReportPropertyChanging("TypeName");
                // TypeName is optional and accepts null.
                this._TypeName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("TypeName");
            }
        }
        private string _TypeName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TypeNamespace
        {
            get
            {
                return _TypeNamespace;
            }
            set
            {
                this.ReportPropertyChanging("TypeNamespace");
                // TypeNamespace is optional as well, with null allowed by the true argument.
                this._TypeNamespace = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("TypeNamespace");
            }
        }
        private string _TypeNamespace;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels", "FK_PacketExtensions_PacketExtensionTypes", "PacketExtensions")]
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlIgnore()]
        [System.Xml.Serialization.SoapIgnore()]
        public EntityCollection<PacketExtension> PacketExtensions
        {
            get
            {
                // This is the many end of FK_PacketExtensions_PacketExtensionTypes. The collection
                // holds only the extensions that have been loaded or attached to this context, and
                // can be empty until Load is called on it.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<PacketExtension>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PacketExtensions_PacketExtensionTypes", "PacketExtensions");
            }
            set
            {
                // A null collection is ignored; a non-null one is attached through
                // InitializeRelatedCollection, which lets a deserialized collection be connected
                // again.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<PacketExtension>("Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.FK_PacketExtensions_PacketExtensionTypes", "PacketExtensions", value);
                }
            }
        }

        #endregion
    }

    #endregion
    
}
