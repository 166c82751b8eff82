namespace Raldatro.Net.Security
{
	/// <summary>
	/// Represents the action a filter should take when a (non)wildcard match is found.
	/// </summary>	
	public enum FilterAction
	{
		/// <summary>
		/// Equivalent to none.
		/// </summary>
		None		= 0,

		/// <summary>
		/// If filter matches, connection is allowed.
		/// </summary>
		Allow		= 1,

		/// <summary>
		/// If filter matches, connection is dropped.
		/// </summary>
		Deny		= 2,

		Off			= None,

		AllowList	= Allow,

		Reject		= Deny
	}
}
