/*
 * Holds a fixed table of service discovery identities as shared static instances. Each identity is
 * a pair of category and type strings, such as client/pc or gateway/sms. IdentityType stores the
 * pair and compares two identities by category and type, ignoring case and surrounding whitespace.
 * Its CompareTo result works as a match test: 0 means the same identity, and the other values only
 * say whether the category matched.
 */
using System;

namespace Raldatro.DrareTro.Core.IQ.Disco
{
	/// <summary>   Defines the type of an identity exposed publically.
	/// 			</summary>
	public class RegisteredDiscoCategories
	{
		/// <summary>
		/// The first argument is the category and the second is the type. Each entry is one shared
		/// instance whose public fields can be reassigned, and any such change is seen by every
		/// user of that entry.
		/// </summary>
		public static readonly IdentityType Automation_CommandList = new IdentityType("automation", "command-list");
		public static readonly IdentityType Automation_CommandNode = new IdentityType("automation", "command-node");
		public static readonly IdentityType Automation_Translation = new IdentityType("automation", "translation");
		public static readonly IdentityType Client_Bot = new IdentityType("client", "bot");
		public static readonly IdentityType Client_Console = new IdentityType("client", "console");
		public static readonly IdentityType Client_Handheld = new IdentityType("client", "handheld");
		public static readonly IdentityType Client_PC = new IdentityType("client", "pc");
		public static readonly IdentityType Client_Phone = new IdentityType("client", "phone");
		public static readonly IdentityType Client_Web = new IdentityType("client", "web");
		public static readonly IdentityType Collaboration_Whiteboard = new IdentityType("collaboration", "whiteboard");
		public static readonly IdentityType Conference_IRC = new IdentityType("conference", "irc");
		public static readonly IdentityType Conference_Text = new IdentityType("conference", "text");
		public static readonly IdentityType Directory_S2S = new IdentityType("directory", "s2s");
		public static readonly IdentityType Directory_Server = new IdentityType("directory", "server");
		public static readonly IdentityType Directory_User = new IdentityType("directory", "user");
		public static readonly IdentityType Gateway_AIM = new IdentityType("gateway", "aim");
		public static readonly IdentityType Gateway_GaduGadu = new IdentityType("gateway", "gadu-gadu");
		public static readonly IdentityType Gateway_ICQ = new IdentityType("gateway", "icq");
		public static readonly IdentityType Gateway_MSN = new IdentityType("gateway", "msn");
		public static readonly IdentityType Gateway_SMS = new IdentityType("gateway", "sms");
		public static readonly IdentityType Gateway_SMTP = new IdentityType("gateway", "smtp");
		public static readonly IdentityType Gateway_Yahoo = new IdentityType("gateway", "yahoo");
		public static readonly IdentityType Headling_RSS = new IdentityType("headline", "rss");
		public static readonly IdentityType Proxy_ByteStreams = new IdentityType("proxy", "bytestreams");
		public static readonly IdentityType PubSub_CollectionNode = new IdentityType("pubsub", "collection");
		public static readonly IdentityType PubSub_Generic = new IdentityType("pubsub", "generic");
		public static readonly IdentityType PubSub_LeafNode = new IdentityType("pubsub", "leaf");
		public static readonly IdentityType S2S_Admin = new IdentityType("administration", "s2s");
		public static readonly IdentityType Server_IM = new IdentityType("server", "im");
	}

	/// <summary>   IdentityType contains the identity of a particular Disco category.
	/// 			</summary>
	/// <remarks>   This class provides an interface suitable for comparing identity element and usage 
	/// in an array.
	/// 			</remarks>
	public class IdentityType : System.IComparable
	{
		/// <summary>
		/// These fields are not validated. CompareTo calls ToLower on them, so a null category or
		/// type makes any comparison throw.
		/// </summary>
		public string category;
		public string type;
		public IdentityType(string cat, string t)
		{
			category = cat;
			type = t;
		}
		/// <summary>
		/// The argument is cast directly, so a non-IdentityType throws InvalidCastException and
		/// null throws NullReferenceException. It returns -1 when the categories differ, 0 when
		/// both category and type match, and 1 when only the category matches. For example,
		/// Client_PC compared with new IdentityType(" Client", "PC") gives 0, with Client_Web gives
		/// 1, and with Server_IM gives -1.
		/// </summary>
		public int CompareTo(object obj)
		{
			IdentityType toCompare = (IdentityType)obj;

			if (!toCompare.category.ToLower().Trim().Equals(this.category.ToLower().Trim()))
				return -1;

			if (toCompare.type.ToLower().Trim().Equals(this.type.ToLower().Trim()))
				return 0;
			return 1;
		}
	}
}
