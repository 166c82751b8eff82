using System.Collections.Generic;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.IQ.Roster;

namespace Raldatro.DrareTro.Server.ServerCore.ManagedRosters
{
    /// <summary>
    /// Inherited from the RosterItem but handles Managed Rosters (Buddy Lists)
    /// </summary>
    public class ManagedRosterItem : RosterItem
    {
        public ManagedRosterItem()
            : base()
        { }

        /// <summary>
        /// The constructors only forward to RosterItem; this type adds nothing beyond cloning.
        /// </summary>
        public ManagedRosterItem(JabberID JID, string name, RosterItem.SubscriptionTypes subscription, string groupName)
            :
            base(JID, name, subscription, groupName)
        { }

        public ManagedRosterItem(JabberID JID, string name, string subscription, string ask, List<string> groups)
            :
            base(JID, name, subscription, ask, groups)
        { }

        #region CloneAs Methods
        /// <summary>
        /// Overriding the base clone keeps the copy's runtime type ManagedRosterItem when it is
        /// cloned through a RosterItem reference.
        /// </summary>
        public override RosterItem CloneAsRosterItem()
        {
            return this.CloneAsManagedRosterItem();
        }

        /// <summary>
        /// CloneAsManagedRosterItem
        /// Returns a copy of the ManagedRosterItem instance and not a reference to the existing instance
        /// </summary>
        /// <returns>ManagedRosterItem of the copied values</returns>
        public ManagedRosterItem CloneAsManagedRosterItem()
        {
            // Group names go into a new list so the copy and the source never share a Groups list.
            List<string> strBuffer = new List<string>();
            base.Groups.ForEach(delegate(string s)
            { strBuffer.Add(string.Copy(s)); });

            // Every string is copied, and the JID is cloned with CloneAsJID rather than shared;
            // string.Copy throws if Name, Subscription or Ask is null.
            return new ManagedRosterItem(
                base.JID.CloneAsJID(),
                string.Copy(base.Name),
                string.Copy(base.Subscription),
                string.Copy(base.Ask),
                strBuffer);
        }
        #endregion
    }
}
