/*
 * Holds the settings a gateway needs to reach its database and to name itself as a service, on top
 * of the base gateway settings, and maps them to and from XML attributes. On write, the base class
 * adds its attributes to the element first, then GetProperties adds seven more to the same
 * element. On read, the base parses the string first, then the string is parsed again and the same
 * seven attributes are read from its root element. Field initializers supply defaults, but the
 * constructor replaces the service name and required database version with the values it is given.
 */
using System.Xml;
using Raldatro.DrareTro.Server.ServerCore;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.ServerCore.Configuration
{
	public class DatabaseEnabledGatewayConfig : GatewayConfig
	{
		/// <summary>
		/// Stays false until it is set or read from XML.
		/// </summary>
		bool _serviceMessages;
		string _connectionString = "Integrated Security=SSPI;Initial Catalog=DraretroDB;Data Source=(local)";
		string _dataHelperAssembly = "Raldatro.DrareTro.Server.ServerCore.dll";
		string _dataHelperTypeName = "Raldatro.DrareTro.Server.ServerCore.DataAccess.SQLServerDataAccessHelper";
		string _dataHelperTypeVersion = "MSSQLServer2000";
		string _serviceName = "Custom DrareTro Gateway";
		string _requiredDatabaseVersion = "24.0.0.0";

		public DatabaseEnabledGatewayConfig(string prefix, string defaultGatewayPath, string defaultTypeName, string defaultConfigType, string defaultServiceName, string defaultRequiredDatabaseVersion) :
			base(prefix, defaultGatewayPath, defaultTypeName, defaultConfigType)
		{
			this._serviceName = defaultServiceName;
			this._requiredDatabaseVersion = defaultRequiredDatabaseVersion;
		}

		public string RequiredDatabaseVersion
		{
			get { return _requiredDatabaseVersion; }
			set { _requiredDatabaseVersion = value; }
		}

		public bool ServiceMessages
		{
			get { return _serviceMessages; }
			set { _serviceMessages = value; }
		}

		public string ServiceName
		{
			get { return _serviceName; }
			set { _serviceName = value;}
		}

		public string ConnectionString
		{
			get {return _connectionString;}
			set {_connectionString = value;}
		}

		public string DataHelperAssembly
		{
			get {return _dataHelperAssembly;}
			set {_dataHelperAssembly = value;}
		}

		public string DataHelperTypeName
		{
			get {return _dataHelperTypeName;}
			set {_dataHelperTypeName = value;}
		}
		
		public string DataHelperTypeVersion
		{
			get {return _dataHelperTypeVersion;}
			set {_dataHelperTypeVersion = value;}
		}

		/// <summary>
		/// Runs the base serialization first so that both sets of attributes end up on one element.
		/// </summary>
		public override void AppendProperties(XmlElement element)
		{
			base.AppendProperties (element);
			GetProperties(element);
		}

		/// <summary>
		/// Attribute names here must match the ones read in SetProperties(XmlElement); the boolean
		/// is written with ToString as "True" or "False".
		/// </summary>
		public void GetProperties(XmlElement xml)
		{
			xml.SetAttribute("connectionstring", _connectionString);
			xml.SetAttribute("datahelperassembly", _dataHelperAssembly);
			xml.SetAttribute("datahelpertypename", _dataHelperTypeName);
			xml.SetAttribute("datahelpertypeversion", _dataHelperTypeVersion);
			xml.SetAttribute("servicename", _serviceName);
			xml.SetAttribute("servicemessages", _serviceMessages.ToString());
			xml.SetAttribute("requireddatabaseversion", _requiredDatabaseVersion);
		}

		/// <summary>
		/// Both the base class and this override parse the same string, and each reads its own
		/// attributes from the root element.
		/// </summary>
		public override void SetProperties(string xml)
		{
			base.SetProperties (xml);

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);

			SetProperties(doc.DocumentElement);
		}

		/// <summary>
		/// Every field is overwritten, and XmlElement.GetAttribute returns an empty string for a
		/// missing attribute, so an absent attribute replaces the default with "" rather than
		/// keeping it.
		/// </summary>
		public void SetProperties(XmlElement xml)
		{
			_connectionString = xml.GetAttribute("connectionstring");
			_dataHelperAssembly = xml.GetAttribute("datahelperassembly");
			_dataHelperTypeName = xml.GetAttribute("datahelpertypename");
			_dataHelperTypeVersion = xml.GetAttribute("datahelpertypeversion");
			_serviceName = xml.GetAttribute("servicename");
			_serviceMessages = XMLNodeUtilities.GetBooleanAttribute(xml, "servicemessages");
			_requiredDatabaseVersion = xml.GetAttribute("requireddatabaseversion");
		}
	}
}
