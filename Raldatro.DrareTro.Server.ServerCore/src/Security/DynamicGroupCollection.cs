/*
 * Keeps DynamicGroup entries in the CollectionBase inner list and moves them to and from "group"
 * XML elements. Every member shown locks on the collection instance itself, so reloads, adds, name
 * lookups and XML loads and saves do not interleave with each other. Name lookups use a
 * case-sensitive Equals on DisplayName and stop at the first match.
 */
#pragma warning disable 1591 // disable warnings on XML comments

using System;
using System.Collections;
using System.Xml;

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
	/// <summary>
	/// Thread safe collection of <see cref="DynamicGroup"/> mappings for the LDAP user manager.
	/// </summary>
	public class DynamicGroupCollection : CollectionBase
	{
		/// <summary>
		/// Replaces the contents in place instead of swapping the instance, so holders of this
		/// reference see the new groups. The source collection is enumerated without taking its own
		/// lock.
		/// </summary>
		public void Reload(DynamicGroupCollection groups)
		{
			lock (this)
			{
				Clear();
				foreach (DynamicGroup group in groups)
				{
					InnerList.Add(group);
				}
			}
		}

		public int Add(DynamicGroup group)
		{
			lock (this)
			{
				return InnerList.Add(group);
			}
		}

		/// <summary>
		/// A null groupName never matches, because Equals(null) on a string returns false.
		/// </summary>
		public bool Contains(string groupName)
		{
			lock (this)
			{
				foreach (DynamicGroup group in this)
				{
					if (group.DisplayName.Equals(groupName))
					{
						return true;
					}
				}
				return false;
			}
		}

		public DynamicGroup this[int index]
		{
			get
			{
				lock (this)
				{
					return (DynamicGroup)InnerList[index];
				}
			}
			set
			{
				lock (this)
				{
					InnerList[index] = value;
				}
			}
		}

		/// <summary>
		/// Returns the first group whose DisplayName matches, or null when none does; with
		/// duplicate names the later entries are unreachable by name.
		/// </summary>
		public DynamicGroup this[string groupName]
		{
			get
			{
				lock (this)
				{
					foreach (DynamicGroup group in this)
					{
						if (group.DisplayName.Equals(groupName))
						{
							return group;
						}
					}
					return null;
				}
			}
		}

		public void SetProperties(XmlElement parentEle)
		{
			lock (this)
			{
				// GetElementsByTagName matches "group" elements at any depth under parentEle, not
				// only direct children.
				XmlNodeList groupEles = parentEle.GetElementsByTagName("group");
				Clear();
				foreach (XmlElement groupEle in groupEles)
				{
					DynamicGroup group = new DynamicGroup();
					group.SetProperties(groupEle);
					InnerList.Add(group);
				}
			}
		}

		/// <summary>
		/// Appends one new "group" element per entry and does not remove "group" elements already
		/// present under parentEle.
		/// </summary>
		public void GetProperties(XmlElement parentEle)
		{
			lock (this)
			{
				foreach (DynamicGroup group in this)
				{
					XmlElement groupEle = parentEle.OwnerDocument.CreateElement("group");
					group.GetProperties(groupEle);
					parentEle.AppendChild(groupEle);
				}
			}
		}
	}
}
#pragma warning restore 1591 // restore CS1591 for rest of document
