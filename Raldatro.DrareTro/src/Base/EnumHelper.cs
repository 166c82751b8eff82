/*
 * Converts enum values to and from their string forms: persistable modes to and from "Packet" and
 * "Clone", and stream namespace types to and from the jabber namespace URIs. Input it does not
 * recognise falls back to a default instead of throwing. For modes the default is Clone, and for
 * namespaces it is Unknown.
 */
using System;

namespace Raldatro.DrareTro.Base
{
	/// <summary>
	/// Summary description for EnumHelper.
	/// </summary>
	public class EnumHelper
	{
		public static string PersistableModeEnumToString(PersistableModeEnum persistableMode)
		{
			switch (persistableMode)
			{
				case PersistableModeEnum.Packet:
					return "Packet";
				case PersistableModeEnum.Clone:
				// Clone and any value outside the enum both map to "Clone".
				default:
					return "Clone";
			}
		}
		public static PersistableModeEnum StringToPersistableModeEnum(string persistableMode)
		{
			switch (persistableMode)
			{
				case "Packet":
					return PersistableModeEnum.Packet;
				case "Clone":
					return PersistableModeEnum.Clone;
				// Matching is case-sensitive, so "packet" gives Clone, as do null and any other
				// text.
				default:
					return PersistableModeEnum.Clone;
			}
		}

		public static StreamNamespaceEnum NamespaceStringToStreamNamespaceEnum(string namespaceURIString)
		{
			// The URI is lower-cased before matching, so "Jabber:Client" gives Client. A null
			// argument throws at this point.
			switch (namespaceURIString.ToLower())
			{
				case "jabber:client":
					return StreamNamespaceEnum.Client;
				case "jabber:server":
					return StreamNamespaceEnum.Server;
				case "jabber:component:accept":
					return StreamNamespaceEnum.ComponentAccept;
				case "jabber:component:connect":
					return StreamNamespaceEnum.ComponentConnect;
				default:
					return StreamNamespaceEnum.Unknown;
			}
		}
		public static string StreamNamespaceEnumToNamespaceString(StreamNamespaceEnum nsType)
		{
			switch (nsType)
			{
				case StreamNamespaceEnum.Client:
					return "jabber:client";
				case StreamNamespaceEnum.Server:
					return "jabber:server";
				case StreamNamespaceEnum.ComponentConnect:
					return "jabber:component:connect";
				case StreamNamespaceEnum.ComponentAccept:
					return "jabber:component:accept";
				// Unknown maps to an empty string, but a value outside the enum maps to null.
				case StreamNamespaceEnum.Unknown:
					return string.Empty;
				default:
					return null;
			}
		}
	}
}
