using System;
using System.Data;
using System.IO;

namespace Raldatro.Trace
{
    public class TraceItem : DataSet
    {
        public TraceItem()
        {
            DataSetName = "TraceItem";
            Tables.Add(new TraceItemsDataTable());
        }

        public TraceItemsDataTable TraceItems
        {
            // This name must match the one given in the TraceItemsDataTable constructor.
            get { return (TraceItemsDataTable)Tables["TraceItems"]; }
        }

        public static TraceItem FromString(string xml)
        {
            TraceItem item = new TraceItem();
            using (StringReader reader = new StringReader(xml))
            {
                // Element names must match "TraceItem" and "TraceItems". DataSet XML writes the
                // "Class Name" column as Class_x0020_Name.
                item.ReadXml(reader);
            }
            return item;
        }

        public class TraceItemsDataTable : DataTable
        {
            public TraceItemsDataTable()
                : base("TraceItems")
            {
                Columns.Add("TimeStamp", typeof(DateTime));
                Columns.Add("Level", typeof(string));
                Columns.Add("Category", typeof(string));
                Columns.Add("ThreadID", typeof(int));
                Columns.Add("ThreadName", typeof(string));
                Columns.Add("Class Name", typeof(string));
                Columns.Add("Message", typeof(string));
            }
        }
    }
}
