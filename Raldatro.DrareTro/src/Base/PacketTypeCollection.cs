/*
 * Keeps a set of unique, non-empty packet names as Hashtable keys, whose values are unused empty
 * strings, and answers membership checks.
 */
namespace Raldatro.DrareTro.Base
{
	using System;
	using System.Collections;

	internal class PacketTypeCollection
	{
		public PacketTypeCollection()
		{
			this._packets = new Hashtable();
		}
		public PacketTypeCollection(string[] PacketNames)
		{
			this._packets = new Hashtable();
			this.Add(PacketNames);
		}

		public void Add(string[] PacketNames)
		{
			foreach (string node in PacketNames)
			{
				this.Add(node);
			}
		}
		public void Add(string PacketName)
		{
			if (string.IsNullOrEmpty(PacketName))
				throw new ArgumentNullException("PacketName");
			// A duplicate throws rather than being skipped, so an array containing one fails
			// partway and keeps the names added before it.
			if (this.Contains(PacketName))
				throw new InvalidOperationException("The Packet Name [" + PacketName + "] is already in the collection.");
			this._packets.Add(PacketName, string.Empty);
		}

		public bool Contains(string a_Name)
		{
			return this._packets.ContainsKey(a_Name);
		}

		private Hashtable _packets;
	}
}
