/*
 * Reads the direct child elements named "dataAccessProvider" of a configuration section into a
 * Hashtable. Each entry maps the element's alias attribute to a ProviderAlias, which holds that
 * element's assembly and type names without changing them.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Xml;

namespace Raldatro.DrareTro.Server.ServerCore.DataAccess
{
	public class DataAccessConfiguration : IConfigurationSectionHandler
	{
		#region IConfigurationSectionHandler Members
		public virtual object Create(object parent, object configContext, XmlNode section)
		{
			Hashtable registeredTypes = new Hashtable();
			XmlNodeList providerList = section.SelectNodes("dataAccessProvider");
			foreach(XmlNode providerNode in providerList)
			{
				// A single element missing any of the three attributes throws, and the whole
				// section fails along with any entries already read.
				if (providerNode.Attributes["alias"] == null)
				{
					throw new InvalidOperationException("The 'dataAccessProvider' node must contain an attribute named 'alias' with the alias name for the provider.");
				}

				if (providerNode.Attributes["assembly"] == null)
				{
					throw new InvalidOperationException("The 'dataAccessProvider' node must contain an attribute named 'assembly' with the name of the assembly containing the provider.");
				}

				if (providerNode.Attributes["type"] == null)
				{
					throw new InvalidOperationException("The 'dataAccessProvider' node must contain an attribute named 'type' with the full name of the type for the provider.");
				}

				// Assigning through the indexer means a repeated alias replaces the earlier entry,
				// so the last element wins. The attribute values are not checked, so empty strings
				// are accepted.
				registeredTypes[providerNode.Attributes["alias"].Value]
					= new ProviderAlias(
					providerNode.Attributes["assembly"].Value,
					providerNode.Attributes["type"].Value);
			}

			// A section with no provider elements yields an empty Hashtable rather than null.
			return registeredTypes;
		}

		#endregion
	}

	public class ProviderAlias
	{
		private string _assemblyName;
		private string _typeName;

		public ProviderAlias(string assemblyName, string typeName)
		{
			_assemblyName = assemblyName;
			_typeName = typeName;
		}

		public string AssemblyName
		{
			get
			{
				return _assemblyName;
			}
		}

		public string TypeName
		{
			get
			{
				return _typeName;
			}
		}
	}
}
