/*
 * Serves an administration command that returns logged packet history as a DataSet.
 * SecureProcessInfoExtensions describes a search form (conversation thread, two users, extension
 * filters, date range, limits) together with a paging extension. SecureProcessLoggingCommand reads
 * the submitted form values and the paging extension, queries PacketLogging and returns the rows
 * with the paging settings written back. The static FilterExtensions pass rewrites each row's
 * PacketXML: it picks one of three strategies by whether either filter is "*", and clears the
 * chosen x extension elements after creating a server cache extension keyed by the packet audit
 * ID.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;

using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.CoreLib;
using Raldatro.DrareTro.Core.IQ;
using Raldatro.DrareTro.Core.IQ.Disco;
using Raldatro.DrareTro.Core.IQ.Auth;
using Raldatro.DrareTro.Core.Extensions;
using Raldatro.DrareTro.Server.ServerCore.Gateways;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Administration;
using Raldatro.DrareTro.Server.ServerCore.Data;

using Raldatro.DrareTro.Core.Extensions.Data;
using Raldatro.DrareTro.Core.Extensions.Data.Forms;
using Raldatro.DrareTro.Core.Extensions.Data.Fields;

namespace Raldatro.DrareTro.Server.AdministrationGateway.Logging
{
	/// <summary>
	/// Logging command whose form field var names must stay in step with the names matched in
	/// SecureProcessLoggingCommand; a renamed var is silently ignored on submit.
	/// </summary>
	public class PacketHistoryLoggingCommand : LoggingCommand
	{
        /// <summary>
        /// Cached Type keys used to look up the data submit and paging extensions in a request's
        /// extension collection.
        /// </summary>
        private Type SecureProcessLoggingCommand_DataSubmitType = typeof(DataSubmit);
        private Type SecureProcessLoggingCommand_PagingExtensionType = typeof(RecordLimitAndPagingExtension);

		#region Constructor
		public PacketHistoryLoggingCommand( InProcessGatewayBase gw ) : base(gw)
		{
		}
		#endregion

		#region Accessing Methods
		
		public override PacketExtensions SecureProcessInfoExtensions(DiscoveryInfoRequest p)
		{

            DataForm dform = new DataForm();

            ListOptions lefts = new ListOptions();
            // The domain choices come from the logged data's "Domain" column, and the same option
            // list backs both the primary and secondary domain fields.
            DataSet domains = PacketLogging.ReadPacketLoggingUserJIDDomains();
            foreach (DataRow r in domains.Tables[0].Rows)
            {
                lefts.Add(new ListOption(Convert.ToString(r["Domain"])));
            }

            dform.Fields.Add(new FixedField("Specific Conversation"));
            dform.Fields.Add(new TextSingleField("ConversationThreadID", "conversationThreadID", false, String.Empty, "The Thread ID that tracks a conversation between two users. To wildcard this field, leave the value as empty."));

            dform.Fields.Add(new FixedField("Primary User Information"));
            dform.Fields.Add(new ListSingleField("PrimaryUserDomain", "primaryUserDomain", false, String.Empty, lefts, "The domain name of the primary user for messages. To wildcard this field, leave the value as empty."));
            dform.Fields.Add(new TextSingleField("PrimaryUserName", "primaryUserName", false, String.Empty, "The user name of the primary user for messages. To wildcard this field, leave the value as empty."));
            dform.Fields.Add(new TextSingleField("PrimaryUserResource", "primaryUserResource", false, String.Empty, "The resource name of the primary user for messages. To wildcard this field, leave the value as empty."));

            dform.Fields.Add(new FixedField("Secondary User Information"));
            dform.Fields.Add(new ListSingleField("SecondaryUserDomain", "secondaryUserDomain", false, String.Empty, lefts, "The domain name of the secondary user for messages. To wildcard this field, leave the value as empty."));
            dform.Fields.Add(new TextSingleField("SecondaryUserName", "secondaryUserName", false, String.Empty, "The user name of the secondary user for messages. To wildcard this field, leave the value as empty."));
            dform.Fields.Add(new TextSingleField("SecondaryUserResource", "secondaryUserResource", false, String.Empty, "The resource name of the secondary user for messages. To wildcard this field, leave the value as empty."));

            dform.Fields.Add(new TextSingleField("ExcludedExtensionNamespaces", "excludeExtensionsFilter", false, String.Empty, "Delimited list of extension namespaces to exclude from the resulting packets. * indicates all extensions are excluded. | is the delimiter."));
            dform.Fields.Add(new TextSingleField("IncludedExtensionNamespaces", "includeExtensionsFilter", false, String.Empty, "Delimited list of extension namespaces to include from the resulting packets. * indicates all extensions are included. | is the delimiter."));

            dform.Fields.Add(new FixedField("Report Date Range"));
            // Defaults give a window from one day before now to one month after now, computed each
            // time the form is built.
            dform.Fields.Add(new DateTimeField("StartDate", "startDate", true, DateTime.Now.AddDays(-1), "The starting date range for messages."));
            dform.Fields.Add(new DateTimeField("EndDate", "endDate", true, DateTime.Now.AddMonths(1), "The ending date range for messages."));

            dform.Fields.Add(new FixedField("Number Messages Returned"));
            dform.Fields.Add(new Int32SingleField("Maximum", "maxPacketsReturned", false, 100, "The maximum number of messages to return. To wildcard this field, change to zero."));
            dform.Fields.Add(new Int32SingleField("PageSize", "pageSize", false, 25, "The maximum number of messages to display per page. To wildcard this field, change to zero."));

			// Sent empty beside the form; a paging extension of this type in a later request
			// supplies the page number read in SecureProcessLoggingCommand.
			RecordLimitAndPagingExtension rlpe = new RecordLimitAndPagingExtension();

			return new PacketExtensions() { dform, rlpe };
		}
        #endregion

        #region Security Overrides
        public override string PolicyName()
		{
			return "reports_run";
		}
        #endregion

        #region Methods

        /// <summary>
        /// Starts from defaults, overwrites them with any submitted form values, takes the page
        /// number from the paging extension if present, queries PacketLogging and returns the
        /// dataset with that extension attached.
        /// </summary>
        public override DatasetEnabledCommandResponse SecureProcessLoggingCommand(DatasetEnabledCommandRequest p, DatasetEnabledCommandResponse responsePacket)
        {
            string domain = _sessionManager.GetDomain(p.SocketID);

            // Read in some variables
            string conversationThreadID = String.Empty;
            string primaryUserDomain = String.Empty;
            string primaryUserName = String.Empty;
            string primaryUserResource = String.Empty;
            string secondaryUserDomain = String.Empty;
            string secondaryUserName = String.Empty;
            string secondaryUserResource = String.Empty;
            string excludeExtensionFilter = String.Empty;
            string includeExtensionFilter = String.Empty;
            // These defaults apply to any value the request does not submit: no lower date bound
            // value, now as the end, -1 for the maximum, 25 per page and page 1.
            DateTime startDate = Constants.NullDateValue;
            DateTime endDate = DateTime.Now;
            // No form field sets these, so the query always gets 0 and Int32.MaxValue.
            int minSeconds = 0;
            int maxSeconds = Int32.MaxValue;
            int maxPacketsReturned = -1;
            int pageSize = 25;       

            int pageNumber = 1;

            if (p.Extensions.Contains(SecureProcessLoggingCommand_DataSubmitType))
            {
                DataSubmit ds = (DataSubmit)p.Extensions[SecureProcessLoggingCommand_DataSubmitType];
                // Every field is tested against every name, so a var submitted twice ends with its
                // last value. Convert.ToString turns a null value into an empty string,
                // Convert.ToInt32 turns null into 0, and unparsable dates or numbers make Convert
                // throw.
                foreach (DataField df in ds.Fields)
                {
                    if (df.Var.Equals("conversationThreadID"))
                    {
                        conversationThreadID = Convert.ToString(df.Value);
                    }
                    if (df.Var.Equals("primaryUserDomain"))
                    {
                        primaryUserDomain = Convert.ToString(df.Value);
                    }
                    if (df.Var.Equals("primaryUserName"))
                    {
                        primaryUserName = Convert.ToString(df.Value);
                    }
                    if (df.Var.Equals("primaryUserResource"))
                    {
                        primaryUserResource = Convert.ToString(df.Value);
                    }
                    if (df.Var.Equals("secondaryUserDomain"))
                    {
                        secondaryUserDomain = Convert.ToString(df.Value);
                    }
                    if (df.Var.Equals("secondaryUserName"))
                    {
                        secondaryUserName = Convert.ToString(df.Value);
                    }
                    if (df.Var.Equals("secondaryUserResource"))
                    {
                        secondaryUserResource = Convert.ToString(df.Value);
                    }
                    if (df.Var.Equals("startDate"))
                    {
                        startDate = Convert.ToDateTime(df.Value);
                    }
                    if (df.Var.Equals("endDate"))
                    {
                        endDate = Convert.ToDateTime(df.Value);
                    }
                    if (df.Var.Equals("maxPacketsReturned"))
                    {
                        maxPacketsReturned = Convert.ToInt32 (df.Value);
                    }                    
                    if (df.Var.Equals("pageSize"))
                    {
                        pageSize = Convert.ToInt32(df.Value);
                    }
                    if (df.Var.Equals("excludeExtensionsFilter"))
                    {
                        excludeExtensionFilter = Convert.ToString(df.Value);
                    }
                    if (df.Var.Equals("includeExtensionsFilter"))
                    {
                        includeExtensionFilter = Convert.ToString(df.Value);
                    }
                }
            }

            RecordLimitAndPagingExtension rlpe = null;

            if (p.Extensions.Contains(SecureProcessLoggingCommand_PagingExtensionType))
            {
                rlpe = (RecordLimitAndPagingExtension)p.Extensions[SecureProcessLoggingCommand_PagingExtensionType];
                pageNumber = rlpe.PageNumber;
            }

            // The paging values passed here are the submitted ones; for example pageSize 25 and
            // page 3 from the extension ask PacketLogging for that page of at most 25 rows.
            DataSet packetHistory = PacketLogging.ReadPacketLogging(-1, conversationThreadID, primaryUserDomain, primaryUserName, primaryUserResource, secondaryUserDomain, secondaryUserName, secondaryUserResource, startDate, endDate, minSeconds, maxSeconds, maxPacketsReturned, pageSize, pageNumber);

            responsePacket.Dataset = packetHistory;
            // The extension is added before its properties are set; the response holds the same
            // object, so the assignments below still appear in it.
            responsePacket.Extensions.Add(rlpe);

            rlpe.PageSize = pageSize;
            rlpe.MaxRecords = maxPacketsReturned;
            rlpe.PageNumber = pageNumber;

            return responsePacket;
        }

        /// <summary>
        /// Chooses a strategy per row from the two filters. Both non-"*" uses the include/exclude
        /// rule, exclude "*" alone keeps only included namespaces, include "*" alone strips only
        /// excluded ones, and both "*" leaves rows untouched. For example include "*" and exclude
        /// "a|b" routes every row to IncludeAllExtensions with ["a","b"].
        /// </summary>
        public static DataSet FilterExtensions(DataSet x, String includeExtensionFilter, String excludeExtensionFilter)
        {
            Boolean allow = includeExtensionFilter.Equals("*");
            Boolean block = excludeExtensionFilter.Equals("*");

            // Split on '|' always yields at least one entry; an empty filter string becomes a
            // single empty entry.
            List<String> includeNS = new List<String>(includeExtensionFilter.Split('|'));
            List<String> excludeNS = new List<String>(excludeExtensionFilter.Split('|'));

            // A null dataset, one with no tables, or an empty first table is returned as given.
            if (x != null && x.Tables.Count > 0 && x.Tables[0].Rows.Count > 0)
            {
                //Loop through each packet and filter the extensions based on the users choices
                foreach (DataRow r in x.Tables[0].Rows)
                {
                    if (!allow && !block) //none of the extensions are used as a wild card
                    {
                        // Each row's PacketXML is parsed, rewritten and stored back in place, so
                        // the caller's dataset itself is changed and also returned.
                        r["PacketXML"] = FilterExtensions(GetDoc(r["PacketXML"]), (Int32)r["PacketAuditID"], includeNS, excludeNS);
                    }
                    else if (!allow && block)
                    {
                        r["PacketXML"] = ExcludeAllExtensions(GetDoc(r["PacketXML"]), (Int32)r["PacketAuditID"], includeNS);
                    }
                    else if (allow && !block)
                    {
                        r["PacketXML"] = IncludeAllExtensions(GetDoc(r["PacketXML"]), (Int32)r["PacketAuditID"], excludeNS);
                    }
                }
            }

            return x;
        }

        /// <summary>
        /// An x element in both sets is kept. For example include "a" and exclude "a|b" leaves the
        /// "a" extensions alone and clears the "b" ones. Contains compares node references, which
        /// match because both lists were found in the same document.
        /// </summary>
        protected static String FilterExtensions(XmlDocument newPacketDoc, Int32 packetAuditID, List<String> includeNS, List<String> excludeNS)
        {
            //Find extensions that are exceptions to the exclusion rules (Rule 1 preverse specific extensions)
            List<XmlNode> includeNodes = FindExtensions(newPacketDoc, includeNS);

            //Rule 2 find extensions that need to be excluded and replaced by the cache packet id
            List<XmlNode> exclusionNodes = FindExtensions(newPacketDoc, excludeNS);

            exclusionNodes.ForEach(node =>
                {
                    if (!includeNodes.Contains(node))
                    {
                        // The namespace is read from the node and the cache extension created
                        // before RemoveAll clears the node's children and attributes; the x
                        // element itself stays in the document.
                        CreateCacheExtension(node, newPacketDoc, node.NamespaceURI, packetAuditID);
                        node.RemoveAll();
                    }
                });

            return newPacketDoc.OuterXml;
        }

        /// <summary>
        /// Collects, for each namespace in turn, the x elements in that namespace that are direct
        /// children of a message element. In XPath the unprefixed "message" only matches a message
        /// element with no namespace. A namespace listed twice adds its nodes twice.
        /// </summary>
        protected static List<XmlNode> FindExtensions(XmlDocument newPacketDoc, List<String> NS)
        {
            // List all the nodes that gets returned
            List<XmlNode> nodes = new List<XmlNode>();

            NS.ForEach(ns =>
                {
                    // A new manager per namespace rebinds the same "xmpp" prefix to the current
                    // namespace for the query.
                    XmlNamespaceManager mng = new XmlNamespaceManager(newPacketDoc.NameTable);
                    mng.AddNamespace("xmpp", ns);

                    XmlNodeList exceptionNodes = newPacketDoc.SelectNodes("//message/xmpp:x", mng);
                    IEnumerator exclde = exceptionNodes.GetEnumerator();

                    while (exclde != null && exclde.MoveNext())
                    {
                        nodes.Add((XmlNode)exclde.Current);
                    }
                });

            return nodes;
        }

        /// <summary>
        /// Clears every element named x except those FindExtensions finds for the included
        /// namespaces. GetElementsByTagName matches by qualified name anywhere in the document, not
        /// only under message, so x elements elsewhere are also cleared.
        /// </summary>
        protected static String ExcludeAllExtensions(XmlDocument newPacketDoc, Int32 packetAuditID, List<String> includeNS)
        {
            // Find the message x elements that are in the includeNS
            List<XmlNode> inclde = FindExtensions(newPacketDoc, includeNS);

            // if they aren't in the list then removed them.
            XmlNodeList allElems = newPacketDoc.GetElementsByTagName("x");
            // Nodes are gathered first because GetElementsByTagName returns a live list, and
            // changing the tree while enumerating it could disturb the walk.
            List<XmlNode> exclde = new List<XmlNode>();

            IEnumerator e = allElems.GetEnumerator();
            while (e != null && e.MoveNext())
            {
                if (!inclde.Contains((XmlNode)e.Current))
                {
                    exclde.Add((XmlNode)e.Current);
                }
            }

            exclde.ForEach(n =>
                {
                    CreateCacheExtension(n, newPacketDoc, n.NamespaceURI, packetAuditID);
                    n.RemoveAll();
                });

            return newPacketDoc.OuterXml;
        }

        /// <summary>
        /// Clears only the x extensions found in the excluded namespaces and leaves every other
        /// element as it was.
        /// </summary>
        protected static String IncludeAllExtensions(XmlDocument newPacketDoc, Int32 packetAuditID, List<String> excludeNS)
        {
            // Find the message x elements that are in the excludeNS
            List<XmlNode> exclude = FindExtensions(newPacketDoc, excludeNS);

            exclude.ForEach(node =>
                {
                    CreateCacheExtension(node, newPacketDoc, node.NamespaceURI, packetAuditID);
                    node.RemoveAll();
                });

            return newPacketDoc.OuterXml;
        }

        /// <summary>
        /// Builds a ServerCacheExtension from the namespace and packet audit ID and lets it write
        /// its properties into the packet document.
        /// </summary>
        protected static void CreateCacheExtension(XmlNode node, XmlDocument packetDoc, String ns, Int32 packetAuditID)
        {
            ServerCacheExtension sce = new ServerCacheExtension(ns, packetAuditID);
            sce.PostGetProperties(packetDoc);
        }

        /// <summary>
        /// A null packet gives an empty XmlDocument, whose OuterXml is empty, so that row's
        /// PacketXML becomes an empty string.
        /// </summary>
        private static XmlDocument GetDoc(object objPacket)
        {
            String packet = (String)objPacket;
            if (packet == null)
            {
                return new XmlDocument();
            }
            
            XmlDocument retVal = new XmlDocument();
            StringReader str = new StringReader(packet);
            XmlTextReader xtr = new XmlTextReader(str);
            // With no resolver the reader does not fetch external DTDs or entities referenced in
            // the stored packet.
            xtr.XmlResolver = null;
            retVal.Load(xtr);
            xtr.Close();
            str.Close();
            return retVal;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Display name of the command; NodeName below is the node string that identifies it.
        /// </summary>
        public override String Name
        {
            get { return "Packet History"; }
        }

        public override String NodeName
        {
            get { return "administration.logging.history.get"; }
        }
        #endregion
    }
}
