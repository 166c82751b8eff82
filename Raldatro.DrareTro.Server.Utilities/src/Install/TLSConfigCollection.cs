/*
 * Holds the TLS settings of each domain and finds an entry by position or by domain name.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Raldatro.DrareTro.Server.ServerCore.Configuration;
using Raldatro.DrareTro.Server.Utilities.Commands;
using System.Security.Cryptography.X509Certificates;

namespace Raldatro.DrareTro.Server.Utilities.Install
{
	[Serializable]
	public class TLSConfigCollection : CollectionBase
	{
		public int Add(TLSConfig config)
		{
			return this.InnerList.Add(config);
		}

		public TLSConfig this[int index]
		{
			get
			{
				return (TLSConfig) this.InnerList[index];
			}
		}

		/// <summary>
		/// Compares each entry's Config.Domain with the given domain after lowercasing both, and
		/// returns the first match, or null when none matches.
		/// </summary>
		public TLSConfig this[string domain]
		{
			get
			{
				foreach(TLSConfig tlsConfig in this)
				{
					if(tlsConfig.Config.Domain.ToLower().Equals(domain.ToLower()))
						return tlsConfig;
				}
				return null;
			}
		}
	}
}
