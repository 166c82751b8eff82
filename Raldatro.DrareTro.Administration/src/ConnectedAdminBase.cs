using System.Diagnostics;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.IQ.Commands;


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
			Cnn = connection;
		}

		/// <summary>
		/// The session; setting it also sets the admin gateway address from its domain.
		/// </summary>
		protected Session Cnn
		{
			get { return _connection; }
			set
			{
				_connection = value;
				if (value != null)
					_adminGatewayAddress = new JabberID("administration." + value.Domain);
			}
		}

		/// <summary>
		/// The admin service address the commands go to.
		/// </summary>
		protected JabberID AdminServiceJID
		{
			get { return _adminGatewayAddress; }
		}

		/// <summary>
		/// The signed-in administrator's own address.
		/// </summary>
		protected JabberID AdminJID
		{
			get { return _connection.ClientJID; }
		}

		/// <summary>
		/// Whether the service at the address advertises the command among its features.
		/// </summary>
		protected bool CheckPermissionImpl(string command, JabberID address)
		{
			DiscoveryInfoResponse info = _connection.Send(new DiscoveryInfoRequest(address)) as DiscoveryInfoResponse;
			return info != null && info.Features.Contains(command);
		}

		/// <summary>
		/// Runs a dataset enabled command at the address, the child elements of parameters as its
		/// payload, and returns the dataset of the reply.
		/// </summary>
		protected System.Data.DataSet DoOperationImpl(string command, System.Xml.XmlElement parameters, JabberID address)
		{
			DatasetEnabledCommandRequest request = new DatasetEnabledCommandRequest(command, address);
			if (parameters != null)
				foreach (System.Xml.XmlNode child in parameters.ChildNodes)
					if (child is System.Xml.XmlElement)
						request.Package.Add((System.Xml.XmlElement)child);

			DatasetEnabledCommandResponse response = SendAndReceive(request) as DatasetEnabledCommandResponse;
			if (response == null)
				throw new AdminServiceBadResultException(command);
			return response.Dataset;
		}

		/// <summary>
		/// Runs a command at the address with the named text values as its payload; an error
		/// answer throws its exception.
		/// </summary>
		protected ExecuteCommandResponse ExecuteCommandImpl(string command, JabberID address, params string[] namesAndValues)
		{
			ExecuteCommandRequest request = new ExecuteCommandRequest(command, address);
			for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
				request.Package.Add(namesAndValues[i], namesAndValues[i + 1]);
			ExecuteCommandResponse response = SendAndReceive(request) as ExecuteCommandResponse;
			if (response == null)
				throw new AdminServiceBadResultException(command);
			return response;
		}

		/// <summary>
		/// Sends a request and waits for its answer; an error answer throws its exception.
		/// </summary>
		protected Packet SendAndReceive(Packet request)
		{
			return _connection.EndSend(_connection.BeginSend(request));
		}

		/// <summary>
		/// The data form a command at the address answers with; empty when the reply holds none.
		/// </summary>
		protected DataForm GetCommandForm(string command, JabberID address)
		{
			ExecuteCommandResponse response = _connection.Send(new ExecuteCommandRequest(command, address)) as ExecuteCommandResponse;
			DataForm form = new DataForm();
			System.Xml.XmlElement x = response == null ? null : response.Package.ItemByNameAsXml("x");
			if (x != null)
				form.ReadFormFromXML(x);
			return form;
		}

		/// <summary>
		/// Runs a command at the address with the form as its payload.
		/// </summary>
		protected void SubmitCommandForm(string command, JabberID address, DataForm form)
		{
			ExecuteCommandRequest request = new ExecuteCommandRequest(command, address);
			request.Package.Add(form.GetXMLAsDomDocument().DocumentElement);
			if (_connection.Send(request) == null)
				throw new AdminServiceBadResultException(command);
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
