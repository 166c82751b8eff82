using System.Collections.Generic;
using System.Data;
using System.Data.EntityClient;
using System.Data.Metadata.Edm;
using System.Linq;
using System.Data.Common;

namespace Raldatro.DrareTro.Server.AdministrationGateway
{
    public static class DataHelper {
        /// <summary>
        /// One shared ObjectItemCollection is used to look up EDM primitive types for every call.
        /// </summary>
        private static readonly ObjectItemCollection oc = new ObjectItemCollection();

        /// <summary>
        /// Creates a data table from an entity data reader.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static DataTable LoadTable(EntityDataReader reader) {
            // Reading the reader to the end through Enumerate disposes it, so the reader cannot be
            // used after this returns.
            var table = LoadSchema(reader.DataRecordInfo);
            table.FillWith(reader.Enumerate());
            return table;
        }

        /// <summary>
        /// Creates a data table with columns from the given DataRecordInfo.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static DataTable LoadSchema(DataRecordInfo info) {
            // The table is named after the record type's full EDM name.
            var table = new DataTable(info.RecordType.EdmType.FullName);

            // Fields whose type is not an EDM primitive convert to null and are dropped, so the
            // table has only scalar columns.
            var columns = info.FieldMetadata
                              .Select(field => field.ConvertToColumn())
                              .Where(column => column != null);

            foreach (var column in columns)
                table.Columns.Add(column);

            return table;
        }

        /// <summary>
        /// Converts the given FieldMetaData to a system.data datcolumn
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static DataColumn ConvertToColumn(this FieldMetadata field) {
            var type = field.FieldType.TypeUsage.EdmType;
            // The field's EDM type is matched by full name to a primitive type, then mapped to its
            // CLR type. For example, an Edm.Int32 field becomes a System.Int32 column.
            var types = from p in oc.GetPrimitiveTypes()
                        where p.GetEdmPrimitiveType().FullName == type.FullName
                        select p.ClrEquivalentType;

            var clrType = types.FirstOrDefault();
            if (clrType == null)
                return null;

            // The column name is the field name, which FillWith relies on to copy values by name.
            return new DataColumn(field.FieldType.Name, clrType);
        }

        /// <summary>
        /// Adds the given rows to the data table.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="records"></param>
        public static void FillWith(this DataTable table, IEnumerable<IDataRecord> records) {
            foreach (var record in records) {
                var row = table.NewRow();

                // Values are copied by column name, so any column dropped from the schema is
                // skipped here too.
                foreach (DataColumn column in table.Columns)
                    row[column.ColumnName] = record[column.ColumnName];

                table.Rows.Add(row);
            }
        }

        /// <summary>
        /// Enumerates and closes an IDataReader
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public static IEnumerable<IDataRecord> Enumerate(this IDataReader reader) {
            // Every record yielded is the same reader object, already advanced. Callers must read
            // each record before asking for the next, and must not keep it.
            using (reader) {
                while (reader.Read())
                    yield return reader;
            }
        }
    }
}
