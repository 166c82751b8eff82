using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Raldatro.Win32.LanManager
{
	/// <summary>
	/// P/Invoke wrappers over the netapi32 group and user calls. Every buffer the API allocates is
	/// freed with NetApiBufferFree.
	/// </summary>
	public static class LanManagerWrapper
	{
		/// <summary>
		/// -1 lets the API allocate as much as needed, so one call returns every entry and no
		/// resume handle is used.
		/// </summary>
		private const int MAX_PREFERRED_LENGTH = -1;
		/// <summary>
		/// Makes NetUserGetLocalGroups also list local groups reached through global group
		/// membership.
		/// </summary>
		private const int LG_INCLUDE_INDIRECT = 1;

		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		private static extern int NetLocalGroupGetMembers(string servername, string localgroupname, int level, out IntPtr bufptr, int prefmaxlen, out int entriesread, out int totalentries, IntPtr resumehandle);

		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		private static extern int NetGroupGetUsers(string servername, string groupname, int level, out IntPtr bufptr, int prefmaxlen, out int entriesread, out int totalentries, IntPtr resumeHandle);

		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		private static extern int NetUserGetLocalGroups(string servername, string username, int level, int flags, out IntPtr bufptr, int prefmaxlen, out int entriesread, out int totalentries);

		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		private static extern int NetUserGetGroups(string servername, string username, int level, out IntPtr bufptr, int prefmaxlen, out int entriesread, out int totalentries);

		[DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
		private static extern int NetUserGetInfo(string servername, string username, int level, out IntPtr bufptr);

		[DllImport("netapi32.dll")]
		private static extern int NetApiBufferFree(IntPtr buffer);

		public static StringCollection GetMembersOfLocalGroup(string server, string groupName)
		{
			IntPtr buf; int read, total;
			// The API call is the first argument, so buf and read are set before they are passed
			// on. Level 3 gives DOMAIN\name. The part after the last backslash is kept, and a name
			// without a backslash is kept whole.
			StringCollection names = ReadNames(NetLocalGroupGetMembers(server, groupName, 3, out buf, MAX_PREFERRED_LENGTH, out read, out total, IntPtr.Zero), buf, read);
			StringCollection users = new StringCollection();
			foreach (string name in names)
			{
				users.Add(name.Substring(name.LastIndexOf('\\') + 1));
			}
			return users;
		}

		public static StringCollection GetMembersOfGroup(string server, string groupName)
		{
			IntPtr buf; int read, total;
			return ReadNames(NetGroupGetUsers(server, groupName, 0, out buf, MAX_PREFERRED_LENGTH, out read, out total, IntPtr.Zero), buf, read);
		}

		public static StringCollection GetUserLocalGroups(string server, string userName)
		{
			IntPtr buf; int read, total;
			return ReadNames(NetUserGetLocalGroups(server, userName, 0, LG_INCLUDE_INDIRECT, out buf, MAX_PREFERRED_LENGTH, out read, out total), buf, read);
		}

		public static StringCollection GetUserGroups(string server, string userName)
		{
			IntPtr buf; int read, total;
			return ReadNames(NetUserGetGroups(server, userName, 0, out buf, MAX_PREFERRED_LENGTH, out read, out total), buf, read);
		}

		public static string GetLocalUserDisplayName(string server, string userName)
		{
			return GetUserDisplayName(server, userName);
		}

		public static string GetUserDisplayName(string server, string userName)
		{
			IntPtr buf;
			if (NetUserGetInfo(server, userName, 10, out buf) != 0)
			{
				return null;
			}
			try
			{
				// USER_INFO_10 holds four string pointers: name, comment, user comment and full
				// name. The fourth pointer, at 3 * IntPtr.Size, is the full name.
				return Marshal.PtrToStringUni(Marshal.ReadIntPtr(buf, 3 * IntPtr.Size));
			}
			finally
			{
				NetApiBufferFree(buf);
			}
		}

		/// <summary>
		/// A nonzero status throws before buf is read. Each entry at these levels is one string
		/// pointer, so entry i sits at i * IntPtr.Size.
		/// </summary>
		private static StringCollection ReadNames(int result, IntPtr buf, int count)
		{
			if (result != 0)
			{
				throw new Win32Exception(result);
			}
			StringCollection names = new StringCollection();
			try
			{
				for (int i = 0; i < count; i++)
				{
					names.Add(Marshal.PtrToStringUni(Marshal.ReadIntPtr(buf, i * IntPtr.Size)));
				}
			}
			finally
			{
				if (buf != IntPtr.Zero) NetApiBufferFree(buf);
			}
			return names;
		}
	}
}
