using System;
using Raldatro.DrareTro.Administration.Policies;

namespace Raldatro.DrareTro.Server.ServerCore.Security.Policies
{
    /// <summary>
    /// Attribute used by the <see cref="PolicyLoader"/> to obtain the metadata private to a security policy only. 
    /// This metadata is required by the <see cref="SecurityManager"/> to find all available Policies and send them 
    /// to the administrative tool.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class PolicyAttribute : Attribute
    {
        #region Fields

        private readonly PolicyTypes _policyType;
        /// <summary>
        /// These initializers never survive construction, since both constructors assign every
        /// field; a null argument is stored as null, not as an empty string.
        /// </summary>
        private readonly string _name = string.Empty;
        private readonly string _displayName = string.Empty;
        private readonly string _description = string.Empty;
        private readonly bool _allowByDefault = true;

        #endregion

        #region Constructors

        /// <summary>
        /// Default CTOR
        /// </summary>
        public PolicyAttribute(string name, string displayName, string description, bool allowByDefault)
        {
            // Arguments are stored unchecked: the loader sees null or duplicate names exactly as
            // written, since AllowMultiple lets one assembly declare several policies.
            _name = name;
            _displayName = displayName;
            _description = description;
            _allowByDefault = allowByDefault;
            // The four-argument form leaves the kind at the enum's zero value; the typed
            // constructor runs this body first and then overwrites it, so the kind is assigned
            // exactly once per constructor path.
            _policyType = default(PolicyTypes);
        }

        /// <summary>
        /// Typed Ctor
        /// </summary>
        public PolicyAttribute(string name, string displayName, string description, bool allowByDefault, PolicyTypes typeOfPolicy)
            : this(name, displayName, description, allowByDefault)
        {
            // Runs after the chained constructor, so this value replaces the default set there.
            _policyType = typeOfPolicy;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Name private to this policy
        /// </summary>
        public string Name { get { return _name; } }

        /// <summary>
        /// Description of this policy shown at admin level 
        /// </summary>
        public string Description { get { return _description; } }

        /// <summary>
        /// Whether or not this policy is active by default on install/upgrade etc
        /// </summary>
        public bool AllowByDefault { get { return _allowByDefault; } }

        /// <summary>
        /// Name to be displayed to output user.
        /// </summary>
        public string DisplayName { get { return _displayName; } }

        /// <summary>
        /// Specific type of policy by using enumeration.
        /// </summary>
        public PolicyTypes PolicyType { get { return _policyType; } }

        #endregion
    }
}
