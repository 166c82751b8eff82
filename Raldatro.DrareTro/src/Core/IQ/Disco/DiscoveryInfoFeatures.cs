/*
 * Keeps discovery features in a Hashtable keyed by each feature's VAR, and moves them to and from
 * the feature elements inside a query element. GetProperties replaces every existing feature
 * element with one per stored entry. SetProperties clears the table and rebuilds it from the XML.
 * Clone round-trips through a scratch document, so the copy holds newly built feature objects.
 */
using System;
using System.Xml;
using System.Collections;

namespace Raldatro.DrareTro.Core.IQ.Disco
{
	/// <summary>
	/// Represents a DiscoveryInfoFeatures object representing all the feature
	/// namespaces located within a Discovery Info Reply
	/// </summary>
	public class DiscoveryInfoFeatures : Hashtable
	{
		#region Methods

		public void Add(DiscoveryInfoFeature item)
		{
			// If the VAR is already present, the item is silently skipped and the first entry is
			// kept.
			if( ! this.ContainsKey(item.VAR))
				base.Add(item.VAR, item);
		}
		public DiscoveryInfoFeature Add(string var)
		{
			DiscoveryInfoFeature feature = new DiscoveryInfoFeature(var);
			// Unlike the overload above, a VAR that is already present makes Hashtable.Add throw
			// ArgumentException. AddRange passes through here too.
			base.Add(feature.VAR, feature);
			return feature;
		}
		public void AddRange(System.Collections.Generic.IList<string> vars)
		{
			foreach(string var in vars)
			{
				this.Add(var);
			}
		}

		public DiscoveryInfoFeatures Clone()
		{
			DiscoveryInfoFeatures newFeatures = new DiscoveryInfoFeatures();
			XmlDocument doc = new XmlDocument();
			XmlNode main = doc.CreateElement("root");
			doc.AppendChild(main);
			XmlNode query = doc.CreateElement("query");
			main.AppendChild(query);

			this.GetProperties(main);

			newFeatures.SetProperties(main);
			return newFeatures;
		}

		public bool Contains(DiscoveryInfoFeature item)
		{   return base.Contains(item.VAR); }
		public bool Contains(string var)
		{ return base.Contains(var); }

		public void GetProperties(XmlNode properties)
		{
			ArrayList al = new ArrayList();

			// The nodes are collected first so that removing them does not disturb the live node
			// list being enumerated.
			foreach (XmlNode nd in properties["query"].GetElementsByTagName("feature"))
			{
				al.Add(nd);
			}
			//Remove all the previous info inside the properties node passed in
			foreach(XmlNode nd in al)
			{
				properties["query"].RemoveChild(nd);
			}
			// Hashtable keys have no set order, so features may be written in a different order
			// from the one they were added in.
			foreach(string var in Keys)
			{
				((DiscoveryInfoFeature)this[var]).GetProperties(properties);
			}
		}
		public void Remove(DiscoveryInfoFeature item)
		{
			base.Remove(item.VAR);
		}
		public void SetProperties(XmlNode properties)
		{
			this.Clear();

			foreach (XmlNode nd in properties["query"].ChildNodes)
			{
				// Only element children named "feature" are read. Duplicates go through
				// Add(DiscoveryInfoFeature), so the first one wins.
				if ((nd.NodeType == XmlNodeType.Element) && nd.Name.Equals("feature"))
				{
					DiscoveryInfoFeature newFeature = new DiscoveryInfoFeature();
					newFeature.SetProperties(nd);
					this.Add(newFeature);
				}
			}
		}

		#endregion

	}
}
