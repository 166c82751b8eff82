/*
 * Collection of Role objects built on CollectionBase, raising RoleAdded from the public Add and
 * RoleRemoved from Remove. The constructors that fill it from server data add through the internal
 * overload with events suppressed. Lookups by name scan the list and return the first match.
 */
using System;
using System.Collections;
using Raldatro.DrareTro.Core;

namespace Raldatro.DrareTro.Administration.Roles
{
    public class Roles : CollectionBase
    {

        public Roles()
        {
        }

        /// <summary>
        /// The roles the user belongs to, as the server lists them.
        /// </summary>
        public Roles(Users.User user, Users.UserFactory userFactory)
        {
            // Only the first table's RoleTypeName column is read; Convert.ToString turns a DBNull
            // value into an empty string.
            System.Data.DataSet ds = userFactory.GetUserRoles(user.JabberID);
            if (ds != null && ds.Tables.Count > 0)
                foreach (System.Data.DataRow row in ds.Tables[0].Rows)
                    this.Add(new Role(null, System.Convert.ToString(row["RoleTypeName"]), null), true);
        }

        /// <summary>
        /// One role per row of the named table of a command's result.
        /// </summary>
        public Roles(ConnectedAdminBase factory, System.Data.DataSet ds, string tableName, string command, string nameColumn, Base.JabberID nodeAddress)
        {
            // A table without rows does not come through in the command's result.
            if (ds != null && ds.Tables.Contains(tableName))
                foreach (System.Data.DataRow row in ds.Tables[tableName].Rows)
                    this.Add(new Role(row), true);
        }

        public delegate void RoleAddedEventHandler(Role r);
        public event RoleAddedEventHandler RoleAdded;

        public delegate void RoleRemovedEventHandler(Role r);
        public event RoleRemovedEventHandler RoleRemoved;


        public void Add(Role r)
        {
            this.Add(r, false);
        }
        internal void Add(Role r, Boolean dontRaiseEvent)
        {
            // No duplicate check is made: the same name can be added twice, and Item then returns
            // the earlier one.
            base.InnerList.Add(r);
            if(!dontRaiseEvent && this.RoleAdded != null) this.RoleAdded(r);

        }

        public void Remove(Role r)
        {
            // RoleRemoved fires even when r was not in the list.
            base.InnerList.Remove(r);
            if (this.RoleRemoved != null) this.RoleRemoved(r);
        }


        public Role Item(String roleName)
        {
            IEnumerator enu = base.InnerList.GetEnumerator();
            while (enu.MoveNext())
			{
                Role r = (Role)enu.Current;
                // Ordinal, case-sensitive comparison: "Admin" does not match "admin".
                if (r.Name==roleName)
                {
                    return r;
                }
            }
            return null;
        }

        public Boolean Contains(String roleName)
        {
            return (this.Item(roleName) != null);
        }

        /// <summary>
        /// Matches by name, so a different Role object with the same name counts as contained; a
        /// null role throws here.
        /// </summary>
        public Boolean Contains(Role role)
        {
            return (this.Item(role.Name) != null);
        }
    }
}
