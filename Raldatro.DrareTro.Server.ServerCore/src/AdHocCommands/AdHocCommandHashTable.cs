/*
 * Stores ad-hoc commands in a DictionaryBase, keyed by a string that joins a JID node name and a
 * command node name. Every add, lookup, replace and contains call builds that key with
 * CreateHashKey. Overloads that take only a command use an empty JID node. SyncRoot exposes the
 * inner dictionary's lock object for callers that synchronise access themselves.
 */
using System;
using System.Collections;

namespace Raldatro.DrareTro.Server.ServerCore.AdHocCommands
{
	// this is a special hash table designed to store AdHocCommands
	// placed here in order to abstract the actual hash algorithm used
	// <jid node><command node> = AdHocCommand
	public class AdHocCommandHashTable  : DictionaryBase
	{
		
		public string CreateHashKey(string jidNodeName, AdHocCommand cmd)
		{
			return CreateHashKey(jidNodeName, cmd.NodeName);
		}

		public string CreateHashKey(String jidNodeName, string cmdNodeName)
		{
            // Only the JID node is lowercased, so JID matching ignores case but command node
            // matching does not: ("Host", "ping") gives "<host><ping>", and the empty JID node
            // gives "<><ping>".
            return "<" + jidNodeName.ToLower() + "><" + cmdNodeName + ">";
		}

		public ICollection Values
		{
			get{return(Dictionary.Values);}
		}

		public void Add(String jidNodeName, AdHocCommand cmd)
		{
			if (cmd == null)
			{
				throw new ArgumentNullException("cmd");
			}

			if (jidNodeName == null)
			{
				throw new ArgumentNullException("jidNodeName");
			}
			
			// Adding a key that is already present throws; the indexer setter instead replaces the
			// existing entry.
			Dictionary.Add(CreateHashKey(jidNodeName, cmd), cmd);
		}

		public void Add(AdHocCommand cmd)
		{
			if (cmd == null)
			{
				throw new ArgumentNullException("cmd");
			}

			Dictionary.Add(CreateHashKey(String.Empty, cmd), cmd);
		}

		public AdHocCommand this[String jidNodeName, String cmdNodeName]
		{
			get
			{
				if (jidNodeName == null)
				{
					throw new ArgumentNullException("jidNodeName");
				}				

				return (AdHocCommand)Dictionary[CreateHashKey(jidNodeName, cmdNodeName)];
			}
			
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Value");
				}

				if (jidNodeName == null)
				{
					throw new ArgumentNullException("jidNodeName");
				}
				
				if (cmdNodeName == null)
				{
					throw new ArgumentNullException("cmdNodeName");
				}
				
				Dictionary[CreateHashKey(jidNodeName, cmdNodeName)] = value;
			}
		}	
		
		public bool Contains(string jidNodeName, AdHocCommand cmd)
		{
			return Dictionary.Contains(CreateHashKey(jidNodeName, cmd));
		}

		public bool Contains(string jidNodeName, string cmdNodeName)
		{
			return Dictionary.Contains(CreateHashKey(jidNodeName, cmdNodeName));
		}

		public bool Contains(AdHocCommand cmd)
		{
			return Dictionary.Contains(CreateHashKey(String.Empty, cmd));
		}

		public object SyncRoot
		{
			get{return(Dictionary.SyncRoot);}
		}
	}
}
