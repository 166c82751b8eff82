using System;

namespace Raldatro.DrareTro.Base.Dns
{
	/// <summary>
	/// Represents a name server resource record
	/// </summary>
	public class NSAnswer : IDnsAnswer 
	{
		private string _name;
		private string _ns;

		/// <summary>
		/// Initializes a new instance of the <c>NSAnswer</c> class.
		/// </summary>
		/// <param name="RName">The domain name</param>
		/// <param name="NS">The name server</param>
		internal NSAnswer(string RName, string NS) 
		{
			this._ns = NS;
			this._name = RName;
		}

		/// <summary>
		/// Returns a <see cref="System.String"></see> that represents the current <see cref="System.Object"></see>.
		/// </summary>
		/// <returns>A <see cref="System.String"></see> that represents the current <see cref="System.Object"></see></returns>
		public string ToString() 
		{
			return string.Format("Name: {0}, NS Name: {1}", this.Name, this.NameServer);
		}
		#region Properties

		/// <summary>
		/// Gets the name of the resource record
		/// </summary>
		public string Name 
		{
			get 
			{
				// Name and NameServer drop the first character of the stored value, so an empty
				// stored value makes Substring(1) throw.
				return this._name.Substring(1);
			}
		}

		/// <summary>
		/// Gets the name server
		/// </summary>
		public string NameServer 
		{
			get 
			{
				return this._ns.Substring(1);
			}
		}

		/// <summary>
		/// Gets teh type of resource record
		/// </summary>
		public DnsRecordTypeEnum Type 
		{
			get 
			{
				return DnsRecordTypeEnum.NS;
			}
		}
		#endregion
	}
}
