using System.Diagnostics;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Info;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.IQ.Disco;


namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// Base class for XMPP classes in the administration libraries.
	/// </summary>
	public abstract class ConnectedAdminBase : IXMPPClient
	{
		#region Constructors

		/// <summary>
		/// The gateway address is read from the session once, here. If the session's value changes
		/// later, this object keeps the old one.
		/// </summary>
		protected ConnectedAdminBase(Session connection)
		{
			_connection = connection;
			_adminGatewayAddress = connection.AdminGatewayJID;
		}

		#endregion

		#region IXMPPClient Members

		/// <summary>
		/// This is the value captured at construction, not a live read from XMPPConnection.
		/// </summary>
		public JabberID AdminGatewayAddress
		{
			get
			{
				return _adminGatewayAddress;
			}
		}

		/// <summary>
		/// Provides access to the Connection object associated with this user. 
		/// </summary>
		public Session XMPPConnection
		{
			[DebuggerStepThrough]
			get
			{
				return _connection;
			}
		}
		#endregion

		#region Private Fields

		private Session _connection;
		private JabberID _adminGatewayAddress;

		#endregion
	}

}
