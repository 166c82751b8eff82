using System;
using Raldatro.Trace;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Core;

namespace Raldatro.DrareTro.Server.AdministrationGateway.AdminTrace
{
	/// <summary>
	/// This class handles a close socket request for a user.  This will 
	/// make sure that the user trace sessions are cancelled properly.  This
	/// is registered as a delegate on the AdminGateway.  Because a user is 
	/// a consumer of administrative services that involve streaming back 
	/// the administrative trace session, each user trace session should
	/// be closed properly.
	/// </summary>
    [Traceable(TraceLevel.INFORMATION)]
    public class CloseStreamRequestHandler
	{
        /// <summary>
        /// Handles a close stream request.  It terminates any
        /// administrator trace sessions currently running on the 
        /// stream being closed.
        /// </summary>
        /// <param name="socketID">A socket ID.</param>
        /// <param name="reason">The reason.  This is for information purposes only.</param>
		public static void CloseStreamRequestHandlerMethod(long socketID, ConnectionCloseReason reason)
		{
			// Contains and the lookup are separate locks, so another thread may remove the session
			// in between, leaving the lookup null.
			if( AdminTraceSessions.Instance.Contains(socketID))
			{
				AdminTraceSession session = AdminTraceSessions.Instance[socketID];
				// The listener is stopped before the entry is removed so no trace output is
				// streamed to a closing socket after it leaves the table.
				session.Listener.Stop();
				session.Listener.Dispose();
				AdminTraceSessions.Instance.Remove(socketID);
			}
		}
	}
}
