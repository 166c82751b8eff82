using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Xml;

namespace Raldatro.Net.Security
{
	/// <summary>
	/// The connection filters of a domain. Each is stored as an "add" element holding its "Action Value" text.
	/// </summary>
	public class FilterCollection : List<IFilter>
	{
		private readonly ReaderWriterLock _lock = new ReaderWriterLock();

		public ReaderWriterLock Lock
		{
			get { return _lock; }
		}

		/// <summary>
		/// Adds the filter the text names: "address/netmask" a subnet, an IP address an IP filter, anything else a
		/// domain name. The text may start with the filter's action.
		/// </summary>
		public void Add(string text)
		{
			text = text.Trim();
			FilterAction action = FilterAction.None;
			int space = text.IndexOf(' ');
			if (space > 0 && Enum.TryParse(text.Substring(0, space), true, out action))
				text = text.Substring(space + 1).Trim();

			IFilter filter;
			IPAddress ip;
			if (text.IndexOf('/') > 0)
				filter = new IPSubnetFilter { Value = IPSubnet.Parse(text) };
			else if (IPAddress.TryParse(text, out ip))
				filter = new IPFilter { Value = ip };
			else
				filter = new DomainNameFilter { Value = text };
			filter.Action = action;
			Add(filter);
		}

		public FilterCollection GetFilters(FilterAction action)
		{
			FilterCollection result = new FilterCollection();
			result.AddRange(FindAll(f => f.Action == action));
			return result;
		}

		/// <summary>
		/// In AllowList mode a value is allowed only when a filter of type T matches it; in Deny mode it is
		/// allowed unless one does. Filters of the other action are not counted; with filtering Off all is allowed.
		/// </summary>
		public bool IsAllowed<T>(FilterAction action, object value) where T : IFilter
		{
			if (action == FilterAction.Off)
				return true;
			bool matched = Exists(f => f is T && (f.Action == action || f.Action == FilterAction.None) && f.Matches(value));
			return action == FilterAction.AllowList ? matched : !matched;
		}

		/// <summary>Reads the "add" elements in any namespace: a command reply puts its payload in a namespace of its own.</summary>
		public void ReadXml(XmlElement element)
		{
			foreach (XmlNode node in element.SelectNodes("*[local-name()='add']"))
				if (node.InnerText.Trim().Length > 0)
					Add(node.InnerText);
		}

		public void WriteXml(XmlElement element)
		{
			foreach (IFilter filter in this)
				element.AppendChild(element.OwnerDocument.CreateElement("add")).InnerText = filter.ToString();
		}
	}
}
