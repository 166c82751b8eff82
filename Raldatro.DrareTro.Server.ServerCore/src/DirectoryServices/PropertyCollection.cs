/*
 * Holds the attributes of one LDAP entry as a list of Property objects, looked up by name without
 * regard to case. Construction wraps each returned attribute and pads in any requested names the
 * entry lacked, so lookups for those names find a Property rather than nothing. When a name lookup
 * misses, the LoadProperty event is raised so a subscriber can add the property before the lookup
 * is retried.
 */
using System;
using System.Collections.Generic;
using Novell.Directory.Ldap;
using System.Text;

namespace Raldatro.DrareTro.Server.ServerCore.DirectoryServices
{
	public class PropertyCollection: List<Property>
	{
		#region LoadPropertyEventHandler
		internal delegate void LoadPropertyEventHandler(string propertyName);
		internal event LoadPropertyEventHandler LoadProperty;
		#endregion

		#region Constructor
		internal PropertyCollection()
		{
		}

		/// <summary>
		/// A null attribute set leaves the collection empty and also skips the padding with
		/// expected names.
		/// </summary>
		internal PropertyCollection(LdapAttributeSet attribs, string[] expectedAttribs)
		{
			if (attribs != null)
			{
				Property prop;
				foreach (LdapAttribute attrib in attribs)
				{
					prop = new Property(attrib);
					this.Add(prop);
				}

				//make sure that the searched for attributes are also
				//in this collection - need to do this in case some of the
				//entries don't contain a particular attribute.

				foreach (string attribName in expectedAttribs)
				{
					if (!Contains(attribName))
						this.Add(new Property(attribName));
				}
			}
		}
		#endregion



		#region OnLoadProperty
		protected void OnLoadProperty(string propertyName)
		{
			if (LoadProperty != null)
				LoadProperty(propertyName);
		}
		#endregion
	
		#region property: this[string]{get;}
		/// <summary>
		/// Getting a property value by name
		/// </summary>
		new public Property this[string propertyName]
		{
			get
			{
				string propertyNameToUpper = propertyName.ToUpper();
				
                
                foreach (Property item in this)
				{
					if (item.Name.ToUpper().Equals(propertyNameToUpper))
						return item;
				}

				// On a miss, subscribers may add the property; the recursive lookup below then
				// finds it in the loop, and a name that is still missing returns null.
				OnLoadProperty(propertyName);
                if (Contains(propertyName)) 
                    return this[propertyName];
                else
                    return null;

			}
			internal set
			{
				string propertyNameToUpper = propertyName.ToUpper();

				bool added = false;

				// Replaces the first case-insensitive match in place, so a name is not duplicated;
				// with no match the value is appended.
				for (int i = 0; i < Count; i++)
				{
					if (this[i].Name.ToUpper().Equals(propertyNameToUpper))
					{
						added = true;
						this[i] = value;
						break;
					}
				}

				if (!added)
					Add(value);
			}
		}
		#endregion



		#region Contains(string propertyName)
		public bool Contains(string propertyName)
		{
			string propertyNameToUpper = propertyName.ToUpper();
			foreach (Property item in this)
			{
				if (item.Name.ToUpper().Equals(propertyNameToUpper))
					return true;
			}
			return false;
		}
		#endregion

		#region GetFirstStringValue(string propertyName)
		/// <summary>
		/// Getting the first string value of a property by name
		/// </summary>
		public string GetFirstStringValue(string propertyName)
		{
			//this will load from the server if needed.
			Property p = this[propertyName];
			// Null here means the name was absent even after the load event was raised.
			if (p == null)
				return null;
			
			return p.FirstStringValue;
		}
		#endregion

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Property p in this)
            {
                // Each property goes on its own line, with a newline after the last one as well.
                sb.AppendFormat("{0}\n", p);
            }
            return sb.ToString();
        }

		
	}
}
