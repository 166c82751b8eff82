/*
 * Base class for negotiable stream features. Each feature carries a name, a friendly name, a
 * priority, required and remote-support flags, and lists of dependency and exclusion names that
 * IsAvailable tests against the names already applied. Subclasses provide ContainedInFeatures,
 * LoadFromFeatures and XMLSkeleton. Persistence runs through the skeleton: GetXMLAsDomDocument
 * fills a fresh skeleton via GetProperties, and LoadXML hands a document to SetProperties. Both
 * property methods act only in Clone mode and do nothing otherwise, so base state is copied only
 * inside Clone, which switches modes around the round trip. CompareTo orders features by priority
 * alone.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Reflection;

using Raldatro.DrareTro.Core.Stream;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.SASL;

namespace Raldatro.DrareTro.Core.Stream
{
    /// <summary>
    /// A base class for a stream feature. To create your own type of stream feature extend this class and provide implementation of the abstract functions. Overide the GetProperties and SetProperties method in order to persist your class during serialization (this should be done if your class extends any functionality beyond the base class) 
    /// </summary>
    public abstract class StreamFeature :
        ICloneable,
        IComparable<StreamFeature>,
        IPersistable
    {
        /// <summary>
        /// Returns the name of the specified stream feature.
        /// </summary>
        /// <param name="feature"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">if the type is not a StreamFeature</exception>
        public static string GetName( System.Type feature )
        {
            // The instance is created before the type check. A type with no public parameterless
            // constructor, or an abstract type, throws from Activator instead of raising the
            // ArgumentException below.
            Object instance = Activator.CreateInstance( feature );
            if (! (instance is StreamFeature ) )
            {
                throw new ArgumentException( "The type specified is not a StreamFeature." );
            }

            return ( (StreamFeature) instance ).Name;
        }

        #region Public Abstract Members

        public abstract Boolean ContainedInFeatures(StreamFeaturesResponse streamFeatures);
        public abstract void LoadFromFeatures(StreamFeaturesResponse streamFeatures);
        public abstract System.Xml.XmlDocument XMLSkeleton { get;}

        #endregion


        #region Constructors

        public StreamFeature(Boolean newStreamRequiredAfterFeature, string featureName, string featureFriendlyName)
        {
            _name = string.Empty;
            _friendlyName = string.Empty;
            _dependencies = new List<string>();
            _exclusions = new List<string>();
            _myType = GetType();
            _name = featureName;
            _friendlyName = featureFriendlyName;
            _newStreamRequiredAfterFeature = newStreamRequiredAfterFeature;
        }

        public StreamFeature( Boolean newStreamRequiredAfterFeature, string featureName, string featureFriendlyName, string[] deps)
        {
            _name = string.Empty;
            _friendlyName = string.Empty;
            _dependencies = new List<string>();
            _exclusions = new List<string>();
            _myType = GetType();
            _name = featureName;
            _friendlyName = featureFriendlyName;
            _newStreamRequiredAfterFeature = newStreamRequiredAfterFeature;
            if( deps != null && deps.Length > 0 )
            {
                _dependencies.AddRange( deps );
            }
        }
        /// <summary>
        /// Null or empty arrays leave the lists empty. Otherwise AddRange copies the elements, so
        /// later changes to the caller's arrays do not reach this feature.
        /// </summary>
        public StreamFeature( Boolean newStreamRequiredAfterFeature, string featureName, string featureFriendlyName, string[] deps, string[] excs )
        {
            _name = string.Empty;
            _friendlyName = string.Empty;
            _dependencies = new List<string>();
            _exclusions = new List<string>();
            _myType = GetType();
            _name = featureName;
            _friendlyName = featureFriendlyName;
            _newStreamRequiredAfterFeature = newStreamRequiredAfterFeature;
            if( deps != null && deps.Length > 0 )
            {
                _dependencies.AddRange( deps );
            }
            if( excs != null && excs.Length > 0 )
            {
                _exclusions.AddRange( excs );
            }
        }

        #endregion

        #region Public Members

        #region ICloneable Members

        /// <summary>
        /// Copies state by serializing through XMLSkeleton. Both instances are switched to Clone
        /// mode so GetProperties and SetProperties write and read the internal attribute element,
        /// then both are reset to Packet. If the round trip throws, both stay in Clone mode. A
        /// shared feature is cloned by one thread at a time, since the mode is its own state.
        /// </summary>
        public object Clone()
        {
            lock (this)
            {
                // CreateInstance uses the runtime type, so the copy is the same subclass and needs
                // a public parameterless constructor.
                StreamFeature o = this.CreateInstance();
                o._persistableMode = PersistableModeEnum.Clone;
                _persistableMode = PersistableModeEnum.Clone;

                // Both objects must already be in Clone mode here. GetXMLAsDomDocument writes the
                // base attributes only in Clone mode, and o.SetProperties reads them only in Clone
                // mode. SetProperties also reloads the written mode, Clone, so o remains in Clone
                // until reset below.
                o.LoadXML(GetXMLAsDomDocument());
                // OnClone runs after the base state is loaded, while both objects are still in
                // Clone mode, so an override sees the copied base values.
                OnClone(o);

                o._persistableMode = PersistableModeEnum.Packet;
                _persistableMode = PersistableModeEnum.Packet;

                return o;
            }
        }

        #endregion

        #region IComparable<StreamFeature> Members

        public int CompareTo(StreamFeature other)
        {
            System.Collections.Comparer c = new System.Collections.Comparer(System.Globalization.CultureInfo.InvariantCulture);
            // The two ints are compared, so lower priorities sort first. For example, priority 1
            // against 5 gives a negative result. A null other throws NullReferenceException.
            return c.Compare(_priority, other._priority );
        }

        #endregion

        #region IPersistable Members

        public virtual void GetProperties(System.Xml.XmlNode Properties)
        {
            if (_persistableMode == PersistableModeEnum.Clone)
            {
                // The skeleton's first child is taken as the feature element. If the first child
                // is not an element, such as an XML declaration, the cast throws
                // InvalidCastException.
                XmlElement root = (XmlElement)Properties.FirstChild;

                XmlElement classNode = null;
                // An existing attribute node is reused; otherwise a new one is appended under the
                // feature element.
                classNode = root[SERIALIZATION_NODE_NAME];
                if (classNode == null)
                {
                    classNode = root.OwnerDocument.CreateElement(SERIALIZATION_NODE_NAME);
                    root.AppendChild(classNode);
                }

                XMLNodeUtilities.SetAttribute(classNode, "SupportedAtRemoteEndpoint", _supportedAtRemoteEndpoint.ToString() );
                XMLNodeUtilities.SetAttribute(classNode, "Priority", _priority.ToString() );
                XMLNodeUtilities.SetAttribute(classNode, "Name", _name );
                XMLNodeUtilities.SetAttribute(classNode, "FriendlyName", _friendlyName );
                XMLNodeUtilities.SetAttribute(classNode, "Required", _required.ToString() );
                // This branch runs only in Clone mode, so the value written here is always Clone.
                XMLNodeUtilities.SetAttribute(classNode, "PersistableMode", EnumHelper.PersistableModeEnumToString(_persistableMode) );
                
                // Each dependency and exclusion becomes its own dep or exc child holding the name
                // as text, in list order. SetProperties reads these back.
                foreach (string dep in _dependencies)
                {
                    XmlElement depNode = classNode.OwnerDocument.CreateElement("dep");
                    depNode.InnerText = dep;
                    classNode.AppendChild(depNode);
                }
                foreach (string exc in _exclusions)
                {
                    XmlElement excNode = classNode.OwnerDocument.CreateElement("exc");
                    excNode.InnerText = exc;
                    classNode.AppendChild(excNode);
                }
            }
        }

        public string GetXML()
        {
            return GetXMLAsDomDocument().OuterXml;
        }

        #endregion

        #region Miscellaneous Object Methods

        /// <summary>
        /// Retreives a new instance of the class using reflection
        /// </summary>
        /// <returns>A new instance of the object.</returns>
        public StreamFeature CreateInstance()
        {
			// Requires a public parameterless constructor on the runtime type. Any state set by
			// the constructor is the new object's only state until loaded.
			return (StreamFeature)Activator.CreateInstance( this.GetType() );
        }

		public System.Xml.XmlDocument GetXMLAsDomDocument()
		{
			// The skeleton is read once per call and then filled. With a skeleton that returns a
			// new document, as NonSASLAuthStreamFeature's does, repeated calls never share nodes.
			XmlDocument doc = this.XMLSkeleton;
			this.GetProperties( doc );

			return doc;
		}

        public virtual void SetProperties(System.Xml.XmlNode Properties)
        {
            if (_persistableMode == PersistableModeEnum.Clone)
            {
                // The document's first child must be an element, as in GetProperties, or the cast
                // throws.
                XmlElement root = (XmlElement)Properties.FirstChild;
                XmlElement classNode = root[SERIALIZATION_NODE_NAME];
                // A missing attribute element is created so the reads below still have a node to
                // query.
                if (classNode == null)
                {
                    classNode = root.OwnerDocument.CreateElement(SERIALIZATION_NODE_NAME);
                    root.AppendChild(classNode);
                }
                _supportedAtRemoteEndpoint = XMLNodeUtilities.GetBooleanAttribute(classNode, "SupportedAtRemoteEndpoint");
                _priority = XMLNodeUtilities.GetIntegerAttribute(classNode, "Priority");
                _name = classNode.GetAttribute("Name");
                _friendlyName = classNode.GetAttribute("FriendlyName");
                _required = XMLNodeUtilities.GetBooleanAttribute(classNode, "Required");
                // The mode comes from the document. After a clone round trip this is Clone, and
                // Clone itself resets it to Packet afterwards.
                _persistableMode = EnumHelper.StringToPersistableModeEnum(classNode.GetAttribute("PersistableMode"));
                // Clearing first makes loading replace, not append to, whatever the constructor
                // put in the lists.
                _dependencies.Clear();
                _exclusions.Clear();
                // GetElementsByTagName searches all descendants of the attribute element, not only
                // its direct children.
                foreach (XmlElement depElement in classNode.GetElementsByTagName("dep"))
                {
                    _dependencies.Add(depElement.InnerText);
                }
                foreach (XmlElement excElement in classNode.GetElementsByTagName("exc"))
                {
                    _exclusions.Add(excElement.InnerText);
                }
            }
        }
        #endregion

        /// <summary>
        /// Compares the dependencies, exclusions and the appliedFeatures by name and not the StreamFeaturePriority.
        /// </summary>
        /// <param name="appliedFeatures"></param>
        /// <returns></returns>
        public virtual Boolean IsAvailable(ReadOnlyCollection<string> appliedFeatures)
        {
            // Example: deps {"A"}, no exclusions, name "B". Applied {"A"} gives true. Applied {}
            // gives false because A is missing. Applied {"A","B"} gives false because this feature
            // is already applied.
            if (_dependencies.Count > 0)
            {
                foreach (string s in _dependencies)
                {
                    if (!appliedFeatures.Contains(s))
                    {
                        return false;
                    }
                }
            }
            // Any applied name found in the exclusions rejects the feature. String matching is
            // exact and case-sensitive.
            if (_exclusions.Count > 0)
            {
                foreach (string s in appliedFeatures)
                {
                    if (_exclusions.Contains(s))
                    {
                        return false;
                    }
                }
            }
            // A feature whose own name is already applied is never offered again.
            if (appliedFeatures.Contains(_name))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads state only when the mode is Clone; in Packet mode the base SetProperties reads
        /// nothing.
        /// </summary>
        public void LoadXML(XmlDocument xmlDoc)
        {
            SetProperties(xmlDoc);
        }
        #endregion

        #region Public Properties

        public int Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }

		public bool Required
		{
			get { return _required; }
			set { _required = value; }
		}

		public bool NewStreamRequiredAfterFeature
		{
			get { return _newStreamRequiredAfterFeature; }
			set { _newStreamRequiredAfterFeature = value; }
		}

		/// <summary>
		/// This is the switch that decides whether GetProperties and SetProperties write or read
		/// anything.
		/// </summary>
		public PersistableModeEnum PersistanceMode
		{
			get { return _persistableMode; }
			set { _persistableMode = value; }
		}

		public string Name
		{
			get { return _name; }
		}

		public string FriendlyName
		{
			get { return _friendlyName; }
		}

		public bool SupportedAtRemoteEndpoint
		{
			get { return _supportedAtRemoteEndpoint; }
		}

        /// <summary>
        /// The Collection wraps the internal list rather than copying it, so adds and removes
        /// through it change this feature's dependencies.
        /// </summary>
        public Collection<string> Dependencies
        {
            get { return new Collection<string>( _dependencies ); }
        }

        /// <summary>
        /// Wraps the internal list in the same way as Dependencies, so changes made through it
        /// change the exclusions IsAvailable uses.
        /// </summary>
        public Collection<string> Exclusions
        {
            get { return new Collection<string>( _exclusions ); }
        }

		#endregion

        #region Protected Members

        /// <summary>
        /// Hook for subclasses to copy extra state into the clone. The base does nothing.
        /// </summary>
        protected virtual void OnClone(StreamFeature newInstance)
        {
        }
        #endregion

        #region Protected Variables

        /// <summary>
        /// Only Clone enables the base GetProperties and SetProperties. Clone and LoadFromFeatures
        /// overrides set this field.
        /// </summary>
        protected PersistableModeEnum _persistableMode;

        protected Boolean _required;
        protected Boolean _supportedAtRemoteEndpoint;
        /// <summary>
        /// Compared by CompareTo, and persisted as an integer attribute during cloning.
        /// </summary>
        protected int _priority;
        protected List<string> _dependencies;
		protected List<string> _exclusions;

        protected System.Type _myType;

        protected string _name;
        protected string _friendlyName;
		/// <summary>
		/// This value is not written by GetProperties. A clone keeps whatever its parameterless
		/// constructor sets, not this instance's value.
		/// </summary>
		private bool _newStreamRequiredAfterFeature;

        const string SERIALIZATION_NODE_NAME = "InternalStreamFeatureAttributes";
		#endregion
	}
}
