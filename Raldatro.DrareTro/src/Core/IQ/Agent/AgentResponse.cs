/*
 * Parses and writes the agent-query IQ result. The base packet handles its own part first, then
 * the iq/query child of the same node is handed to a single Agent object created in the
 * constructor. The Agent property exposes that object.
 */
#region Using Directives

using System.Xml;

#endregion

namespace Raldatro.DrareTro.Core.IQ.Agent
{
	public class AgentResponse : IQResultPacket
	{
		#region Main

		public AgentResponse() : base ( "jabber:iq:agent" )
		{
			_Agent = new Agent();
		}

		public override void GetProperties(XmlNode properties)
		{
			base.GetProperties(properties);
			_Agent.NamespaceURI = "jabber:iq:agent";
			// The indexers return null when an element is missing, so a node with no iq root or no
			// query child makes the second index throw NullReferenceException. The namespace is
			// set on the agent before each write.
			_Agent.GetProperties(properties["iq"]["query"]);
		}

		public override void SetProperties(XmlNode properties)
		{
			base.SetProperties(properties);
			// Reading uses the same iq/query path, so incoming XML must contain both elements.
			_Agent.SetProperties( properties["iq"]["query"] );
		}
		#endregion

		#region Properties

		public Agent Agent
		{
			get
			{
				return _Agent;
			}
		}
		#endregion

		#region Private Variables

		private Agent _Agent;
		#endregion
	}
}
