using System;
using System.Reflection;
using System.Xml;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
	public static class CustomConfiguration
	{
		/// <summary>
		/// Missing attributes read as empty; without assemblypath the type resolves by name alone.
		/// Unknown types throw, and the type needs a parameterless constructor.
		/// </summary>
		public static object CreateInstanceFromElement(XmlElement element)
		{
			string typeName = element.GetAttribute("configurationtype");
			string assemblyPath = element.GetAttribute("assemblypath");
			Type type = assemblyPath.Length == 0
				? Type.GetType(typeName, true)
				: Assembly.LoadFrom(assemblyPath).GetType(typeName, true);
			return Activator.CreateInstance(type);
		}
	}

	public class CertificateConfig
	{
		public const string ElementName = "certificate";
	}
}
