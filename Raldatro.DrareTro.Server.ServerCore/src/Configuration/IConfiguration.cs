using System.Xml;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
	/// <summary>
	///	This is the interface that every Configuration class in the system
	/// must implement.
	/// </summary>
	public interface IConfiguration
	{
		/// <summary>
		///	Sets the properties of the configuration class from the configuration
		/// element found in the DrareTro.Config file.
		/// </summary>
		/// <param name="configurationElement"></param>
		void SetProperties(XmlElement configurationElement); 



		/// <summary>
		///	Gets the properties from this class and places them into the configurationElement
		/// passed in.  
		/// </summary>
		/// <param name="configurationElement">The DrareTro.Config file element to set with the properties in this class</param>
		void GetProperties(XmlElement configurationElement);
	}
}
