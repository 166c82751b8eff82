// Stand-in for the Configuration Management Application Block's IConfigurationSectionHandlerWriter.
using System.Configuration;
using System.Xml;

namespace Microsoft.ApplicationBlocks.ConfigurationManagement
{
	public interface IConfigurationSectionHandlerWriter : IConfigurationSectionHandler
	{
		XmlNode Serialize(object value);
	}
}
