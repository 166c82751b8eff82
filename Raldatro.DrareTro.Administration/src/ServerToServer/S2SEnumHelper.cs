/*
 * Turns server-to-server enumeration values into display strings. There is one GetFriendlyName
 * overload per enumeration, each a switch that returns a localized string from
 * ResourceManager.S2S. Any value a switch does not list, including an integer cast to the
 * enumeration that names no member, falls through to the literal "Unknown". That fallback is not
 * localized. All members are static and nothing is stored.
 */
using System;
using Raldatro.DrareTro.Resources;

namespace Raldatro.DrareTro.Administration.ServerToServer
{
	public sealed class S2SEnumHelper
	{
        /// <summary>
        /// Plain, DigestMD5 and None have strings; every other value reads as "Unknown".
        /// </summary>
        public static String GetFriendlyName(S2SAuthenticationMode authMode)
        {
            switch (authMode)
            {
                case S2SAuthenticationMode.Plain:
                {
                    return ResourceManager.S2S.AuthenticationPlainFriendlyName;
                }
                case S2SAuthenticationMode.DigestMD5:
                {
                    return ResourceManager.S2S.AuthenticationDigestMD5FriendlyName;
                }
                case S2SAuthenticationMode.None:
                {
                    return ResourceManager.S2S.AuthenticationNoneFriendlyName;
                }
            }
            return "Unknown";
        }

        /// <summary>
        /// Only ManagedRoster, Router and Standard are listed, each with its ConnectionType
        /// resource string.
        /// </summary>
        public static String GetFriendlyName(S2SConnectionCategory category)
        {
            switch (category)
            {
                case S2SConnectionCategory.ManagedRoster:
                {
                    return ResourceManager.S2S.ConnectionTypeManagedRosterFriendlyName;
                }
                case S2SConnectionCategory.Router:
                {
                    return ResourceManager.S2S.ConnectionTypeRouterFriendlyName;
                }
                case S2SConnectionCategory.Standard:
                {
                    return ResourceManager.S2S.ConnectionTypeStandardFriendlyName;
                }
            }
            return "Unknown";
        }

        /// <summary>
        /// Only Incoming and Outgoing are listed.
        /// </summary>
        public static String GetFriendlyName(S2SConnectionDirection direction)
        {
            switch (direction)
            {
                case S2SConnectionDirection.Incoming:
                {
                    return ResourceManager.S2S.ConnectionDirectionIncomingFriendlyName;
                }
                case S2SConnectionDirection.Outgoing:
                {
                    return ResourceManager.S2S.ConnectionDirectionOutgoingFriendlyName;
                }
            }
            return "Unknown";
        }

        /// <summary>
        /// The labels follow the resource names, not the member names: Closed shows the Ending
        /// string and Opened the Opening string.
        /// </summary>
        public static String GetFriendlyName(S2SConnectionState state)
        {
            switch (state)
            {
                case S2SConnectionState.Active:
                {
                    return ResourceManager.S2S.ConnectionStateActiveFriendlyName;
                }
                case S2SConnectionState.Closed:
                {
                    return ResourceManager.S2S.ConnectionStateEndingFriendlyName;
                }
                case S2SConnectionState.Opened:
                {
                    return ResourceManager.S2S.ConnectionStateOpeningFriendlyName;
                }
            }
            return "Unknown";
        }

        /// <summary>
        /// A connection group's state reuses the ConnectionState resource strings, so Disabled,
        /// Idle and InUse share that family with the per-connection states above.
        /// </summary>
        public static String GetFriendlyName(S2SDomainPairConnectionGroupState state)
        {
            switch (state)
            {
                case S2SDomainPairConnectionGroupState.Disabled:
                {
                    return ResourceManager.S2S.ConnectionStateDisabledFriendlyName;
                }
                case S2SDomainPairConnectionGroupState.Idle:
                {
                    return ResourceManager.S2S.ConnectionStateIdleFriendlyName;
                }
                case S2SDomainPairConnectionGroupState.InUse:
                {
                    return ResourceManager.S2S.ConnectionStateInUseFriendlyName;
                }
            }
            return "Unknown";
        }

        /// <summary>
        /// DNS, Direct and XMPPDNS each map to their own AddressType resource string.
        /// </summary>
        public static String GetFriendlyName(S2SOutgoingConnectionType type)
        {
            switch (type)
            {
                case S2SOutgoingConnectionType.DNS:
                {
                    return ResourceManager.S2S.AddressTypeDNSFriendlyName;
                }
                case S2SOutgoingConnectionType.Direct:
                {
                    return ResourceManager.S2S.AddressTypeDirectFriendlyName;
                }
                case S2SOutgoingConnectionType.XMPPDNS:
                {
                    return ResourceManager.S2S.AddressTypeXmppDnsFriendlyName;
                }
            }
            return "Unknown";
        }
    }
}
