// Stand-in for the Configuration Management Application Block's ConfigurationManager with XML file storage.
using System;
using System.Configuration;
using System.IO;
using System.Xml;

namespace Microsoft.ApplicationBlocks.ConfigurationManagement
{
	/// <summary>
	/// Reads and writes a section kept as /configuration/{section}/* in an XML file. The app config names the
	/// section's handler in configSections and the file in
	/// applicationConfigurationManagement/configSection[@name]/configProvider/@path (default Configuration.xml,
	/// relative to the current directory).
	/// </summary>
	public static class ConfigurationManager
	{
		public static object Read(string sectionName)
		{
			string path;
			IConfigurationSectionHandlerWriter handler = GetHandler(sectionName, out path);
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			XmlNode section = doc.SelectSingleNode("/configuration/" + sectionName);
			if (section == null)
				throw new ConfigurationErrorsException("The section " + sectionName + " is not in " + path + ".");
			XmlNode content = section.SelectSingleNode("*");
			return handler.Create(null, null, content ?? section);
		}

		public static void Write(string sectionName, object value)
		{
			string path;
			IConfigurationSectionHandlerWriter handler = GetHandler(sectionName, out path);
			XmlDocument doc = new XmlDocument();
			if (File.Exists(path))
				doc.Load(path);
			else
				doc.AppendChild(doc.CreateElement("configuration"));
			XmlNode section = doc.DocumentElement.SelectSingleNode(sectionName)
				?? doc.DocumentElement.AppendChild(doc.CreateElement(sectionName));
			while (section.HasChildNodes)
				section.RemoveChild(section.FirstChild);
			section.AppendChild(doc.ImportNode(handler.Serialize(value), true));
			doc.Save(path);
		}

		private static IConfigurationSectionHandlerWriter GetHandler(string sectionName, out string path)
		{
			XmlDocument appConfig = new XmlDocument();
			appConfig.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
			XmlAttribute type = (XmlAttribute)appConfig.SelectSingleNode(
				"/configuration/configSections//section[@name='" + sectionName + "']/@type");
			if (type == null)
				throw new ConfigurationErrorsException("The app config declares no section " + sectionName + ".");
			XmlAttribute file = (XmlAttribute)appConfig.SelectSingleNode(
				"/configuration/applicationConfigurationManagement/configSection[@name='" + sectionName + "']/configProvider/@path");
			path = Path.GetFullPath(file == null ? "Configuration.xml" : file.Value);
			return (IConfigurationSectionHandlerWriter)Activator.CreateInstance(Type.GetType(type.Value, true));
		}
	}
}
