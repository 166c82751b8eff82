using System;
using System.Net;
using System.Web;

namespace Raldatro.DrareTro.Base.Dns
{
	/// <summary>
	/// Stores an SRV record answer. Results from an SRVQuery are stored in this class.
	/// </summary>
	public class SRVAnswer : IDnsAnswer
	{
		#region Instance Variables
		string	_name;
		int		_port;
		int		_priority;
		string	_target;
		int		_ttl;
		int		_weight;
		#endregion

		#region Public Methods

		#region Constructor
		/// <summary>
		/// Constructor for SRVAnswer class.
		/// </summary>
		/// <param name="ttlIn">
		/// TTL of the answer.
		/// </param>
		/// <param name="priorityIn">
		/// Priority of the answer.
		/// </param>
		/// <param name="weightIn">
		/// Weight of the answer.
		/// </param>
		/// <param name="portIn">
		/// Port of the answer.
		/// </param>
		/// <param name="targetIn">
		/// Target hostname of the answer.
		/// </param>
		/// <param name="originalQuery">
		/// original hostname of the response
		/// </param>
		internal SRVAnswer(int ttlIn, int priorityIn, int weightIn, int portIn, string targetIn, string originalQuery)
		{
			// The values are kept exactly as given, with no range checks on port, priority or
			// weight.
			_ttl = ttlIn;
			_priority = priorityIn;
			_weight = weightIn;
			_port = portIn;

			// Both names lose one leading dot; a null name throws in StartsWith.
			_name = FixNameString(originalQuery);
			_target = FixNameString(targetIn);
		}
		#endregion

		#region FixNameString Method
		/// <summary>
		/// Cleans up name strings as returned by the DNS resolver dll.
		/// </summary>
		/// <param name="nameIn">
		/// The name string to clean up.
		/// </param>
		/// <returns>
		/// String containing the fixed name.
		/// </returns>
		private string FixNameString(string nameIn)
		{
			// Only the first leading dot is removed, so "..x" becomes ".x".
			if(nameIn.StartsWith("."))
				return nameIn.Remove(0, 1);
			else
				return nameIn;
		}
		#endregion

		#region ToString Method
		/// <summary>
		/// Overrides default ToString, returns a description of the object.
		/// </summary>
		/// <returns>
		/// A description of the object, contains the Target Host hostname.
		/// </returns>
		public string ToString()
		{
			// This hides object.ToString and returns only the target host, not the port.
			return this._target;
		}
		#endregion
		#endregion

		#region Accessors

		#region Get Name
		/// <summary>Gets the name of this answer.</summary>
		///	<value>Gets the name of this answer.</value>
		/// <returns>A string containing the name of the original query.</returns>
		public string Name
		{
			get
			{
				return _name;
			}
		}
		#endregion

		#region Get Port
		/// <summary>Gets the port number of this answer.</summary>
		///	<value>Gets the port number of this answer.</value>
		/// <returns>Port number</returns>
		public int Port
		{
			get
			{
				return _port;
			}
		}
		#endregion

		#region Get Priority
		/// <summary>Gets the priority of this answer.</summary>
		///	<value>Gets the priority of this answer.</value>
		/// <returns>Priority number</returns>
		public int Priority
		{
			get
			{
				return _priority;
			}
		}
		#endregion

		#region Get TargetHost
		/// <summary>Gets the target of this answer.</summary>
		///	<value>Gets the target host of this answer.</value>
		/// <returns>A string containing the TargetHost.</returns>
		public string TargetHost
		{
			get
			{
				return _target;
			}
		}
		#endregion

		#region Get TTL
		/// <summary>Gets the TTL of this answer.</summary>
		///	<value>Gets the TTL of this answer.</value>
		/// <returns>Time to live - TTL in seconds</returns>
		public int TTL
		{
			get
			{
				return _ttl;
			}
		}
		#endregion

		#region Get Type
		/// <summary>
		/// Gets the type of this answer.
		/// </summary>
		///	<value>Gets the type of this answer.</value>
		/// <returns>The type of this answer (currently only type .SRV is supported).</returns>
		public DnsRecordTypeEnum Type
		{
			get
			{
				// This is always SRV regardless of the data.
				return DnsRecordTypeEnum.SRV;
			}
		}
		#endregion

		#region Get Weight
		/// <summary>Gets the weight of this answer.</summary>
		///	<value>Gets the weight of this answer.</value>
		/// <returns>Weight number</returns>
		public int Weight
		{
			get
			{
				return _weight;
			}
		}
		#endregion

		#endregion
	}
}
