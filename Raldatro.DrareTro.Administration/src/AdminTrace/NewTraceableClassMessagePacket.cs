using System;
using System.Xml;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Core.Message;
using System.Data;

namespace Raldatro.DrareTro.Administration.AdminTrace
{
    /// <summary>
    /// This message packet is sent by a subordinate server or a server component to subscribe to traceable class information
    /// </summary>
    [AsynchronousPacketAttribute(typeof(HeadlineMessagePacket))]
    public class NewTraceableClassMessagePacket : HeadlineMessagePacket
    {
        private const string ROOT_ELE = "NewTraceableClass";
        private DataSet _ds;
        
        #region Constructors
        /// <summary>
        /// Create a new NewTraceableClassMessagePacket instance
        /// </summary>
        public NewTraceableClassMessagePacket() : this(null, null, null)
        { }

        /// <summary>
        /// Create a new NewTraceableClassMessagePacket for toJID
        /// </summary>
        /// <param name="toJID"></param>
        public NewTraceableClassMessagePacket(JabberID toJID) : this(toJID, null, null)
        { }
        
        /// <summary>
        /// Create a new NewTraceableClassMessagePacket instance
        /// </summary>
        /// <param name="toJID"></param>
        /// <param name="fromJID"></param>
        public NewTraceableClassMessagePacket(JabberID toJID, JabberID fromJID) : this(toJID, fromJID, null)
        { 
        }

        /// <summary>
        /// Create a new NewTraceableClassMessagePacket instance
        /// </summary>
        /// <param name="toJID"></param>
        /// <param name="fromJID"></param>
        /// <param name="ds">A dataset containing the information about the new traceable class. 
        /// On a per table basis each column name must be <strong>Name</strong> and must contain an <strong>arguments</strong> element containing 
        /// the argument names in order of occurrence in the traceable member.
        /// </param>
        public NewTraceableClassMessagePacket(JabberID toJID, JabberID fromJID, DataSet ds)
        : base (toJID, fromJID)
        {
            _ds = ds;
        }
        #endregion

        #region Accessors
        public DataSet Dataset
        {
            get
            {
                return _ds;
            }
            set
            {
                _ds = value;
            }
        }
        #endregion

        #region Overrided methods
        /// <summary>
        /// Each row becomes one element; every column writes a Name element holding the cell value,
        /// and a non-empty value also adds an arguments element naming the column.
        /// </summary>
        public override void GetProperties(XmlNode properties)
        {
            XmlDocument doc;
            
            if (_ds != null)
            {
                doc = properties.OwnerDocument;
                foreach (DataTable table in _ds.Tables)
                {
                    foreach (DataRow r in table.Rows)
                    {
                        XmlElement element;

                        element = (XmlElement)properties.AppendChild(doc.CreateElement(ROOT_ELE));
                        foreach (DataColumn col in table.Columns)
                        {
                            XmlElement arg;

                            arg = (XmlElement)element.AppendChild(doc.CreateElement("Name"));
                            // The cell is converted to text; a DBNull cell gives an empty string.
                            arg.InnerText = Convert.ToString(r[col]);
                            if (arg.InnerText != "")
                            {
                                XmlElement args = (XmlElement)element.AppendChild(doc.CreateElement("arguments"));

                                XmlElement argtest = (XmlElement)args.AppendChild(doc.CreateElement("argument"));
                                argtest.InnerText = col.ColumnName;
                            }
                        }
                    }
                }
            }
        }

        public override void SetProperties(XmlNode properties)
        {
            XmlNodeList elements;

            // Any previous dataset is replaced even if no matching elements are present, leaving
            // an empty dataset.
            _ds = new DataSet();
            foreach (XmlElement element in properties.SelectNodes(ROOT_ELE))
            {
                foreach (XmlElement arg in element.ChildNodes)
                {
                    if (arg.LocalName == "Name")
                    {
                        // Only the arguments element that directly follows this Name belongs to it.
                        elements = arg.SelectNodes("following-sibling::*[1][self::arguments]/argument");
                        if (elements.Count != 0)
                        {
                            DataTable dt;

                            // Each Name becomes a table whose columns are the argument names in
                            // document order; a Name with no arguments yields no table, and a
                            // repeated name adds its columns to the existing table.
                            dt = _ds.Tables.Contains(arg.InnerText) ? _ds.Tables[arg.InnerText] : new DataTable(arg.InnerText);
                            foreach (XmlElement el in elements)
                            {
                                DataColumn col;

                                col = new DataColumn(el.InnerText);
                                if (!dt.Columns.Contains(col.ColumnName))
                                    dt.Columns.Add(col);
                            }
                            if (dt.DataSet == null)
                                _ds.Tables.Add(dt);
                        }
                    }
                }
            }
        }

        public override bool MatchesXML(XmlDocument XML)
        {
            XmlNode node;

            // Matches only headline messages that carry a NewTraceableClass child element.
            node = XML.SelectSingleNode("message[@type='headline' and " + ROOT_ELE + "]");
            return (node != null);
        }

        public override Packet CreateInstance()
        {
            NewTraceableClassMessagePacket copy;

            copy = new NewTraceableClassMessagePacket();
            if (_ds != null)
            {
                // The copy goes into a dataset of the new instance; the current one is kept, and
                // the new instance is given it below.
                copy._ds = new DataSet();
                foreach (DataTable table in _ds.Tables)
                {
                    foreach (DataRow r in table.Rows)
                    {
                        DataTable rowTable;

                        rowTable = new DataTable();
                        foreach (DataColumn col in table.Columns)
                        {
                            if (r[col] == null)
                            {
                                col.DataType = typeof(string);
                                col.DefaultValue = (string)r[col];
                            }
                            else
                            {
                                if (col.DataType == typeof(bool))
                                {
                                    col.DefaultValue = bool.Parse(Convert.ToString(r[col]));
                                }
                                else if (col.DataType == typeof(int))
                                {
                                    col.DefaultValue = int.Parse(Convert.ToString(r[col]));
                                }
                                else
                                {
                                    col.DefaultValue = Convert.ToString(r[col]);
                                }
                                rowTable.Columns.Add(col.ColumnName, col.DataType).DefaultValue = col.DefaultValue;
                            }
                        }
                        copy._ds.Tables.Add(rowTable);
                    }
                }
                copy.Dataset = _ds;
            }
            return copy;
        }
        #endregion
    }
}
