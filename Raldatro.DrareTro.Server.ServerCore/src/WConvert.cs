using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Gateways;


namespace Raldatro.DrareTro.Server.ServerCore
{
	/// <summary>
	/// Provides a set of conversion utilities for converting data
	/// types to server types.
	/// </summary>
	public class WConvert : Core.WConvert
	{
		#region Serverside conversions
		/// <summary>
		/// Protected, so the class is used through its static members only.
		/// </summary>
		protected WConvert() {}
		
		/// <summary>
		/// Returns the supplied Server as a ServerSession.
		/// This method is a nop.
		/// </summary>
		/// <param name="s">The object to convert.</param>
		/// <returns>An initialized ServerSession type instance.</returns>
		public static Raldatro.DrareTro.Core.ServerSession ToServerSession( Raldatro.DrareTro.Server.ServerCore.Server s )
		{
			// A Server is already a ServerSession, so this is an implicit upcast.
			return s;
		}

		/// <summary>
		/// Casts the supplied object to InProcessGatewayBase.
		/// </summary>
		/// <param name="o">An object to cast.</param>
		/// <returns>An initialized InProcessGatewayBase.</returns>
		public static InProcessGatewayBase ToInProcessGatewayBase( object o )
		{
			// A plain cast: null passes through, and a wrong type throws InvalidCastException.
			return (InProcessGatewayBase)o;
		}

		/// <summary>
		/// Casts the supplied object to LocalUserState.
		/// </summary>
		/// <param name="o">An object to cast.</param>
		/// <returns>An initialized LocalUserState.</returns>
		public static LocalUserState ToLocalUserState( object o )
		{
			return (LocalUserState)o;
		}
		
		#endregion
	}
}
