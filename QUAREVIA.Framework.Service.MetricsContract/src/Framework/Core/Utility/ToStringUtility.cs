using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace QUAREVIA.Framework.Core.Utility
{
	/// <summary>
	/// Produces text like "Name{a=1, b=[x, y]}", with the parts in the order they were appended.
	/// </summary>
	public sealed class ToStringUtility
	{
		private readonly string _typeName;
		private readonly List<string> _parts = new List<string>();

		public ToStringUtility(Type type)
		{
			_typeName = type.Name;
		}

		public ToStringUtility Append(string name, object value)
		{
			_parts.Add(name + "=" + format(value));
			return this;
		}

		public override string ToString()
		{
			return _typeName + "{" + string.Join(", ", _parts) + "}";
		}

		private static string format(object value)
		{
			// A string is excluded here because it is also an IEnumerable of chars and would
			// otherwise print as a list of characters. Nested sequences recurse.
			if (value is IEnumerable sequence && !(value is string))
				return "[" + string.Join(", ", sequence.Cast<object>().Select(format)) + "]";
			return value?.ToString() ?? "null";
		}
	}
}
