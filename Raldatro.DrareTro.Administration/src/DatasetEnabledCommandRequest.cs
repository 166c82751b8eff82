using System;
using System.Xml;
using Raldatro.DrareTro;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.IQ.Commands;

namespace Raldatro.DrareTro.Administration
{
	/// <summary>
	/// Registers this packet under its base type ExecuteCommandRequest, the same way the read
	/// packets register under their own bases.
	/// </summary>
	[AsynchronousPacket(typeof(ExecuteCommandRequest))]
	public class DatasetEnabledCommandRequest : ExecuteCommandRequest
	{
		#region DatasetEnabledCommand Fields

		/// <summary>
		/// The dataset containing the criteria.
		/// </summary>
		System.Data.DataSet _dataset;

		/// <summary>
		/// Whether the data with the ExecuteCommandRequest is compressed.
		/// </summary>
		bool _compressed;
		#endregion

		/// <summary>
		/// Create a DatasetEnabledCommand.
		/// </summary>
		public DatasetEnabledCommandRequest() :
			base(null, null) 
		{
			
		}
		
		/// <summary>
		/// Create a DatasetEnabledCommand with the specified name and to the specified JabberID.
		/// </summary>
		/// <param name="nodeName"></param>
		/// <param name="toAddress"></param>
		public DatasetEnabledCommandRequest(string nodeName, JabberID toAddress) :
			base(nodeName, toAddress) 
		{
			
		}
		
		/// <summary>
		/// Create a DatasetEnabledCommand with the specified name, to the specified JabberID
		/// and using the specified dataset.
		/// </summary>
		/// <param name="nodeName"></param>
		/// <param name="toAddress"></param>
		public DatasetEnabledCommandRequest(string nodeName, JabberID toAddress, System.Data.DataSet ds) :
			base(nodeName, toAddress) 
		{
			_dataset = ds;
		}
		
		/// <summary>
		/// The dataset for the criteria and data.
		/// </summary>
		public System.Data.DataSet Dataset 
		{
			get { return _dataset; }
			set 
			{
				_dataset = value;
			}
		}
		
		/// <summary>
		/// Whether the data with the dataset is compressed.
		/// </summary>
		public bool Compressed	
		{ 
			get { return _compressed; } 
			set 
			{ 
				_compressed = value;
			} 
		}

		/// <summary>
		/// Determines whether this instance has a Payload.DatasetCommand element in the
		/// received string of xml.
		/// </summary>
		/// <param name="XML">The XML that is to be queried.</param>
		/// <returns></returns>
		public override bool MatchesXML(XmlDocument XML)
		{
			return base.MatchesXML(XML) && DatasetElement(XML.DocumentElement["command"]) != null;
		}

		/// <summary>
		/// The element in the dataset enabled command namespace that marks the command and holds
		/// its dataset; null when the command has none.
		/// </summary>
		private static XmlElement DatasetElement(XmlElement command)
		{
			if (command != null)
				foreach (XmlNode node in command.ChildNodes)
					if (node is XmlElement && node.NamespaceURI == AdministrativeDrareTroNamespaces.DatasetEnabledCommand)
						return (XmlElement)node;
			return null;
		}

		/// <summary>
		/// The answer to this command carries its dataset, so it is read as a
		/// DatasetEnabledCommandResponse; error answers stay as the base class reads them.
		/// </summary>
		public override Packet CreateResponsePacket(XmlDocument responseXML, ref bool isolate)
		{
			Packet response = base.CreateResponsePacket(responseXML, ref isolate);
			if (!(response is ExecuteCommandResponse))
				return response;
			DatasetEnabledCommandResponse datasetResponse = new DatasetEnabledCommandResponse();
			datasetResponse.LoadXML(responseXML);
			return datasetResponse;
		}

		/// <summary>
		/// Overrides the base method to parse out the variables (<see cref="ExecuteCommandRequest.CommandVariablesPackage"/>),
		/// and dataset.
		/// </summary>
		/// <param name="properties">The xml node containing variables.</param>
		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);
			XmlElement dataset = DatasetElement(properties["iq"]["command"]);
			if (dataset == null)
				return;
			((System.Collections.IList)Package).Remove(dataset);
			_compressed = dataset.GetAttribute("compressed") == "true";
			_dataset = dataset.InnerText.Length == 0 ? null : DatasetFromString(dataset.InnerText, _compressed);
		}

		/// <summary>
		/// Overrides the base method to package the command into an xml node named ExecuteCommandNodeName with
		/// variables (<see cref="ExecuteCommandRequest.CommandVariablesPackage"/>), and dataset.
		/// </summary>
		/// <param name="properties">Base xml node to modify and package the packet data onto.</param>
		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);
			XmlElement command = properties["iq"]["command"];
			XmlElement dataset = (XmlElement)command.AppendChild(command.OwnerDocument.CreateElement("dataset", AdministrativeDrareTroNamespaces.DatasetEnabledCommand));
			if (_compressed)
				dataset.SetAttribute("compressed", "true");
			if (_dataset != null)
				dataset.InnerText = DatasetToString(_dataset, _compressed);
		}
		
		/// <summary>
		/// Converts a string to a dataset.
		/// </summary>
		/// <returns>The dataset with the packet.</returns>
		public static System.Data.DataSet DatasetFromString(String s, bool compressed)
		{
			// Pairs with DatasetToString. Pass the same compressed value that was used when the
			// string was made.
			System.IO.Stream stream = compressed
				? (System.IO.Stream)new System.IO.Compression.GZipStream(new System.IO.MemoryStream(Convert.FromBase64String(s)), System.IO.Compression.CompressionMode.Decompress)
				: new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(s));
			System.Data.DataSet ds = new System.Data.DataSet();
			ds.Locale = System.Globalization.CultureInfo.InvariantCulture;
			using (stream)
				ds.ReadXml(stream, System.Data.XmlReadMode.ReadSchema);
			return ds;
		}

		/// <summary>
		/// Converts a dataset to a string.
		/// </summary>
		/// <param name="ds">The dataset to be converted.</param>
		/// <returns>The string form of the dataset.</returns>
		public static string DatasetToString(System.Data.DataSet ds, bool compressed)
		{
			ds.Locale = System.Globalization.CultureInfo.InvariantCulture;
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			if (compressed)
			{
				using (System.IO.Compression.GZipStream zip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Compress))
					ds.WriteXml(zip, System.Data.XmlWriteMode.WriteSchema);
				return Convert.ToBase64String(ms.ToArray());
			}
			ds.WriteXml(ms, System.Data.XmlWriteMode.WriteSchema);
			return System.Text.Encoding.UTF8.GetString(ms.ToArray());
		}
	}
}
