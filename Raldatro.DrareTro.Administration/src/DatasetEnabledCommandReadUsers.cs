using System.Xml;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Core;

namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// Reads users from the database
	/// </summary>
	[AsynchronousPacket(typeof(DatasetEnabledCommandRead))]
	public class DatasetEnabledCommandReadUsers : DatasetEnabledCommandRead
	{
		/// <summary>
		/// Default constructor use by the packet factory
		/// </summary>
		public DatasetEnabledCommandReadUsers()
		{
		}

		/// <summary>
		/// Add the data set to the generic command request packet
		/// </summary>
		/// <param name="properties"></param>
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
