namespace Raldatro.DrareTro.Server.ServerCore.Security
{
    using Raldatro.Caching;

    /// <summary>
    /// A cache item object to hold a particular Role/Group's Users.
    /// </summary>
    public class RoleUsers : CacheItemBase
    {
        /// <summary>
        /// Gets Users in the Role/Group.
        /// </summary>
        public Users Users { get; protected set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleUsers"/> class.
        /// </summary>
        public RoleUsers()
        {
            // Starts with an empty list so callers can read Users without a null check.
            Users = new Users();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleUsers"/> class.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        public RoleUsers(string roleId)
            : base(roleId)
        {
            // Starts empty as well; members for roleId are added afterwards.
            Users = new Users();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleUsers"/> class.
        /// </summary>
        /// <param name="roleId">The role id.</param>
        /// <param name="users">The users.</param>
        public RoleUsers(string roleId, Users users)
            : base(roleId)
        {
            // The given list is stored without a null check, so Users is null when null is passed,
            // unlike the other two constructors.
            Users = users;
        }
    }
}
