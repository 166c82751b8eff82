using System.Xml;
using Raldatro.DrareTro.Core;

namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// Registered under DatasetEnabledCommandRead, like DatasetEnabledCommandReadUsers.
	/// </summary>
	[AsynchronousPacket(typeof(DatasetEnabledCommandRead))]
	public class DatasetEnabledCommandReadPolicies : DatasetEnabledCommandRead
	{
		/// <summary>
		/// Parameterless constructor, as the packet factory needs for the other read packets.
		/// </summary>
		public DatasetEnabledCommandReadPolicies()
		{
		}

		public override void GetProperties(XmlNode properties)
		{
		}

		/// <summary>
		/// Determines wether or not this packet matches the node name
		/// </summary>
		/// <param name="XML"></param>
		/// <returns></returns>
		public override bool MatchesXML(XmlDocument XML)
		{
			return false;
		}
	}
}
