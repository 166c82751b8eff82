/*
 * Shared base for SASL packets. It turns on HideCultureInfo at construction, reports the SASL
 * packet type, and returns null instead of building an error response; its property overrides only
 * defer to Packet.
 */
using System.Xml;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.SASL
{
	public abstract class SASLPacket : Packet
	{
		public const string SASL_NAMESPACE_URN = RegisteredXMPPNamespaces.SASL;

		public SASLPacket()
		{
			HideCultureInfo = true;
		}

		#region Methods...
		public override Packet CreateErrorResponsePacket(XMPPException ex)
		{
			return null;
		}

		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);
		}
		#endregion

		#region Properties...
		public override Packet.TypeOfPacketEnum TypeOfPacket
		{
			get
			{
				return Packet.TypeOfPacketEnum.SASL;
			}
		}
		#endregion
	}
}
