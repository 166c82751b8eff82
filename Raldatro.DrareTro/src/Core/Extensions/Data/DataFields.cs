using System;
using System.Collections;
using System.Xml;

namespace Raldatro.DrareTro.Core.Extensions.Data
{
    /// <summary>
    /// Strongly typed collection of field objects.
    /// </summary>
    public class DataFields : CollectionBase, ICloneable
    {

        /// <summary>
        /// Initializes a new empty instance of the DataFields class.
        /// </summary>
        public DataFields()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DataFields class, containing elements
        /// copied from an XmlElement
        /// that can be viewed as a collection of fields.
        /// </summary>
        public DataFields(XmlElement containerElement)
        {
            // Field parsing is delegated to SetProperties, so an element with a field whose type
            // string is unrecognised fails here as it does there.
            SetProperties(containerElement);
        }

        /// <summary>
        /// Adds a datafield to the collection.
        /// </summary>
        public void Add(DataField item)
        {
            lock(SyncRoot)
            {
                this.List.Add(item);
            }
        }
        /// <summary>
        /// Adds a datafield to the collection.
        /// </summary>
        public DataField Add(DataFieldTypeEnum type, string var, bool required, string label)
        {
            // CreateField returns null for an unknown enum value, so the property assignments
            // below would then throw a NullReferenceException.
            DataField f = CreateField(type);  // create the right field type
            f.Var = var;
            f.Label = label;
            f.Required = required;

            lock(SyncRoot)
            {
                this.List.Add(f);
            }

            return f;
        }
        /// <summary>
        /// Adds a datafield to the collection.
        /// </summary>
        public DataField Add(DataFieldTypeEnum type, string var, bool required, string label, string description)
        {
            DataField f = CreateField(type);  // create the right field type
            f.Var = var;
            f.Label = label;
            f.Required = required;
            f.Description = description;

            lock(SyncRoot)
            {
                this.List.Add(f);
            }

            return f;
        }

        /// <summary>
        /// Creates a copy of the collection containing clones of all its fields.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The copy is built outside the lock; only reading this collection needs to be
            // guarded.
            DataFields ret = new DataFields();

            lock(SyncRoot)
            {
                int cMax = Count;
                for(int i=0; i<cMax; i++)
                {
                    DataField f = this[i];
                    // Each field is cloned, so editing the copy never changes fields held by this
                    // collection.
                    ret.Add((DataField)f.Clone());
                }
            }
            return ret;
        }
        /// <summary>
        /// Determines whether this collection contains a specific element.
        /// </summary>
        public bool Contains(DataField item)
        {
            bool ret;
            lock(SyncRoot)
            {
                ret = this.List.Contains(item);
            }
            return ret;
        }

        /// <summary>
        /// Determines whether this collection contains the element with the specific Var.
        /// </summary>
        public bool Contains(string var)
        {
            // Returning from inside the lock is fine; the lock is released when the method exits.
            // A stored field with a null Var throws here.
            lock(SyncRoot)
            {
                foreach(DataField item in List)
                {
                    if(item.Var.Equals(var))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Creates a new field of a specific type and returns it.
        /// </summary>
        /// <param name="type">Type of field to create</param>
        /// <returns>The field, or null if the type is unknown</returns>
        public static DataField CreateField(DataFieldTypeEnum type)
        {
            // Returns null for any value without a case, so callers must check the result before
            // use.
            switch(type)
            {
                case DataFieldTypeEnum.TextSingle:
                    return new Core.Extensions.Data.Fields.TextSingleField();

                case DataFieldTypeEnum.TextMulti:
                    return new Core.Extensions.Data.Fields.TextMultiField();

                case DataFieldTypeEnum.TextPrivate:
                    return new Core.Extensions.Data.Fields.TextPrivateField();

                case DataFieldTypeEnum.Hidden:
                    return new Core.Extensions.Data.Fields.HiddenField();

                case DataFieldTypeEnum.Fixed:
                    return new Core.Extensions.Data.Fields.FixedField();

                case DataFieldTypeEnum.JIDSingle:
                    return new Core.Extensions.Data.Fields.JIDSingleField();

                case DataFieldTypeEnum.JIDMulti:
                    return new Core.Extensions.Data.Fields.JIDMultiField();

                case DataFieldTypeEnum.Boolean:
                    return new Core.Extensions.Data.Fields.BooleanField();

                case DataFieldTypeEnum.ListSingle:
                    return new Core.Extensions.Data.Fields.ListSingleField();

                case DataFieldTypeEnum.ListMulti:
                    return new Core.Extensions.Data.Fields.ListMultiField();

                case DataFieldTypeEnum.UnTyped:
                    return new Core.Extensions.Data.Fields.UntypedDataField();

                case DataFieldTypeEnum.DateTime:
                    return new Core.Extensions.Data.Fields.DateTimeField();

                case DataFieldTypeEnum.Int32Single:
                    return new Core.Extensions.Data.Fields.Int32SingleField();

                default:
                    return null;
            }
        }

        /// <summary>
        /// Creates a new field of a specific type and returns it.
        /// </summary>
        /// <param name="type">Type of field to create</param>
        /// <returns>The field, or null if the type is unknown</returns>
        public static DataField CreateField(string type)
        {
            // Maps the protocol type strings to field classes; an unmatched string, including a
            // null one, leaves f null.
            DataField f=null;

            if(type == "text-single")
            {
                // Only this branch goes through the enum overload; the others construct their
                // field directly and must be kept in step with that overload by hand.
                f = CreateField(DataFieldTypeEnum.TextSingle);
            }
            else if(type == "text-multi")
            {
                f = new Core.Extensions.Data.Fields.TextMultiField();
            }
            else if(type == "text-private")
            {
                f = new Core.Extensions.Data.Fields.TextPrivateField();
            }
            else if(type == "list-single")
            {
                f = new Core.Extensions.Data.Fields.ListSingleField();
            }
            else if(type == "list-multi")
            {
                f = new Core.Extensions.Data.Fields.ListMultiField();
            }
            else if(type == "boolean")
            {
                f = new Core.Extensions.Data.Fields.BooleanField();
            }
            else if(type == "fixed")
            {
                f = new Core.Extensions.Data.Fields.FixedField();
            }
            else if(type == "hidden")
            {
                f = new Core.Extensions.Data.Fields.HiddenField();
            }
            else if(type == "jid-single")
            {
                f = new Core.Extensions.Data.Fields.JIDSingleField();
            }
            else if(type == "jid-multi")
            {
                f = new Core.Extensions.Data.Fields.JIDMultiField();
            }
            else if(type == "")
            {
                // An empty type string, as GetAttribute returns when the attribute is absent,
                // yields an untyped field.
                f = new Core.Extensions.Data.Fields.UntypedDataField();
            }
            else if(type == "datetime")
            {
                f = new Core.Extensions.Data.Fields.DateTimeField();
            }
            else if(type == "int32-single")
            {
                f = new Core.Extensions.Data.Fields.Int32SingleField();
            }

            return f;
        }

        /// <summary>
        /// Creates a new field of a specific type and returns it.
        /// </summary>
        /// <param name="type">Type of field to create</param>
        /// <returns>The field, or null if the type is unknown</returns>
        public static DataField CreateField(DataFieldTypeEnum type, Raldatro.DrareTro.Core.Extensions.Data.Fields.UntypedDataField baseField)
        {
            // Turns an already parsed untyped field into the typed field named by the enum, using
            // that type's ParseField.
            switch(type)
            {
                case DataFieldTypeEnum.TextSingle:
                    return Core.Extensions.Data.Fields.TextSingleField.ParseField(baseField);

                case DataFieldTypeEnum.TextMulti:
                    return Core.Extensions.Data.Fields.TextMultiField.ParseField(baseField);

                case DataFieldTypeEnum.TextPrivate:
                    return Core.Extensions.Data.Fields.TextPrivateField.ParseField(baseField);

                case DataFieldTypeEnum.Hidden:
                    return Core.Extensions.Data.Fields.HiddenField.ParseField(baseField);

                case DataFieldTypeEnum.Fixed:
                    return Core.Extensions.Data.Fields.FixedField.ParseField(baseField);

                case DataFieldTypeEnum.JIDSingle:
                    return Core.Extensions.Data.Fields.JIDSingleField.ParseField(baseField);

                case DataFieldTypeEnum.JIDMulti:
                    return Core.Extensions.Data.Fields.JIDMultiField.ParseField(baseField);

                case DataFieldTypeEnum.Boolean:
                    return Core.Extensions.Data.Fields.BooleanField.ParseField(baseField);

                case DataFieldTypeEnum.ListSingle:
                    return Core.Extensions.Data.Fields.ListSingleField.ParseField(baseField);

                case DataFieldTypeEnum.ListMulti:
                    return Core.Extensions.Data.Fields.ListMultiField.ParseField(baseField);

                case DataFieldTypeEnum.UnTyped:
                    return Core.Extensions.Data.Fields.UntypedDataField.ParseField(baseField);

                case DataFieldTypeEnum.DateTime:
                    return Core.Extensions.Data.Fields.DateTimeField.ParseField(baseField);

                case DataFieldTypeEnum.Int32Single:
                    return Core.Extensions.Data.Fields.Int32SingleField.ParseField(baseField);

                default:
                    return null;
            }
        }


        /// <summary>
        /// Populate the passed XmlElement with the members of the collection.
        /// </summary>
        public void GetProperties(XmlNode properties)
        {
            lock(SyncRoot)
            {
                int cMax = Count;
                for(int i=0; i<cMax; i++)
                {
                    // Each field is written into its own "field" element in the jabber:x:data
                    // namespace, appended before the field fills it in.
                    XmlNode container = properties.OwnerDocument.CreateElement("field", "jabber:x:data");
                    properties.AppendChild(container);
                    this[i].GetProperties(container);
                }
            }
        }
        /// <summary>
        /// Merges this set of fields with another set.
        /// </summary>
        public void Merge(DataFields fieldsToMergeWith)
        {
            // The other collection is locked first and this one second; two threads merging two
            // collections into each other in opposite directions can deadlock.
            lock(fieldsToMergeWith.SyncRoot)
            {
                foreach(DataField f in fieldsToMergeWith)
                {
                    lock(SyncRoot)
                    {
                        bool foundOne = false;
                        // Fields are matched by Var; a field whose Var already appears here is
                        // skipped, so existing values win and are not overwritten.
                        foreach(DataField tmp in this)
                        {
                            if(tmp.Var.Equals(f.Var))
                            {
                                foundOne = true;
                            }
                        }

                        if(!foundOne)
                        {
                            // Add takes SyncRoot again; this works because Monitor locks are
                            // re-entrant on the same thread.
                            this.Add((DataField)f.Clone());
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Removes the first occurrence of a specific field from the collection.
        /// </summary>
        public void Remove(DataField item)
        {
            lock(SyncRoot)
            {
                this.List.Remove(item);
            }
        }

        /// <summary>
        /// Populate the collection with the items stored in the XmlNode's child nodes.
        /// </summary>
        public void SetProperties(XmlNode properties)
        {
            // Existing fields are dropped before reading, so the collection afterwards mirrors
            // only the given node.
            if(Count > 0)
            {
                Clear();
            }

            lock(SyncRoot)
            {
                int cMax = properties.ChildNodes.Count;
                for(int i=0; i<cMax; i++)
                {
                    XmlNode node = properties.ChildNodes[i];
                    // Only child elements named "field" are read; text, comments and other
                    // elements are ignored.
                    if(node.NodeType == XmlNodeType.Element && node is XmlElement  && node.Name.Equals("field"))
                    {
                        XmlElement e = (XmlElement)node;
                        DataField f = null;

                        // create the field from its type attribute
                        f = CreateField(e.GetAttribute("type"));
                        // A type string that CreateField does not recognise is read as an
                        // untyped field.
                        if(f == null)
                        {
                            f = CreateField(DataFieldTypeEnum.UnTyped);
                        }
                        f.SetProperties(node);
                        Add(f);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the element with the specified var.  If the specified var does not exist,
        /// null will be returned.
        /// </summary>
        public DataField this[string var]
        {
            // Returns the first field whose Var matches, or null when none does; a stored field
            // with a null Var throws.
            get
            {
                lock(SyncRoot)
                {
                    foreach(DataField f in List)
                    {
                        if(f.Var.Equals(var))
                        {
                            return f;
                        }
                    }

                    return null;
                }
            }
        }
        /// <summary>
        /// Synchronized indexer, rather than the default List's indexer, which
        /// is not synhcronized.
        /// </summary>
        public DataField this[int index] 
        {
            get 
            {
                DataField ret;
                // An index outside 0..Count-1 throws ArgumentOutOfRangeException from the
                // underlying list.
                lock(SyncRoot)
                {
                    ret = (DataField)List[index];
                }

                return ret;
            }
        }
        /// <summary>
        /// Gets an Object which may be used for synchornization
        /// </summary>
        public object SyncRoot
        {
            get
            {
                // The lock used by every member above; outside callers that enumerate the
                // collection should lock on it too.
                return List.SyncRoot;
            }
        }
    }
}
