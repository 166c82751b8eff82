/*
 * Answers a permission check for a list of policy names sent with a command. SecureProcessCommand
 * first reads the names from the request with GetPolicyList. It then keeps only the ones the
 * session's user may perform with GetValidPolicyList. Finally CreateResponse returns the kept
 * names in a completed response. Each step traces its own exceptions and rethrows them, so a
 * failure at any stage reaches the caller unchanged.
 */
using System.Collections.Generic;
using System.Text;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.Trace;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Server.ServerCore.Security.Policies;
using Raldatro.DrareTro.Server.ServerCore;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Policies
{
	[Traceable(TraceLevel.All)]
	public class CheckPermissionCommand : PolicyCommand
	{
		public CheckPermissionCommand(SessionManager sm, AdminGateway ag) : base(sm, ag)
		{
		}

		#region IDefaultCommand
		public override string Name
		{
			get { return "Check Permission"; }
		}

		public override string NodeName
		{
			get { return "administration.policies.checkpermission"; }
		}

		public override string PolicyName()
		{
			return "policies_checkpermissions";
		}

		/// <summary>
		/// Returns null instead of a response when the request has no submitted policies;
		/// GetPolicyList has already reported a bad request to the server in that case.
		/// </summary>
		public override ExecuteCommandResponse SecureProcessCommand(ExecuteCommandRequest p)
		{
			try
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose("Beginning SecureProcessCommand in CheckPermissionsCommand.", GetType());

				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose("Getting policy list from command arguments.", GetType());

				// Null here means the request was rejected, not that the list was empty.
				List<string> policyList = GetPolicyList(p); //list of policies

				if (policyList == null)
				{
					if (WTrace.TraceEnabled)
						WTrace.TraceError("An error occured while extracting the policies from the command (policyList == null).", GetType());

					return null;
				}

				if (WTrace.TraceEnabled)
					WTrace.TraceInfo(GetType(), "{0} policies will have their permission checked.", policyList.Count);

				List<string> validPolicyList = GetValidPolicyList(p, policyList);

				if (WTrace.TraceEnabled)
					WTrace.TraceInfo(GetType(), "{0} policies have been authorized.", validPolicyList.Count);

				return CreateResponse(p, validPolicyList);
			}
			catch (System.Exception ex)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceError(GetType(), "Exception in SecureProcessCommand within CheckPermissionsCommand. Exception: {0}", ex.ToString());
				throw;
			}
		}

		/// <summary>
		/// Looks up the domain of the session on the request's socket and uses that domain's policy
		/// set. It keeps the requested names in their original order, duplicates included, that
		/// both exist in the set and pass CanUserPerformPolicy for the same socket. A name missing
		/// from the set is dropped without a permission check.
		/// </summary>
		public List<string> GetValidPolicyList(ExecuteCommandRequest r, List<string> policyList)
		{
			try
			{
				string domain = _sessionManager.GetDomain(r.SocketID);
				Raldatro.DrareTro.Server.ServerCore.Security.Policies.Policies policies = _sessionManager.PoliciySet(domain);

				if (WTrace.TraceEnabled)
					WTrace.TraceInfo(GetType(), "{0} Policies retrieved from session manager", policies.Count);

				// Names are compared exactly as they were split, so "a, b" yields " b" with a
				// leading space, which must match a policy name spelled that way.
				return policyList.FindAll(delegate(string s)
							{
								if (!policies.Contains(s)) return false;

								Policy policy = policies.GetPolicy(s);
								return (_sessionManager.CanUserPerformPolicy(policy, r.SocketID));
							});
			}
			catch (System.Exception ex)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceError(GetType(), "Exception in GetValidPolicyList within CheckPermissionsCommand. Exception: {0}", ex.ToString());
				throw;
			}
		}

		/// <summary>
		/// Joins the authorized names with commas into one field named "policyList". The field is
		/// placed in a single DataForm, and that form is attached to a completed response built
		/// from the request.
		/// </summary>
		public ExecuteCommandResponse CreateResponse(ExecuteCommandRequest r, List<string> validPolicyList)
		{
			ExecuteCommandResponse response;
			DataForm form;
			TextSingleField validPolicyField;
			try
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose("Beginning CreateResponse for CheckPermissionsCommand.", GetType());

				response = new ExecuteCommandResponse(r, CommandStatusAttributeEnum.completed);

				if (WTrace.TraceEnabled)
					WTrace.TraceVerbose("Created the ExecuteCommandResponse instance.", GetType());

				form = new DataForm();

				StringBuilder sb = new StringBuilder(); //creating form value
				validPolicyList.ForEach(delegate(string s)
				{
					sb.Append(s);
					sb.Append(',');
				});

				// Drops the trailing comma left by the loop. For example, ["a","c"] builds "a,c,"
				// and becomes "a,c". An empty list leaves the builder empty, so the field value is
				// an empty string.
				if (sb.Length > 0) sb.Remove(sb.Length - 1, 1);
				
				if (WTrace.TraceEnabled)
					WTrace.TraceInfo(GetType(), "Authorized policy list created. It's valut is {0}", sb.ToString());

				validPolicyField = new TextSingleField("Valid Policy List", "policyList", true, sb.ToString());
				form.Fields.Add(validPolicyField);
				response.Extensions.Add(form);

				return response;
			}
			catch (System.Exception ex)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceError(GetType(), "Exception in CreateResponse within CheckPermissionsCommand. Exception: {0}", ex.ToString());
				throw;
			}
		}

		/// <summary>
		/// Extracts the policy names from the request. It reports a BadRequestPacketException
		/// through the server and returns null when the request has no DataSubmit extension.
		/// </summary>
		public List<string> GetPolicyList(ExecuteCommandRequest p)
		{
			try
			{
				if (!p.Extensions.Contains(typeof(DataSubmit))) //first verify that command is valid and takes policies as an argument
				{
					_sessionManager.Server.HandleException(new BadRequestPacketException(p,
					              "No policies were included to check."));

					if (WTrace.TraceEnabled)
						WTrace.TraceError("Command doesn't include any submitted policies to check. " +
						                  "No policies were provided to the CheckPermissionsCommand to check.", GetType());
					return null;
				}

				DataSubmit ds = p.Extensions[typeof(DataSubmit)] as DataSubmit;
				
				// Only the first field of the submitted form is read, and its value is split on
				// commas. For example, "x,y" gives ["x","y"].
				string[] polList = ds.Fields[0].Value.ToString().Split(',');

				if (polList == null || polList.Length == 0) //verify that there is something in the string array that
				{                                             //was extracted from the data submit field
					_sessionManager.Server.HandleException(new BadRequestPacketException(p,
					              "No policies were included to check."));

					if (WTrace.TraceEnabled)
						WTrace.TraceError("Command included a data submit field but didn't include a list of policies. " +
						                 "No policies were provided to the CheckPermissionsCommand to check.", GetType());
					return null;
				}

				return new List<string>(polList); //returning the split string array as a List<string>
			}
			catch (System.Exception ex)
			{
				if (WTrace.TraceEnabled)
					WTrace.TraceError(GetType(), "Exception in GetPolicyList within CheckPermissionsCommand. Exception: {0}", ex.ToString());
				throw;
			}
		}
		#endregion
	}
}
