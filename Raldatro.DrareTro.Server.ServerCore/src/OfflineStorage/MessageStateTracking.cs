using Raldatro.Caching;
using Raldatro.DrareTro.Server;
using Raldatro.DrareTro.Server.ServerCore.Data;

namespace Raldatro.DrareTro.Server.ServerCore.OfflineStorage
{
	/// <summary>
	/// Wrapper for gateway mode to track a message from the offline server so it doesnt get delivered 
  /// twice on login in the event of an online user crossing paths with a user login to get there messages. 
  /// This will not be an issue in P2P mode as we will only be offline storing messages right as we query.
	/// </summary>
	public class MessageStateTracking : CacheItemBase
	{   		 		
		public string ObjectID { get; set; }

		/// <summary>
		/// Tracked messages are cached by their object ID, so two trackers with the same ID share
		/// one cache entry.
		/// </summary>
		protected override string GetKey()
		{
			return ObjectID;
		}		
	}
}
