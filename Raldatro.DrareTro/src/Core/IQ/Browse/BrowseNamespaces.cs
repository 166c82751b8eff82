/*
 * Typed list of namespace strings built on CollectionBase. The public methods forward to the inner
 * List, and the OnInsert, OnSet and OnValidate hooks run before a change is stored and throw
 * ArgumentException for anything that is not a string, so null is rejected as well.
 */
using System;
using System.Collections;

using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core.IQ.Browse
{
	/// <summary>
	/// This class contains a list of namespaces that an item has available. 
	/// Each item can have multiple namespaces. 
	/// Each namespace is held as a plain string.
	/// </summary>
	public class BrowseNamespaces : System.Collections.CollectionBase
	{
		public int Add(string value)
		{
			return List.Add(value);
		}

		public bool Contains(string value)
		{
			// Matching uses string equality, so a different instance with the same text is found.
			return List.Contains(value);
		}

		public int IndexOf(string value)
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, string value)
		{
			List.Insert(index, value);
		}

		protected override void OnInsert(int index, Object value)
		{
			// A null value fails the is-string test, so Add(null) or Insert(i, null) throws.
			if(!(value is string))
				throw new ArgumentException("value must be of type String.", "value");
		}

		protected override void OnRemove(int index, Object value)
		{
			if (!(value is string))
				throw new ArgumentException("value must be of type String.", "value");
		}

		protected override void OnSet(int index, Object oldValue, Object newValue)
		{
			if(!(newValue is string))
				throw new ArgumentException("newValue must be of type String.", "newValue");
		}

		protected override void OnValidate(Object value)
		{
			if (!(value is string))
				throw new ArgumentException("value must be of type String.");
		}

		public void Remove(string value)
		{
			List.Remove(value);
		}

		public string this[int index]
		{
			// An index outside 0..Count-1 throws ArgumentOutOfRangeException from the inner list.
			get { return (string)List[index]; }
			set { List[index] = value; }
		}
	}
}
