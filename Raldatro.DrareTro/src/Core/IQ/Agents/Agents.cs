using System;
using System.Xml;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Raldatro.DrareTro.Base;

using Raldatro.Trace;

namespace Raldatro.DrareTro.Core.IQ.Agents
{
	using Raldatro.DrareTro.Core.IQ.Agent;

	/// <summary>
	/// A collection class for agents
	/// </summary>
	[Traceable(TraceLevel.Api)]
	public class Agents : System.Collections.CollectionBase, IPersistable 
	{

		/// <summary>
		/// Add an item to the collection
		/// </summary>
		/// <param name="AgentToAdd">The item to add</param>
		/// <returns>The index that the item was added to</returns>
		public int Add(Agent AgentToAdd)
		{
			// Every mutator takes the list's SyncRoot, the same object the SyncRoot property
			// returns, so callers can lock it to make several calls atomic.
			lock(SyncRoot)
			{
				return List.Add(AgentToAdd);
			}
		}

		/// <summary>
		/// Return an XML document representing the instance data for the type and all child types contained within
		/// </summary>
		public void GetProperties(XmlNode properties)
		{
			XmlElement agent;
			// Enumeration here is not locked, so a concurrent Add or Remove during serialization
			// makes the enumerator throw.
			foreach(Agent thisAgent in this)
			{
				// The namespace is set on each agent before it writes itself, so its child
				// elements land in jabber:iq:agents.
				thisAgent.NamespaceURI = "jabber:iq:agents"; 
				agent = properties.OwnerDocument.CreateElement("agent", "jabber:iq:agents");
				XMLNodeUtilities.SetAttribute(agent, "jid", thisAgent.JabberID.ToString());
				thisAgent.GetProperties(agent);
				properties.AppendChild(agent);
			}
		}


		/// <summary>
		/// Find the index of the specified agent
		/// </summary>
		/// <param name="AgentToFind">The agent to find</param>
		/// <returns>The index of the agent within the collection</returns>
		public int IndexOf(Agent AgentToFind)
		{
			lock(SyncRoot)
			{
				return List.IndexOf(AgentToFind);
			}
		}

		/// <summary>
		/// Gets an item from the collection
		/// </summary>
		/// <param name="Index">The index of the item to retrieve</param> 
		/// <returns>The strongly typed version of the specified item</returns>
		public Agent Item(int Index)
		{
			lock(SyncRoot)
			{
				return ((Agent)(List[Index]));			
			}
		}

		/// <summary>
		/// Remove the specified group from the collection
		/// </summary>
		/// <param name="AgentToRemove">The object to remove from the collection</param>
		public void Remove(Agent AgentToRemove)
		{
			lock(SyncRoot)
			{
				List.Remove(AgentToRemove);
			}
		}

		/// <summary>
		/// Removes the item at the specified index
		/// </summary>
		/// <param name="Index">The index of the item to remove</param>
		public void RemoveAt(int Index)
		{
			lock(SyncRoot)
			{
				base.RemoveAt(Index);
			}
		}

		/// <summary>
		/// Populates a type from an XML document
		/// </summary>
		/// <param name="properties">The XML document representation of the instance data</param>
		public void SetProperties(XmlNode properties)
		{
			XmlElement agentElement;
			Agent agent;
			// This searches the whole owner document for agent elements, not only the children of
			// the given node, so agents elsewhere in the document are also added.
			foreach (XmlNode xnode in properties.OwnerDocument.GetElementsByTagName("agent"))
			{
				agentElement = (XmlElement)xnode;
				agent = new Agent();
				agent.JabberID.FullJabberID = agentElement.GetAttribute("jid");
				agent.SetProperties(xnode);
				// Existing items are not cleared first, so calling this twice appends duplicates.
				this.Add(agent);
			}
			if(WTrace.TraceEnabled)
			{
				// Count is the total size of the collection after loading, not the number just
				// read.
				WTrace.TraceVerbose(String.Format("Added {0} items to the Agents Collection from XML", this.Count), this.GetType());
			}
		}

		/// <summary>
		/// Return a synchronized wrapper for the class
		/// </summary>
		public static Agents Synchronized (Agents SyncAgents)
		{
			// The same instance is returned because every member already locks internally.
			return SyncAgents;
		}

		/// <summary>
		/// Returns true since this object is internally synchronized
		/// </summary>
		public bool IsSynchronized
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The object SyncRoot for the list
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return this.List.SyncRoot;
			}
		}

		/// <summary>
		/// Return an empty the XML Skeleton of this instance
		/// </summary>
		/// <returns>An empty packet with some basic structure</returns>
		public XmlDocument XMLSkeleton
		{
			get
			{
				// The skeleton is an empty document with no root element.
				return new XmlDocument();
			}
		}
	}
}
