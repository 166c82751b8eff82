namespace Raldatro.DrareTro.Server.ServerCore.Security.AD
{
    using System;
    using System.Net.Sockets;
	using System.IO;
	using Raldatro.Trace;
	using Raldatro.DrareTro.Base;
	using System.DirectoryServices;
                
    [TraceableAttribute(Trace.TraceLevel.Verbose)]
    public class DirectoryEntryObjectPool : ObjectPoolBase
	{
        #region Object Construction
        public DirectoryEntryObjectPool(System.String domainName)
        {
            _domainName = domainName;
            // Initialize is called with the arguments 0, 1 and false.
            Initialize(0, 1, false);
        }
        #endregion

        #region ObjectPoolBase Members
        protected override Object GetObjectInstance()
        {
            return BindRootEntry();
        }
		#endregion

		/// <summary>
		/// Each checked-out entry is validated before it is handed out, so a stale pooled entry is
		/// refreshed or rebound.
		/// </summary>
		public DirectoryEntry CheckOut()
		{
			DirectoryEntry entry = (DirectoryEntry) CheckOutObject();
			return ValidateEntry(entry);
		}

		public void CheckIn(DirectoryEntry entry)
		{
			CheckInObject(entry);
		}

		private DirectoryEntry ValidateEntry(DirectoryEntry entry)
		{

			try
			{
				if(entry == null)
				{
					entry = BindRootEntry();
				}
				else
				{
					// RefreshCache contacts the directory, so an entry that has gone stale throws
					// here and is then rebound below.
					entry.RefreshCache();
				}

			}
			catch(Exception e)
			{
				//The entry exists, but something went wrong when trying to access it
				if (WTrace.TraceEnabled)
					WTrace.TraceWarning("LDAP Binding", _myType, "Error retrieving root entry information.  Attempting to rebind.  {0}", e);

				try
				{
					//Maybe a forced tombstone, dispose and re-create?
					try{entry.Dispose();}catch{}
					entry = BindRootEntry();
				}
				catch(Exception e2)
				{
					if (WTrace.TraceEnabled)
						WTrace.TraceError("LDAP Binding", _myType, "Fatal error binding to root entry. {0}", e2);

					//No way to recover from this - object would be bad every time.
					throw;
				}
			}

			return entry;
		}

		private DirectoryEntry BindRootEntry()
		{
			DirectoryEntry entry = null;
			string rootEntry = "LDAP://" + _domainName;

			entry = new DirectoryEntry(rootEntry);
			string path = entry.Path;

			if (WTrace.TraceEnabled)
				WTrace.TraceVerbose ("LDAP Binding", _myType, "Root entry bound at {0}", path);
			
			// This forces a real bind now, so bad credentials or an unreachable domain fail at
			// creation time rather than on first use.
			entry.RefreshCache();

			return entry;
		}


		#region Static Private Data
        private static Type _myType = typeof(DirectoryEntryObjectPool);//for use with trace
		/// <summary>
		/// The field is per instance, so each pool binds its entries to the domain it was
		/// constructed with.
		/// </summary>
		private String _domainName;//domain binding for multiple thread connection
        #endregion
	}
}
