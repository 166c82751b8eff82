using System;
using System.Net;
using System.Web;


namespace Raldatro.DrareTro.Base.Dns
{
	/// <summary>
	/// Stores a host address answer. 
	/// Currently only stores host names and IP addresses.
	/// </summary>
	public class HostAnswer : IDnsAnswer
	{
		#region Instance Variables
		string	_name;
		byte[] _byteIP = new byte[4];
		#endregion

		#region Public Methods

		#region Constructor
		/// <summary>
		/// Constructor for a HostAnswer class
		/// </summary>
		/// <param name="RName">
		/// The name of the answer.
		/// </param>
		/// <param name="BIP">
		/// The IP Address byte array
		/// </param>
		/// <param name="Index">
		/// The index into the byte array
		/// </param>
		internal HostAnswer(string RName, byte[] BIP, int Index)
		{
			// A leading dot from the resolver is stripped, so ".host" becomes "host"; a null name
			// throws here.
			if(RName.StartsWith("."))
				_name = RName.Remove(0, 1);
			else
				_name = RName;

			// Four bytes are copied starting at Index; BIP must have at least Index + 4 bytes, or
			// BlockCopy throws.
			Buffer.BlockCopy(BIP, Index, _byteIP, 0, 4);
		}
		#endregion

		#region ToString Method
		/// <summary>
		/// Overrides default ToString, returns a description of the object.
		/// </summary>
		/// <returns>
		/// A description of the object - "Name: " and "IP: "
		/// </returns>
		public override string ToString()
		{
			// This overrides object.ToString, so a call through an object or
			// interface reference gets this text.
			return "Name: " + Name + ", IP: " + IP;
		}
		#endregion
		#endregion

		#region Accessors

		#region Get IP
		/// <summary>Gets the IP address of this answer.</summary>
		///	<value>Gets the IP address of this answer.</value>
		/// <returns>A string containing the IP address.</returns>
		public string IP
		{
			get
			{
				return _byteIP[0] + "." + _byteIP[1] + "." + _byteIP[2] + "." + _byteIP[3];
			}
		}
		#endregion

		#region Get Name
		/// <summary>Gets the name of this answer.</summary>
		///	<value>Gets the name of this answer.</value>
		/// <returns>A string containing the name.</returns>
		public string Name
		{
			get
			{
				return _name;
			}
		}
		#endregion

		#region Get Type
		/// <summary>
		/// Gets the type of this answer.
		/// </summary>
		///	<value>Gets the type of this answer.</value>
		/// <returns>The type of this answer (currently only type .A is supported).</returns>
		public DnsRecordTypeEnum Type
		{
			get
			{
				// This is always A because the class holds only IPv4 addresses.
				return DnsRecordTypeEnum.A;
			}
		}
		#endregion

		#endregion
	}
}
