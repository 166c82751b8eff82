/*
 * Report command that reads logged packets with optional filters. SecureProcessInfoExtensions
 * answers discovery with a data form whose domain pick lists come from the packet logging tables.
 * SecureProcessReportCommand reads the submitted form by field var name, uses a default for any
 * field not sent, and attaches the DataSet from Reports.ReadLoggedPackets to the response. The var
 * names are shared constants; startDateVarName and endDateVarName come from the base class.
 * Callers need the "reports_run" policy, and AssemblyName and ClassName name the report
 * implementation.
 */
using System;
using System.Data;

using Raldatro.Trace;

using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Commands;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Security;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Server.ServerCore.Data;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Reports {
	public class ReportLoggedPackets : ReportCommand
	{
		#region Variable Name Constants

		/// <summary>
		/// Each constant is used both as a form field var and as the key the parser matches, so a
		/// change applies to both sides at once.
		/// </summary>
		public const string conversationThreadIDVarName = "conversationThreadID";
		public const string OriginatingUserDomainVarName = "originatingUserDomain";
		public const string OriginatingUserNameVarName = "originatingUserName";
		public const string OriginatingUserResourceVarName = "originatingUserResource";

		public const string ToUserDomainVarName = "toUserDomain";
		public const string ToUserNameVarName = "toUserName";
		public const string ToUserResourceVarName = "toUserResource";

		public const string SmallestPacketSizeVarName = "smallestPacketSize";
		public const string BiggestPacketsSizeVarName = "biggestPacketSize";

		public const string MaximumPacketsReturnedVarName = "maxPacketsReturned";

		#endregion

		public ReportLoggedPackets( InProcessGatewayBase gw ) : base( gw )
		{
		}

		#region Overrides

		public override string Name
		{
			get { return "Logged Packets"; }
		}

		public override string NodeName
		{
			get { return "report.logged.packets"; }
		}

		public override DatasetEnabledCommandResponse SecureProcessReportCommand( DatasetEnabledCommandRequest p, DatasetEnabledCommandResponse responsePacket )
		{
			_sessionManager.GetDomain( p.SocketID );

			// These defaults apply to every field the caller does not send: empty strings, the
			// null-date start, now as the end, sizes from 0 to Int32.MaxValue and at most 100
			// rows. The form's help text tells users that an empty value is a wildcard.
			string conversationThreadID = string.Empty;
			string userFromDomain = string.Empty;
			string userFromName = string.Empty;
			string userFromResource = string.Empty;
			string userToDomain = string.Empty;
			string userToName = string.Empty;
			string userToResource = string.Empty;
			DateTime startDate = Raldatro.DrareTro.Server.ServerCore.Constants.NullDateValue;
			DateTime endDate = DateTime.Now;
			int smallestPacketSize = 0;
			int biggestPacketSize = Int32.MaxValue;
			int maxPacketsReturned = 100;

			// Without a DataSubmit extension, the query runs on the defaults alone.
			if( p.Extensions.Contains( typeof(DataSubmit) ) )
			{
				DataSubmit submitForm = (DataSubmit) p.Extensions[typeof(DataSubmit)];
				// Each field is tested against every name; unknown vars are ignored, and if a var
				// appears twice the last value wins.
				foreach( DataField field in submitForm.Fields )
				{
					if( field.Var.Equals( conversationThreadIDVarName ) )
						conversationThreadID = Convert.ToString( field.Value );
					if( field.Var.Equals( OriginatingUserDomainVarName ) )
						userFromDomain = Convert.ToString( field.Value );
					if( field.Var.Equals( OriginatingUserNameVarName ) )
						userFromName = Convert.ToString( field.Value );
					if( field.Var.Equals( OriginatingUserResourceVarName ) )
						userFromResource = Convert.ToString( field.Value );
					if( field.Var.Equals( ToUserDomainVarName ) )
						userToDomain = Convert.ToString( field.Value );
					if( field.Var.Equals( ToUserNameVarName ) )
						userToName = Convert.ToString( field.Value );
					if( field.Var.Equals( ToUserResourceVarName ) )
						userToResource = Convert.ToString( field.Value );
					if( field.Var.Equals( startDateVarName ) )
						startDate = Convert.ToDateTime( field.Value );
					if( field.Var.Equals( endDateVarName ) )
						endDate = Convert.ToDateTime( field.Value );
					if( field.Var.Equals( SmallestPacketSizeVarName ) )
						smallestPacketSize = Convert.ToInt32( field.Value );
					if( field.Var.Equals( BiggestPacketsSizeVarName ) )
						biggestPacketSize = Convert.ToInt32( field.Value );
					if( field.Var.Equals( MaximumPacketsReturnedVarName ) )
						maxPacketsReturned = Convert.ToInt32( field.Value );
				}
			}

			DataSet ds = Raldatro.DrareTro.Server.ServerCore.Data.Reports.ReadLoggedPackets( -1, conversationThreadID, userFromDomain,
				userFromName, userFromResource,
				userToDomain, userToName, userToResource,
				startDate, endDate,
				smallestPacketSize, biggestPacketSize,
				maxPacketsReturned );

			// The response object comes from the caller and is returned with only its Dataset set.
			responsePacket.Dataset = ds;
			return responsePacket;
		}

		/// <summary>
		/// Builds a new form on each discovery call, so its domain lists and default dates reflect
		/// the moment of the request.
		/// </summary>
		public override PacketExtensions SecureProcessInfoExtensions(DiscoveryInfoRequest p)
		{
			DataForm df = new DataForm();

			#region Build List Data Options

			// Originating domains come from the logged sender JIDs and target domains from the
			// logged recipient JIDs. Each row's "Domain" column becomes one option.
			DataSet dsDomains = PacketLogging.ReadPacketLoggingFromUserJIDDomains();
			ListOptions LoggingDomains = new ListOptions();

			foreach( DataRow dr in dsDomains.Tables[0].Rows)
			{
				LoggingDomains.Add(new ListOption(Convert.ToString(dr["Domain"])));
			}

			DataSet dsDomainsHandled = PacketLogging.ReadPacketLoggingToUserJIDDomains();
			ListOptions RoutedDomains = new ListOptions();

			// add the rest of the distinct values
			foreach( DataRow dr in dsDomainsHandled.Tables[0].Rows)
			{
				RoutedDomains.Add(new ListOption(Convert.ToString(dr["Domain"])));
			}
			#endregion

			#region Build Form Fields
			df.Fields.Add(new FixedField("Specific Conversation" ));
			df.Fields.Add(new TextSingleField( "ConversationThreadID", conversationThreadIDVarName, false, string.Empty, "The Thread ID that tracks a conversation between two users. To wildcard this field, leave the value as empty." ));

			df.Fields.Add(new FixedField( "Originating User Information" ));
			df.Fields.Add(new ListSingleField( "OriginatingUserDomain", OriginatingUserDomainVarName, false, string.Empty, LoggingDomains, "The domain name of the user from whom messages originate. To wildcard this field, leave the value as empty." ));
			df.Fields.Add(new TextSingleField( "OriginatingUserName", OriginatingUserNameVarName, false, string.Empty, "The user name of the user from whom messages originate. To wildcard this field, leave the value as empty." ));
			df.Fields.Add(new TextSingleField( "OriginatingUserResource", OriginatingUserResourceVarName, false, string.Empty, "The resource name for which messages originate. To wildcard this field, leave the value as empty." ));

			df.Fields.Add(new FixedField( "Target User Information" ));
			df.Fields.Add(new ListSingleField( "ToUserDomain", ToUserDomainVarName, false, string.Empty, RoutedDomains, "The domain name to which messages are addressed. To wildcard this field, leave the value as empty." ));
			df.Fields.Add(new TextSingleField( "ToUserName", ToUserNameVarName, false, string.Empty, "The user name to which messages are addressed. To wildcard this field, leave the value as empty." ));
			df.Fields.Add(new TextSingleField( "ToUserResource", ToUserResourceVarName, false, string.Empty, "The resource name to which messages originate. To wildcard this field, leave the value as empty." ));

			df.Fields.Add(new FixedField( "Report Date Range" ));
			// The form suggests the last hour as the default, for example 13:00 to 14:00 at 14:00.
			// A submission without these fields falls back to the parser defaults instead.
			df.Fields.Add(new DateTimeField( "StartDate", startDateVarName , true, DateTime.Now.Subtract(new TimeSpan(1,0,0) ), "The starting date range for messages." ));
			df.Fields.Add(new DateTimeField( "EndDate", endDateVarName , true, DateTime.Now, "The ending date range for messages."));

			df.Fields.Add(new FixedField( "Packet Sizes" ));
			df.Fields.Add(new Raldatro.DrareTro.Core.Extensions.Data.Fields.Int32SingleField( "SmallestPacketSize", SmallestPacketSizeVarName, false, 0, "The smallest message size (in bytes) to return. To wildcard this field, leave the value as zero." ));
			// This default equals the parser default, so an unchanged field filters nothing.
			df.Fields.Add(new Raldatro.DrareTro.Core.Extensions.Data.Fields.Int32SingleField( "BiggestPacketSize", BiggestPacketsSizeVarName, false, Int32.MaxValue, "The largest message size (in bytes) to return. To wildcard this field, leave the default value." ));

			df.Fields.Add(new FixedField("Number Messages Returned"));
			df.Fields.Add(new Raldatro.DrareTro.Core.Extensions.Data.Fields.Int32SingleField("Maximum", MaximumPacketsReturnedVarName, false, 100, "The maximum number of messages to return. To wildcard this field, change to zero." ));

			#endregion

			return new PacketExtensions(){df};
		}

		public override string PolicyName()
		{
			return "reports_run";
		}

		#region Explicit API calls for reading and writing the report information

		/// <summary>
		/// These two values name the assembly and the class that implement the report.
		/// </summary>
		public override string AssemblyName
		{
			get { return "StandardReports.dll"; }
		}

		public override string ClassName
		{
			get { return "Raldatro.Reports.LoggedPackets"; }
		}

		#endregion

		#endregion
	}
}
