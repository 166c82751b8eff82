/*
 * Collects the namespace URIs of many XMPP extensions as string constants in one place, so packet
 * and extension classes can build and match XML without repeating literals. Other classes use them
 * when they create elements, as StreamInitiationResponse does with StreamInitiation and
 * FeatureNegotation, and when they compare an XmlNode's NamespaceURI, as
 * PacketExpirationProperties does with MessageExpiration. Those comparisons use ordinary string
 * equality, so a value must match the wire form exactly, case and trailing characters included.
 * Because these are const fields, the compiler copies each value into every assembly that uses it,
 * so changing a value has no effect on other assemblies until they are rebuilt.
 */
using System;

namespace Raldatro.DrareTro.Core
{
	/// <summary>
	/// Deriving from RegisteredXMPPNamespaces makes the core stream constants (ResourceBinding,
	/// SASL, SessionRequest, TLS) reachable through this class's name as well, so callers can take
	/// every namespace from one type. Register and InBandRegistration hold the same string, so code
	/// that compares against either one behaves the same way, and a C# switch cannot use both as
	/// case labels, since two case labels with one constant value do not compile. Because each
	/// value is fixed at compile time, these constants can serve as switch labels and attribute
	/// arguments.
	/// </summary>
	public class RegisteredJabberNamespaces : RegisteredXMPPNamespaces
	{
		//xmlns='jabber:iq:agent'
		//http://www.jabber.org/jeps/jep-0094.html
		public const string Agent = "jabber:iq:agent";

		//xmlns='jabber:iq:agents'
		//http://www.jabber.org/jeps/jep-0094.html
		public const string Agents = "jabber:iq:agents";

		//xmlns='jabber:iq:auth'
		//http://www.jabber.org/jeps/jep-0078.html
		public const string Auth = "jabber:iq:auth";

		//xmlns='jabber:iq:autoupdate'
		//http://www.jabber.org/jeps/jep-0106.html
		public const string AutoUpdate = "jabber:iq:autoupdate";

		//xmlns='jabber:iq:avatar'
		//http://www.jabber.org/jeps/jep-0008.html
		public const string Avatar = "jabber:iq:avatar";

		//xmlns='jabber:x:avatar'
		//http://www.jabber.org/jeps/jep-0008.html
		public const string AvatarPresence = "jabber:x:avatar";

		//xmlns='storage:client:avatar'
		//http://www.jabber.org/jeps/jep-0008.html#vsinband
		public const string AvatarStorage = "storage:client:avatar";

		//xmlns='storage:bookmarks'
		//http://www.jabber.org/jeps/jep-0048.html
		public const string BookMarks = "storage:bookmarks";

		//xmlns='jabber:iq:browse'
		//http://www.jabber.org/jeps/jep-0011.html
		public const string Browse = "jabber:iq:browse";

		//xmlns='http://jabber.org/protocol/bytestreams'
		//http://www.jabber.org/jeps/jep-0065.html
		public const string ByteStreams = "http://jabber.org/protocol/bytestreams";

		//xmlns='http://jabber.org/protocol/chatstates'
		public const string ChatStateNotification = "http://jabber.org/protocol/chatstates";

		//xmlns='http://jabber.org/protocol/commands'
		//http://www.jabber.org/jeps/jep-0050.html
		public const string Commands = "http://jabber.org/protocol/commands";

		//jabber:component:accept
		//http://www.jabber.org/jeps/jep-0114.html
		public const string ComponentAccept = "jabber:component:accept";

		//jabber:component:connect
		//http://www.jabber.org/jeps/jep-0114.html
		public const string ComponentConnect = "jabber:component:connect";

		//xmlns='http://jabber.org/protocol/compress'
		//http://www.jabber.org/jeps/jep-0138.html#compression
		public const string Compression = "http://jabber.org/protocol/compress";

		//xmlns='http://jabber.org/features/compress`
		//http://www.jabber.org/jeps/jep-0115.html#advertising
		public const string CompressionFeature = "http://jabber.org/features/compress";

		//xmlns='jabber:x:conference'
		//http://www.jabber.org/jeps/jep-0045.html#invite
		public const string Conference = "jabber:x:conference";

		//xmlns='jabber:x:data'
		//http://www.jabber.org/jeps/jep-0004.html
		//http://www.jabber.org/jeps/jep-0045.html
		//http://www.jabber.org/jeps/jep-0095.html
		public const string Data = "jabber:x:data";

		//xmlns='jabber:x:delay'
		//http://www.xmpp.org/extensions/xep-0091.html
		public const string Delay = "jabber:x:delay";

		//xmlns='http://jabber.org/protocol/disco#info'
		//http://www.jabber.org/jeps/jep-0030.html
		public const string DiscoveryInfo = "http://jabber.org/protocol/disco#info";

		//xmlns='http://jabber.org/protocol/disco#items'
		//http://www.jabber.org/jeps/jep-0030.html
		public const string DiscoveryItems = "http://jabber.org/protocol/disco#items";

		//xmlns='http://jabber.org/protocol/caps'
		//http://www.jabber.org/jeps/jep-0115.html
		public const string EntityCapabilities = "http://jabber.org/protocol/caps";

		//xmlns='http://jabber.org/protocol/address'
		//http://jabber.org/protocol/extdisco
		public const string ExtendedStanzaAddressing = "http://jabber.org/protocol/address";

		//xmlns='http://jabber.org/protocol/feature-neg'
		//http://www.jabber.org/jeps/jep-0020.html
		public const string FeatureNegotation = "http://jabber.org/protocol/feature-neg";

		//xmlns='http://jabber.org/protocol/si/profile/file-transfer'
		//http://www.jabber.org/jeps/jep-0096.html
		public const string FileTransfer = "http://jabber.org/protocol/si/profile/file-transfer";

		//xmlns='http://jabber.org/protocol/offline'
		//http://www.jabber.org/jeps/jep-0013.html
		public const string FlexibleOfflineMessageRetrival = "http://jabber.org/protocol/offline";

		//xmlns='http://jabber.org/protocol/ibb'
		//http://www.jabber.org/jeps/jep-0047.html
		public const string InBandByteStream = "http://jabber.org/protocol/ibb";

		//xmlns='jabber:iq:register'
		//http://www.jabber.org/jeps/jep-0077.html
		public const string InBandRegistration = "jabber:iq:register";

		//xmlns='jabber:client'
		//http://www.xmpp.org/extensions/xep-0001.html
		public const string JabberClient = "jabber:client";

		//xmlns='http://jabber.org/protocol/langtrans'
		//http://www.jabber.org/jeps/jep-0071.html
		public const string LanguageTranslation = "http://jabber.org/protocol/langtrans";

		//xmlns='http://jabber.org/protocol/langtrans#items'
		//http://www.jabber.org/jeps/jep-0062.html
		public const string LanguageTranslationItems = "http://jabber.org/protocol/langtrans#items";

		//xmlns='jabber:iq:last'
		//http://www.jabber.org/jeps/jep-0012.html
		public const string Last = "jabber:iq:last";

		//xmlns='jabber:x:event'
		//http://www.jabber.org/jeps/jep-0022.html
		public const string MessageEvents = "jabber:x:event";

		//xmlns='jabber:x:expire'
		//http://jabber.org/jeps/jep-0023.html
		public const string MessageExpiration = "jabber:x:expire";

		//xmlns='http://www.xmpp.org/extensions/xep-0184.html#ns'
		//http://www.xmpp.org/extensions/xep-0184.html
		public const string MessageReceipts = "http://www.xmpp.org/extensions/xep-0184.html#ns";

		//xmlns='http://jabber.org/protocol/muc'
		//http://www.jabber.org/jeps/jep-0045.html
		public const string MultiUserChat = "http://jabber.org/protocol/muc";

		//xmlns='http://jabber.org/protocol/muc#admin'
		//http://www.jabber.org/jeps/jep-0045.html
		public const string MultiUserChatAdmin = "http://jabber.org/protocol/muc#admin";

		//xmlns='http://jabber.org/protocol/muc#owner'
		//http://www.jabber.org/jeps/jep-0045.html
		public const string MultiUserChatOwner = "http://jabber.org/protocol/muc#owner";

		//xmlns='http://jabber.org/protocol/muc#user'
		//http://www.jabber.org/jeps/jep-0045.html
		public const string MultiUserChatUser = "http://jabber.org/protocol/muc#user";

		//xmlns='jabber:x:oob'
		//http://www.xmpp.org/extensions/xep-0066.html#oob-xdata
		public const string OOB2 = "jabber:x:oob";

		//xmlns='jabber:iq:oob'
		//http://www.ipswitch.com/Support/IM/protocol/jabberbeans/jep-0066.asp
		public const string OutOfBandData = "jabber:iq:oob";

		//xmlns='jabber:x:encrypted'
		//http://www.jabber.org/jeps/jep-0027.html
		public const string PGP = "jabber:x:encrypted";

		//xmlns='jabber:x:signed'
		//http://www.jabber.org/jeps/jep-0027.html
		public const string PGPSignatures = "jabber:x:signed";

		//xmlns='urn:xmpp:ping'
		//http://www.xmpp.org/extensions/xep-0199.html
		public const string Ping = "urn:xmpp:ping";

		//xmlns='jabber:iq:privacy'
		//http://www.jabber.org/jeps/jep-0016.html
		public const string Privacy = "jabber:iq:privacy";

		//xmlns='jabber:iq:private'
		//http://www.jabber.org/jeps/jep-0049.html
		public const string PrivateStorage = "jabber:iq:private";

		//xmlns='jabber:iq:pass'
		//http://jabber.org/protocol/socks5-proxy
		public const string ProxyAcceptSocketService = "jabber:iq:pass";

		//xmlns='http://jabber.org/protocol/pubsub'
		//http://www.jabber.org/jeps/jep-0060.html
		public const string PublishSubscribe = "http://jabber.org/protocol/pubsub";

		//xmlns='http://jabber.org/protocol/pubsub#event'
		//http://www.jabber.org/jeps/jep-0060.html
		public const string PublishSubscribeEvent = "http://jabber.org/protocol/pubsub#event";

		//xmlns='http://jabber.org/protocol/pubsub#owner'
		//http://www.jabber.org/jeps/jep-0060.html
		public const string PublishSubscribeOwner = "http://jabber.org/protocol/pubsub#owner";

		//xmlns='jabber:iq:register'
		//http://www.jabber.org/jeps/jep-0077.html
		public const string Register = "jabber:iq:register";

		//xmlns='jabber:iq:roster'
		//http://www.jabber.org/jeps/jep-0093.html
		public const string Roster = "jabber:iq:roster";

		//xmlns='jabber:x:roster'
		//http://www.jabber.org/jeps/jep-0144.html
		public const string RosterItemExchange = "jabber:x:roster";

		//xmlns='jabber:iq:rpc'
		//http://www.jabber.org/jeps/jep-0009.html
		public const string RPC = "jabber:iq:rpc";

		//xmlns='jabber:iq:search'
		//http://www.jabber.org/jeps/jep-0055.html
		public const string Search = "jabber:iq:search";

		//jabber:server
		//http://www.jabber.org/jeps/jep-0114.html
		public const string Server = "jabber:server";

		//xmlns='http://jabber.org/protocol/si'
		//http://www.jabber.org/jeps/jep-0095.html
		public const string StreamInitiation = "http://jabber.org/protocol/si";

		//xmlns='jabber:iq:time'
		//http://www.jabber.org/jeps/jep-0090.html
		public const string Time = "jabber:iq:time";

		//xmlns='vcard-temp'
		//http://www.jabber.org/jeps/jep-0054.html
		public const string VCard = "vcard-temp";

		//xmlns='vcard-temp:x:update'
		//http://www.jabber.org/jeps/jep-0153.html
		public const string VCardUpdate = "vcard-temp:x:update";

		//xmlns='jabber:iq:version'
		//http://www.jabber.org/jeps/jep-0092.html
		public const string Version = "jabber:iq:version";

		//http://www.w3.org/1999/xhtml	<html xmlns="http://www.w3.org/1999/xhtml">
		//http://www.xmpp.org/extensions/xep-0071.html
		public const string Xhtml = "http://www.w3.org/1999/xhtml";

		//http://jabber.org/protocol/xhtml-im	<message type="chat">
		//http://www.xmpp.org/extensions/xep-0071.html
		public const string XhtmlIM = "http://jabber.org/protocol/xhtml-im";

		/// <summary>
		/// The protected constructor keeps other code from creating instances while still letting a
		/// derived class add its own namespace constants and reach these ones by its own name, as
		/// this class does with RegisteredXMPPNamespaces.
		/// </summary>
		protected RegisteredJabberNamespaces()
		{
		}
	}
}
