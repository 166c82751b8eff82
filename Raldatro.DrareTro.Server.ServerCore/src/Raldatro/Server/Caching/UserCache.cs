namespace Raldatro.Server.Caching
{
	using Raldatro.Caching;
	using Raldatro.Trace;
	using Raldatro.DrareTro.Server.ServerCore.Security;

	
	/// <summary>
	/// User client caching.  This cache is used to cache Active Directory
	/// users that are not otherwise in the system.  It will also cache 
	/// locally registered users as well for better run-time performance.
	/// </summary>
	public class UserCache: CacheBase<User>
	{
		/// <summary>
		/// All behaviour comes from CacheBase&lt;User&gt;.
		/// </summary>
		public UserCache()
		{
		}
	}
}
