#pragma warning disable 1591 // disable warnings on XML comments

using System;
using System.Xml;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Server.ServerCore.Security
{
	/// <summary>
	/// Helper class for group mappings in the LDAP user manager.
	/// </summary>
	public class DynamicGroup
	{
		string _displayName = string.Empty;
		string _memberFilter = string.Empty;

		/// <summary>
		/// Missing attributes read as empty strings, so both fields stay non-null.
		/// </summary>
		public void SetProperties(XmlElement ele)
		{
			_displayName = ele.GetAttribute("displayname");
			_memberFilter = ele.GetAttribute("memberfilter");
		}

		public void GetProperties(XmlElement ele)
		{
			ele.SetAttribute("displayname", _displayName);
			ele.SetAttribute("memberfilter", _memberFilter);
		}

		/// <summary>
		/// The display name for the group results.
		/// </summary>
		public string DisplayName
		{
			get { return _displayName; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				_displayName = value;
			}
		}

		/// <summary>
		/// The member filter that defines the LDAP member attributes and
		/// the owning group search dn.
		/// </summary>
		public string MemberFilter
		{
			get { return _memberFilter; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				_memberFilter = value;
			}
		}
	}
}
#pragma warning restore 1591 // restore CS1591 for rest of document
