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
			
		}
		
		/// <summary>
		/// The dataset for the criteria and data.
		/// </summary>
		public System.Data.DataSet Dataset 
		{
			get { return null; }
			set 
			{
				
			}
		}
		
		/// <summary>
		/// Whether the data with the dataset is compressed.
		/// </summary>
		public bool Compressed	
		{ 
			get { return false; } 
			set 
			{ 
				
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
			return false;
		}

		/// <summary>
		/// Overrides the base method to parse out the variables (<see cref="ExecuteCommandRequest.CommandVariablesPackage"/>),
		/// and dataset.
		/// </summary>
		/// <param name="properties">The xml node containing variables.</param>
		public override void SetProperties(XmlNode properties)
		{
			
		}

		/// <summary>
		/// Overrides the base method to package the command into an xml node named ExecuteCommandNodeName with
		/// variables (<see cref="ExecuteCommandRequest.CommandVariablesPackage"/>), and dataset.
		/// </summary>
		/// <param name="properties">Base xml node to modify and package the packet data onto.</param>
		public override void GetProperties(XmlNode properties)
		{
			
		}
		
		/// <summary>
		/// Converts a string to a dataset.
		/// </summary>
		/// <returns>The dataset with the packet.</returns>
		public static System.Data.DataSet DatasetFromString(String s, bool compressed)
		{
			// Pairs with DatasetToString. Pass the same compressed value that was used when the
			// string was made.
			return null;
		}

		/// <summary>
		/// Converts a dataset to a string.
		/// </summary>
		/// <param name="ds">The dataset to be converted.</param>
		/// <returns>The string form of the dataset.</returns>
		public static string DatasetToString(System.Data.DataSet ds, bool compressed)
		{
			return null;
		}
	}
}
