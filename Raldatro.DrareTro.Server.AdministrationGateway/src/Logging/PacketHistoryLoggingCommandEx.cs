/*
 * Reports archived broadcast packets through an administration command. A discovery request
 * returns a data form of filter inputs, with domain choices read from the logging store, plus a
 * paging extension. A command request that posts the form back is read field by field and turned
 * into an Entity Framework query over the archive. The matching rows come back as a one-table
 * DataSet, with a paging extension that reports the page size, maximum and page number in effect.
 * The form's var names are the keys the handler matches, so the two must change together. A
 * separate static group rewrites a DataSet's PacketXML column by clearing extension elements by
 * namespace, and registers each cleared element through a cache extension first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Objects;
using System.Linq;
using System.Xml;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Server.ServerCore.Data;
using Raldatro.DrareTro.Server.ServerCore.Data.EntityModels;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Presentity=Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.Presentity;
using PacketBroadcast=Raldatro.DrareTro.Server.ServerCore.Data.EntityModels.PacketExtensionBroadcast;
using System.IO;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Logging
{
	public class PacketHistoryLoggingCommandEx : LoggingCommand
	{
		/// <summary>
		/// Type keys used to look up the submitted form and the paging extension in a request's
		/// extension collection; each lookup tests Contains first, so a request lacking either
		/// still runs with defaults.
		/// </summary>
		private Type SecureProcessLoggingCommand_DataSubmitType = typeof(DataSubmit);
		private Type SecureProcessLoggingCommand_PagingExtensionType = typeof(RecordLimitAndPagingExtension);

		public PacketHistoryLoggingCommandEx(InProcessGatewayBase gw) : base(gw) { }

		/// <summary>
		/// Describes the command's input for discovery: a data form of filter fields plus a paging
		/// extension with no settings, returned together. The request argument is not read.
		/// </summary>
		public override Base.PacketExtensions SecureProcessInfoExtensions(DiscoveryInfoRequest p)
		{
			//build extensions 
			DataForm df = new DataForm();
			ListOptions LO = new ListOptions();
			//now create options.
			foreach (DataRow dr in PacketLogging.ReadPacketLoggingUserJIDDomains().Tables[0].Rows)
			{
				LO.Add(new ListOption(Convert.ToString(dr["Domain"])));
			}

			// Each FixedField is built from text alone and opens a group of inputs. The second
			// argument of every input field is the var name that SecureProcessLoggingCommand
			// matches exactly, so renaming one here needs the same change there.
			df.Fields.Add(new FixedField("Specific Conversation"));
			df.Fields.Add(new TextSingleField("ConversationThreadID", "conversationThreadID", false, String.Empty, "The Thread ID that tracks a conversation between two users. To wildcard this field, leave the value as empty."));

			df.Fields.Add(new FixedField("Primary User Information"));
			df.Fields.Add(new ListSingleField("PrimaryUserDomain", "primaryUserDomain", false, String.Empty, LO, "The domain name of the primary user for messages. To wildcard this field, leave the value as empty."));
			df.Fields.Add(new TextSingleField("PrimaryUserName", "primaryUserName", false, String.Empty, "The user name of the primary user for messages. To wildcard this field, leave the value as empty."));
			df.Fields.Add(new TextSingleField("PrimaryUserResource", "primaryUserResource", false, String.Empty, "The resource name of the primary user for messages. To wildcard this field, leave the value as empty."));

			df.Fields.Add(new FixedField("Secondary User Information"));
			df.Fields.Add(new ListSingleField("SecondaryUserDomain", "secondaryUserDomain", false, String.Empty, LO, "The domain name of the secondary user for messages. To wildcard this field, leave the value as empty."));
			df.Fields.Add(new TextSingleField("SecondaryUserName", "secondaryUserName", false, String.Empty, "The user name of the secondary user for messages. To wildcard this field, leave the value as empty."));
			df.Fields.Add(new TextSingleField("SecondaryUserResource", "secondaryUserResource", false, String.Empty, "The resource name of the secondary user for messages. To wildcard this field, leave the value as empty."));

			// Both filters are pipe-delimited namespace lists in which * means all, the same
			// convention FilterExtensions applies.
			df.Fields.Add(new TextSingleField("ExcludedExtensionNamespaces", "excludeExtensionsFilter", false, String.Empty, "Delimited list of extension namespaces to exclude from the resulting packets. * indicates all extensions are excluded. | is the delimiter."));
			df.Fields.Add(new TextSingleField("IncludedExtensionNamespaces", "includeExtensionsFilter", false, String.Empty, "Delimited list of extension namespaces to include from the resulting packets. * indicates all extensions are included. | is the delimiter."));

			df.Fields.Add(new FixedField("Report Date Range"));
			// Defaults are computed when the form is built: for a call made now, the start offered
			// is exactly one day earlier and the end one calendar month later.
			df.Fields.Add(new DateTimeField("StartDate", "startDate", true, DateTime.Now.AddDays(-1), "The starting date range for messages."));
			df.Fields.Add(new DateTimeField("EndDate", "endDate", true, DateTime.Now.AddMonths(1), "The ending date range for messages."));

			df.Fields.Add(new FixedField("Number Messages Returned"));
			// These defaults of 100 and 25 only prefill the form; if a submit omits the fields,
			// the handler falls back to -1 and 25 instead.
			df.Fields.Add(new Int32SingleField("Maximum", "maxPacketsReturned", false, 100, "The maximum number of messages to return. To wildcard this field, change to zero."));
			df.Fields.Add(new Int32SingleField("PageSize", "pageSize", false, 25, "The maximum number of messages to display per page. To wildcard this field, change to zero."));

			df.Fields.Add(new FixedField("Specific Broadcast Template"));
			df.Fields.Add(new TextSingleField("BroadcastTemplateNodeID", "broadcastTemplateNodeID", false, 
				string.Empty, "The node ID for an broadcast template. To wildcard this field, leave the value as empty."));

			df.Fields.Add(new FixedField("Is Broadcast Silent"));
			// The silent and confirmation filters are free text rather than booleans; the handler
			// parses them with Boolean.TryParse.
			df.Fields.Add(new TextSingleField("IsBroadcastSilent", "broadcastsilent", false,
				string.Empty, "True, False, or empty. To wildcard this field, leave the value as empty."));

			df.Fields.Add(new FixedField("Is Broadcast Confirmation"));
			df.Fields.Add(new TextSingleField("IsBroadcastConfirmation", "broadcastconfirmation", false,
				string.Empty, "True, False, or empty. To wildcard this field, leave the value as empty."));

			// Sent with no settings; the handler reads PageNumber from the paging extension a
			// client sends back.
			RecordLimitAndPagingExtension rlpe = new RecordLimitAndPagingExtension();

			PacketExtensions pe = new PacketExtensions();
			pe.Add(df);
			pe.Add(rlpe);
			return pe;
		}
        public override string PolicyName()
        {
            return "reports_run";
        }		
        /// <summary>
        /// Parses the submitted form into filter values and queries the packet archive for matching
        /// broadcast extensions. It stores the rows as the response's DataSet and attaches a paging
        /// extension. Fields absent from the submit keep the defaults declared below.
        /// </summary>
        public override DatasetEnabledCommandResponse SecureProcessLoggingCommand(DatasetEnabledCommandRequest p, DatasetEnabledCommandResponse responsePacket)
        {
            string domainName = _sessionManager.GetDomain(p.SocketID);
            string conversationThreadID = String.Empty;

			string primaryUserDomain = String.Empty;
            String primaryUserName = String.Empty;
			String primaryUserResource = String.Empty;
            
			string secondaryUserDomain = String.Empty;
			String secondaryUserName = String.Empty;
			String secondaryUserResource = String.Empty;

            String excludeExtensionsNamespaces = String.Empty;
            String includeExtensionsNamespaces = String.Empty;

			String broadcastTemplateNodeId = string.Empty;
			String broadcastsilent = string.Empty;
			bool isbroadcastsilent = false;
			String broadcastconfirmation = string.Empty;
			bool isbroadcastconfirmation = false;

			// Without a submitted startDate the lower bound is the server's null-date constant,
			// and without an endDate the upper bound is the moment of the call.
			DateTime startDate = ServerCore.Constants.NullDateValue;
            DateTime endDate = DateTime.Now;

			// The -1 default is only reported back as MaxRecords; the number of rows returned
			// depends on pageSize.
			Int32 maxPacketResults = -1;
            Int32 pageSize = 25;
            Int32 pageNumber = 1;

			if (p.Extensions.Contains(SecureProcessLoggingCommand_DataSubmitType))
			{
				DataSubmit df = (DataSubmit)p.Extensions[SecureProcessLoggingCommand_DataSubmitType];
				// Every field is tested against every name with separate ifs and case-sensitive
				// Equals, so an unknown var is ignored and a var sent twice keeps its last value.
				foreach (DataField dff in df.Fields)
				{
					if (dff.Var.Equals("conversationThreadID"))
					{
						conversationThreadID = Convert.ToString(dff.Value);
                    }

					if (dff.Var.Equals("primaryUserDomain"))
					{
						primaryUserDomain = Convert.ToString(dff.Value);
                    }
					if (dff.Var.Equals("primaryUserName"))
					{
						primaryUserName = Convert.ToString(dff.Value);
                    }
					if (dff.Var.Equals("primaryUserResource"))
					{
						primaryUserResource = Convert.ToString(dff.Value);
                    }

					if (dff.Var.Equals("secondaryUserDomain"))
					{
						secondaryUserDomain = Convert.ToString(dff.Value);
					}
					if (dff.Var.Equals("secondaryUserName"))
					{
						secondaryUserName = Convert.ToString(dff.Value);
                    }

					if (dff.Var.Equals("secondaryUserResource"))
					{
						secondaryUserResource = Convert.ToString(dff.Value);
					}

					// Convert.ToDateTime and Convert.ToInt32 throw on text they cannot parse, and
					// the exception leaves this method before any query runs.
					if (dff.Var.Equals("startDate"))
					{
						startDate = Convert.ToDateTime(dff.Value);
                    }
					if (dff.Var.Equals("endDate"))
					{
						endDate = Convert.ToDateTime(dff.Value);
                    }

					if (dff.Var.Equals("maxPacketsReturned"))
					{
						maxPacketResults = Convert.ToInt32(dff.Value);
                    }
					if (dff.Var.Equals("pageSize"))
					{
						pageSize = Convert.ToInt32(dff.Value);
					}
					
					if (dff.Var.Equals("excludeExtensionsFilter"))
					{
						excludeExtensionsNamespaces = Convert.ToString(dff.Value);
                    }

					if (dff.Var.Equals("includeExtensionsFilter"))
					{
						includeExtensionsNamespaces = Convert.ToString(dff.Value);
                    }

					if (dff.Var.Equals("broadcastTemplateNodeID"))
					{
						broadcastTemplateNodeId = Convert.ToString(dff.Value);
					}

					// The raw text decides whether the filter is active, and the parsed flag
					// decides what it matches. For example, "yes" fails TryParse, so the filter
					// stays on with false and only non-silent broadcasts match. "TRUE" parses as
					// true because TryParse ignores case.
					if (dff.Var.Equals("broadcastsilent"))
					{
						broadcastsilent = Convert.ToString(dff.Value);

						bool tempbool;
						if (Boolean.TryParse(dff.Value.ToString(), out tempbool))
						{
							isbroadcastsilent = tempbool;
						}
					}

					if (dff.Var.Equals("broadcastconfirmation"))
					{
						broadcastconfirmation = Convert.ToString(dff.Value);

						bool tempbool;
						if (Boolean.TryParse(dff.Value.ToString(), out tempbool))
						{
							isbroadcastconfirmation = tempbool;
						}
					}

				}
			}

			//working with the results
			RecordLimitAndPagingExtension recordLimitAndPaging = null;
			// Only the page number is taken from the incoming paging extension; the same object is
			// reused later for the response.
			if (p.Extensions.Contains(SecureProcessLoggingCommand_PagingExtensionType))
			{
				recordLimitAndPaging = (RecordLimitAndPagingExtension)p.Extensions[SecureProcessLoggingCommand_PagingExtensionType];
				pageNumber = recordLimitAndPaging.PageNumber;
			}

			using (ArchiveEntities ae = new ArchiveEntities(PacketArchiveManager.ConnectionString))
			{
				// CommandTimeout is in seconds, so the query may run for six minutes.
				ae.CommandTimeout = 360;

				// Each packet is paired with each of its extensions, and only broadcast extensions
				// survive the filter, so a packet carrying two broadcast extensions yields two
				// rows. An empty template, silent, confirmation, thread or user value acts as a
				// wildcard; the primary user may be the sender or the receiver, with the secondary
				// user as the other. Both date bounds are inclusive. Rows are ordered oldest first.
				var packets = ae.PacketSet
					.SelectMany(pa => pa.PacketExtensions, (pa, pe) => new { pa, pe, from = pa.FromPresentities.PresentityBase, to = pa.ToPresentities.PresentityBase })
					.Where(item => (item.pe is PacketBroadcast)
						&& (string.IsNullOrEmpty(broadcastTemplateNodeId) || (item.pe as PacketBroadcast).TemplateNodeID == broadcastTemplateNodeId)
						&& (string.IsNullOrEmpty(broadcastsilent) || (string.IsNullOrEmpty(broadcastsilent) == false && (item.pe as PacketBroadcast).Silent == isbroadcastsilent))
						&& (string.IsNullOrEmpty(broadcastconfirmation) || (string.IsNullOrEmpty(broadcastconfirmation) == false && (item.pe as PacketBroadcast).Confirmation == isbroadcastconfirmation))
						&& (string.IsNullOrEmpty(conversationThreadID) || item.pa.Thread == conversationThreadID)
						&& (((string.IsNullOrEmpty(primaryUserDomain) || item.from.PresentityDomains.DomainName == primaryUserDomain)
								&& (string.IsNullOrEmpty(primaryUserName) || item.from.PresentityName == primaryUserName)
								&& (string.IsNullOrEmpty(primaryUserResource) || item.pa.FromPresentities.Resource == primaryUserResource)
								&& (string.IsNullOrEmpty(secondaryUserDomain) || item.to.PresentityDomains.DomainName == secondaryUserDomain)
								&& (string.IsNullOrEmpty(secondaryUserName) || item.to.PresentityName == secondaryUserName)
								&& (string.IsNullOrEmpty(secondaryUserResource) || item.pa.ToPresentities.Resource == secondaryUserResource))
							|| ((string.IsNullOrEmpty(secondaryUserDomain) || item.from.PresentityDomains.DomainName == secondaryUserDomain)
								&& (string.IsNullOrEmpty(secondaryUserName) || item.from.PresentityName == secondaryUserName)
								&& (string.IsNullOrEmpty(secondaryUserResource) || item.pa.FromPresentities.Resource == secondaryUserResource)
								&& (string.IsNullOrEmpty(primaryUserDomain) || item.to.PresentityDomains.DomainName == primaryUserDomain)
								&& (string.IsNullOrEmpty(primaryUserName) || item.to.PresentityName == primaryUserName)
								&& (string.IsNullOrEmpty(primaryUserResource) || item.pa.ToPresentities.Resource == primaryUserResource)))
						&& (item.pa.TimeStamp >= startDate && item.pa.TimeStamp <= endDate))
					.OrderBy(item => item.pa.TimeStamp)
					.Select(item => new 
					{
						PacketType = (item.pe as PacketBroadcast).Confirmation.Value ? "Confirmation" : ((item.pe as PacketBroadcast).CancelationRequest.Value ? "Cancelation" : "Broadcast"),
						Date = item.pa.TimeStamp,
						Time = item.pa.TimeStamp,
						Test = (item.pe as PacketBroadcast).Test,
						To = item.pa.ToPresentities.PresentityBase.PresentityName,
						From = item.pa.FromPresentities.PresentityBase.PresentityName,
						Receipt = (item.pe as PacketBroadcast).RequestReceipt,
						Automate = (item.pe as PacketBroadcast).AutoConfirm,
						Silent = (item.pe as PacketBroadcast).Silent,
						PacketID = item.pa.PacketID
					});

				// Zero or less for the page size acts as a wildcard.
				if (pageSize > 0)
				{
					// Take follows OrderBy, so a page size of 25 keeps the 25 oldest matching
					// rows. In the projection above, PacketType is Confirmation when the
					// broadcast's Confirmation flag is set, otherwise Cancelation when its
					// cancelation flag is set, otherwise Broadcast. Date and Time both carry the
					// full timestamp.
					packets = packets.Take(pageSize);
				}

				// Each projected row becomes an object array whose order follows the projection:
				// type, date, time, test, to, from, receipt, automate, silent, packet id.
				DataTable datatable = packets.CreateTable(row => 
				{
					return new object[]
					{
						row.PacketType,
						row.Date,
						row.Time,
						row.Test,
						row.To,
						row.From,
						row.Receipt,
						row.Automate,
						row.Silent,
						row.PacketID
					};
				});

				// The table is wrapped in a new DataSet as its only table.
				var ds = new DataSet();
				ds.Tables.Add(datatable);
				responsePacket.Dataset = ds;
            }

			// A request without a paging extension still gets one in the response, built fresh.
			if (recordLimitAndPaging == null)
			{
				recordLimitAndPaging = new RecordLimitAndPagingExtension();
			}
			responsePacket.Extensions.Add(recordLimitAndPaging);
			// The values reported are the ones in effect after parsing. For example, a submit with
			// pageSize 10 and no maxPacketsReturned reports PageSize 10, MaxRecords -1, and either
			// the request's page number or 1.
			recordLimitAndPaging.PageSize = pageSize;
			recordLimitAndPaging.MaxRecords = maxPacketResults;
			recordLimitAndPaging.PageNumber = pageNumber;

			return responsePacket;
		}

		#region Extension Enabled Packets
		/// <summary>
		/// Rewrites the PacketXML column of every row in the first table, choosing a strategy from
		/// the two filters. Neither being * gives per-namespace filtering, only exclude * clears
		/// everything not included, and only include * clears just the excluded. When both are *,
		/// rows are left untouched. Both filter strings must be non-null because Equals and Split
		/// are called on them, and rows need a string PacketXML and an Int32 PacketAuditID.
		/// </summary>
		public static DataSet FilterExtensions(DataSet retVal,string includeExtensionFilter, string excludeExtensionFilter)
		{
			bool IncludeAllFilter = includeExtensionFilter.Equals("*");
			bool ExcludeAllFilter = excludeExtensionFilter.Equals("*");
			// Splitting on | gives one entry per namespace; an empty filter still yields one empty
			// entry.
			List<String> includeNS = new List<string>(includeExtensionFilter.Split('|'));
			List<String> excludeNS = new List<string>(excludeExtensionFilter.Split('|'));
			
			// A null DataSet, one with no tables, or one whose first table is empty is returned as
			// given.
			if (retVal != null && retVal.Tables.Count > 0 && retVal.Tables[0].Rows.Count > 0)
			{
				foreach (DataRow value in retVal.Tables[0].Rows)
				{
					if (!IncludeAllFilter && !ExcludeAllFilter)
					{
						value["PacketXML"] = FilterExtensions(GetDoc(value["PacketXML"]), (Int32)value["PacketAuditID"], includeNS, excludeNS);
					}
					else if (!IncludeAllFilter && ExcludeAllFilter)
					{
						value["PacketXML"] = ExcludeAllExtensions(GetDoc(value["PacketXML"]), (Int32)value["PacketAuditID"], includeNS);
					}
					else if (IncludeAllFilter && !ExcludeAllFilter)
					{
						value["PacketXML"] = IncludeAllExtensions(GetDoc(value["PacketXML"]), (Int32)value["PacketAuditID"], excludeNS);
					}
				}
			}
			return retVal;
		}
		/// <summary>
		/// Clears the x elements of excluded namespaces unless the same element also matched an
		/// included namespace. For example, include a with exclude a|b clears only the b elements.
		/// The Contains test works on identity because SelectNodes returns the document's own
		/// nodes.
		/// </summary>
		protected static String FilterExtensions(XmlDocument newPacketDoc, Int32 packetAuditID, List<String> includeNS, List<String> excludeNS)
		{
			List<XmlNode> includeNodes  = FindExtensions(newPacketDoc ,includeNS);
			List<XmlNode> excludeNodes  = FindExtensions(newPacketDoc, excludeNS);
			excludeNodes.ForEach(delegate(XmlNode node)
			{
				if (!includeNodes.Contains(node))
				{
					CreateCacheExtension(node,newPacketDoc ,node.NamespaceURI,packetAuditID);
					// RemoveAll strips the element's attributes and children but leaves the empty
					// element in place; the cache extension is created first so it receives the
					// document before that content goes.
					node.RemoveAll();
				}
			});
			return newPacketDoc.OuterXml;
		}
		/// <summary>
		/// Collects, namespace by namespace in list order, every x element in that namespace that
		/// is a direct child of a message element. The unprefixed message step matches, under XPath
		/// 1.0, only a message element in no namespace. A namespace listed twice adds its nodes
		/// twice.
		/// </summary>
		protected static List<XmlNode> FindExtensions(XmlDocument newPacketDoc, List<String> NS)
		{
			List<XmlNode> nodes = new List<XmlNode>();
			NS.ForEach(delegate(string ns)
			{
				XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(newPacketDoc.NameTable);
				xmlnsManager.AddNamespace("xmpp", ns);
				XmlNodeList messageX = newPacketDoc.SelectNodes("//message/xmpp:x", xmlnsManager);
				foreach (XmlNode node in messageX)
				{
					nodes.Add(node);
				}
			});
			return nodes;
		}
		/// <summary>
		/// Unlike FindExtensions, GetElementsByTagName matches every element whose qualified name
		/// is x, at any depth and in any namespace. So every such element is cleared except those
		/// found for the include list. They are gathered into a list before clearing, so the live
		/// node list is not changed while it is walked.
		/// </summary>
		protected static String ExcludeAllExtensions(XmlDocument newPacketDoc, Int32 packetAuditID, List<String> includeNS)
		{
			List<XmlNode> includeNodes = FindExtensions(newPacketDoc, includeNS);
			
			XmlNodeList messageX = newPacketDoc.GetElementsByTagName("x");
			List<XmlNode> nodes = new List<XmlNode>();
			foreach (XmlNode node in messageX)
			{
				if (!includeNodes.Contains(node))
				{
				    nodes.Add(node);
				}
			}

			nodes.ForEach(delegate(XmlNode n)
			{
				CreateCacheExtension(n, newPacketDoc, n.NamespaceURI, packetAuditID);
				n.RemoveAll();
			});			
			return newPacketDoc.OuterXml;
		}
		/// <summary>
		/// Clears only the elements found for the exclude list; every other extension stays as it
		/// was.
		/// </summary>
		protected static String IncludeAllExtensions(XmlDocument newPacketDoc, Int32 packetAuditID, List<String> excludeNS)
		{

			List<XmlNode> excludeNodes = FindExtensions(newPacketDoc, excludeNS);
			excludeNodes.ForEach(delegate(XmlNode node)
			{

				CreateCacheExtension(node, newPacketDoc, node.NamespaceURI, packetAuditID);
				node.RemoveAll();
			});
			return newPacketDoc.OuterXml;
		}
		/// <summary>
		/// Builds a cache extension from the namespace and audit id, then hands it the whole packet
		/// document.
		/// </summary>
		protected static void CreateCacheExtension(XmlNode node, XmlDocument packetDoc, String ns, Int32 packetAuditID)
		{
			ServerCacheExtension ext = new ServerCacheExtension(ns, packetAuditID);
			ext.PostGetProperties(packetDoc);
		}
		#endregion
		/// <summary>
		/// Loads the packet text into a new document; a null value gives an empty document, whose
		/// OuterXml is an empty string. A non-string value such as DBNull makes the cast throw.
		/// With XmlResolver set to null, the reader resolves no external resources while loading.
		/// </summary>
		private static XmlDocument GetDoc(object objPacket)
		{

			string packet = (String)objPacket;
			if (packet == null)
			{
				return new XmlDocument();
			}
			XmlDocument doc = new XmlDocument();
			StringReader sReader = new StringReader(packet);
			XmlTextReader xReader = new XmlTextReader(sReader);
			xReader.XmlResolver = null;

			doc.Load(xReader);

			xReader.Close();
			sReader.Close();

			return doc;
		}
		/// <summary>
		/// Fixed display name and node name for this command.
		/// </summary>
		public override String Name { get { return "Packet History Ex"; } }
		public override String NodeName { get { return "administration.logging.history.get.ex"; } }
	}
}
