using System.Xml;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Core;

namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// This command is the base class for reading system data
	/// </summary>
	[AsynchronousPacket(typeof(DatasetEnabledCommandRequest))]
	public class DatasetEnabledCommandRead : DatasetEnabledCommandRequest
	{
		/// <summary>
		/// The default constructor required by the packet factory
		/// </summary>
		public DatasetEnabledCommandRead()
		{
		}

		/// <summary>
		/// Add the dataset reader specific data to the xml node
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
