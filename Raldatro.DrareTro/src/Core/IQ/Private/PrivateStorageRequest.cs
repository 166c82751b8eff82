using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Private
{
	/// <summary>
	/// Summary description for PrivateStorageRequest.
	/// </summary>
	public class PrivateStorageRequest : IQSetPacket
	{
		public PrivateStorageRequest() : base("jabber:iq:private", typeof(IQResultResponse))
		{
		}

		/// <summary>
		/// Add a package to this object built from an XML node.
		/// </summary>
		/// <param name="packageXML"></param>
		public void AddPackage(XmlElement packageXML)
		{
			// Get existing.
			XmlElement package = this.PackageContainer;

			// Import.
			XmlNode n = package.OwnerDocument.ImportNode(packageXML, true); 
			
			// Append.
			package.AppendChild(n);		
		}

		/// <summary>
		/// Add a package to this object based on elements.
		/// </summary>
		/// <param name="packageName"></param>
		/// <param name="packageNamespace"></param>
		/// <param name="packageData"></param>
		public void AddPackage(string packageName, 
							   string packageNamespace, 
							   string packageData)
		{	
			// Validate parameters.
			if(packageName == null)
				throw new ArgumentNullException("packageName");

			if(packageNamespace == null)
				throw new ArgumentNullException("packageNamespace");

			if(packageData == null)
				throw new ArgumentNullException("packageData");

			if(packageName == String.Empty)
				throw new ArgumentException("packageName is empty");

			if(packageNamespace == String.Empty)
				throw new ArgumentException("packageNamespace is empty");

			// Create the element.
			XmlElement package = this.Payload.OwnerDocument.CreateElement(packageName, 
																			packageNamespace); 
			package.InnerText = packageData;

			// Attach to container. (You cannot attach a node to two different documents so 
			// you cant just add this to the simple query element.
			this.PackageContainer.AppendChild(package);
		}

		/// <summary>
		/// Given a name and namespace return the associated package if it exists.
		/// </summary>
		/// <param name="packageName"></param>
		/// <param name="packageNamespace"></param>
		/// <returns>Returns the package if found or null if not found.</returns>
		public XmlElement GetPackage(string packageName, string packageNamespace)
		{
			// Validate parameters.
			if(packageName == null)
				throw new ArgumentNullException("packageName");

			if(packageNamespace == null)
				throw new ArgumentNullException("packageNamespace");

			if(packageName == String.Empty)
				throw new ArgumentException("packageName is empty");

			if(packageNamespace == String.Empty)
				throw new ArgumentException("packageNamespace is empty");

			// Get the package.
			return this.PackageContainer.GetElement(packageName, packageNamespace);
		}

		/// <summary>
		/// Get XML from this object.
		/// </summary>
		/// <param name="properties"></param>
		public override void GetProperties(XmlNode properties)
		{
			// Get all properties but preserve the child nodes.
			this.GetPropertiesPreserveChildNodes(properties);
		}

		/// <summary>
		/// Determine if a package exists in this container.
		/// </summary>
		/// <param name="packageName">The name of the package expected</param>
		/// <param name="packageNamespace">The namespace of the package expected</param>
		/// <returns></returns>
		public bool PackageExists(string packageName, string packageNamespace)
		{
			// Validate parameters.
			if(packageName == null)
				throw new ArgumentNullException("packageName");

			if(packageNamespace == null)
				throw new ArgumentNullException("packageNamespace");

			if(packageName == String.Empty)
				throw new ArgumentException("packageName is empty");

			if(packageNamespace == String.Empty)
				throw new ArgumentException("packageNamespace is empty");

			// If we get anything then return true.
			return this.GetPackage(packageName, packageNamespace) != null;
		}

		/// <summary>
		/// Remove a specific package from this container.
		/// </summary>
		/// <param name="packageName">Name of the package to be removed</param>
		/// <param name="packageNamespace">Namespace of the package to be removed</param>
		public void RemovePackage(string packageName, string packageNamespace)
		{
			// Get existing.
			XmlElement package = this.PackageContainer;
			
			// Get element.
			XmlElement target = package.GetElement(packageName, packageNamespace);

			// If you got it then remove it.
			if(target != null)
				package.RemoveChild(target);
		}

		/// <summary>
		/// A handle to the container where package are stored.
		/// </summary>
		public XmlElement PackageContainer
		{
			get
			{
				// The query container is looked up each time, and the false argument is passed to
				// GetCreateElement unchanged.
				return this.Payload.GetCreateElement("query", 
														"jabber:iq:private", 
														false);
			}
		}
	}
}
