/*
 * Extension helpers that turn a sequence into a DataTable. Each row's values come from a caller
 * delegate that returns one object array per item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;

namespace Raldatro.DrareTro.Server.AdministrationGateway
{

    public static class TableExtensions
    {
        public delegate object[] CreateRowDelegate<T>(T t);

        public static DataTable CreateTable<T>(this IQueryable<T> query, CreateRowDelegate<T> fn)
        {
            var ret = new DataTable();

            foreach (var item in query)
            {
                // Columns are built once, from the public properties of the first item's runtime
                // type, so the delegate must return values in that property order. An empty query
                // gives a table with no columns.
                if (ret.Columns.Count == 0)
                {
                    var pis = item.GetType().GetProperties();
                    foreach (var pi in pis)
                    {
                        //Is it a nullable type?
                        if (pi.PropertyType.IsGenericType)
                        {
                            // A generic property type is taken as Nullable<T>, and the column uses
                            // T, since a DataColumn cannot have a Nullable type.
                            ret.Columns.Add(pi.Name, Nullable.GetUnderlyingType(pi.PropertyType));
                        }
                        else
                        {
                            ret.Columns.Add(pi.Name, pi.PropertyType);
                        }
                    }
                }

                var o = fn.Invoke(item);
                ret.Rows.Add(o);
            }

            return ret;
        }

        public static DataTable MT_MakeDataTable<T>(this IEnumerable<T> list, CreateRowDelegate<T> fn)
        {
            DataTable table = new DataTable();
            foreach (T item in list)
            {
                object[] row = fn(item);
                // The first row fixes the column count. The columns get default names (Column1,
                // Column2, ...) and the default String data type.
                if (table.Columns.Count == 0)
                {
                    for (int i = 0; i < row.Length; i++)
                    {
                        table.Columns.Add();
                    }
                }
                table.Rows.Add(row);
            }
            return table;
        }

        public delegate object[] CreateNewRowDelegate<T>(T t);

    }
}
