/*
 * IQ result in the jabber:iq:agents namespace that holds an Agents collection and copies it to and
 * from the query element under iq.
 */
using System;
using System.Xml;

namespace Raldatro.DrareTro.Core.IQ.Agents
{
	/// <summary>
	/// Summary description for AgentsResponse.
	/// </summary>
	public class AgentsResponse : IQResultPacket
	{
		private Agents _Agents;

		public AgentsResponse() : base("jabber:iq:agents")
		{
			this._Agents = new Agents();
		}

		public AgentsResponse(AgentsRequest req) : base("jabber:iq:agents", req)
		{
			this._Agents = new Agents(); 
		}

		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties (properties);
			XmlNode queryNode = properties["iq"]["query"];
			this._Agents.GetProperties(queryNode);
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties (properties);
			// Clears first so agents from an earlier load do not linger next to the new ones.
			this._Agents.Clear();
			this._Agents.SetProperties(properties["iq"]["query"]);
		}

		#region Properties
			
			public DrareTro.Core.IQ.Agents.Agents Agents
			{
				get{return this._Agents;}
				set
				{
					// Rejecting null keeps _Agents always set, which both property methods rely
					// on.
					if(value == null)
					{
						throw new ArgumentNullException("value");
					}
					this._Agents = value;
				}
			}
		#endregion
	}
}
