/*
 * Lists every policy defined for the domain of the caller's session and returns it as a
 * single-table DataSet inside a dataset-enabled response. SecureProcessDatasetEnabledCommand
 * builds the table schema, fills one row per policy from the session manager's policy set, and
 * wraps the DataSet in a Result response under this command's NodeName.
 */
using System;
using System.Data;

using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Administration.Policies;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Security.Policies;
using Raldatro.Trace;
using Policy = Raldatro.DrareTro.Server.ServerCore.Security.Policies.Policy;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Policies
{
	/// <summary>
	/// Enumerates the currently defined policies
	/// </summary>
	[Traceable(TraceLevel.Info)]
	public class EnumeratePoliciesCommand :
		PolicyCommand
	{
		public EnumeratePoliciesCommand(SessionManager sm, AdminGateway ag) : base(sm, ag)
		{
		}

		#region Overrides of Command

		/// <summary>
		/// A Human Readable name
		/// </summary>
		///
		public override string Name
		{
			get { return "Enumerate Policies"; }
		}

		/// <summary>
		/// The XML Node Name for this Command
		/// </summary>
		///
		public override string NodeName
		{
			get { return "administration.policies.enumerate"; }
		}

		#endregion

		/// <summary>
		/// Returns the key this command uses as its policy name.
		/// </summary>
		public override String PolicyName()
		{
			return "policies_enumerate";
		}

		public override DatasetEnabledCommandResponse SecureProcessDatasetEnabledCommand(
			DatasetEnabledCommandRequest p)
		{
			DataSet ds = new DataSet();
			ds.Tables.Add("Policies");
			// The columns are added in the same order as the values in each row array below,
			// because the rows are filled by position.
			ds.Tables[0].Columns.Add("Name", typeof (string));
			ds.Tables[0].Columns.Add("FriendlyName", typeof (string));
			ds.Tables[0].Columns.Add("Description", typeof (string));
			ds.Tables[0].Columns.Add("DefaultEnabled", typeof (Boolean));
			ds.Tables[0].Columns.Add("PolicyType", typeof (PolicyTypes));


			// Looking up the domain by the request's socket ID limits the listing to the policies
			// of the caller's domain.
			string loggedDomain = _sessionManager.GetDomain(p.SocketID);
            Raldatro.DrareTro.Server.ServerCore.Security.Policies.Policies policies = _sessionManager.PoliciySet(loggedDomain );
			foreach (Policy policy in policies.ActualPolicies().Values)
			{
				ds.Tables[0].Rows.Add(new Object[]
				                      	{
				                      		policy.Name,
				                      		policy.FriendlyName,
				                      		policy.Description,
				                      		policy.ApplyByDefault,
                                            policy.PolicyType 
				                      	});
			}

			// The From and To values from the request are passed unchanged. If no policies are
			// defined, the response still has the Result status, with an empty Policies table.
			DatasetEnabledCommandResponse response =
				new DatasetEnabledCommandResponse(NodeName, p.From, p.To, CommandStatusAttributeEnum.Result,
				                                  ds);
			return response;
		}
	}
}
