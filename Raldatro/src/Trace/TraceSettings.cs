using System;
using System.Data;

namespace Raldatro.Trace
{
    public static class TraceSettings
    {
        /// <summary>
        /// Returns a DataSet with one empty table, in which the level is held as its integer value.
        /// </summary>
        public static DataSet CreateLevelsDataSet()
        {
            DataSet ds = new DataSet("TraceLevels");
            DataTable table = ds.Tables.Add("TraceLevel");
            table.Columns.Add("Class", typeof(string));
            table.Columns.Add("Level", typeof(int));
            table.Columns.Add("Description", typeof(string));
            return ds;
        }
    }
}
