namespace PacketEntityModel { 
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.EntityClient;
    using System.Data.Metadata.Edm;
    using System.Linq;

    /// <summary>
    /// Utility class that converts from an EntityClient/Object query to a .NET DataTable
    /// </summary>
    public static class DataHelper {
        /// <summary>
        /// A single shared collection is used only to look up primitive types by EDM name.
        /// </summary>
        static readonly ObjectItemCollection oc = new ObjectItemCollection();

        /// <summary>
        /// Runs a query as a reader, stepping through each result to build a DataTable
        /// </summary>
        public static DataTable LoadTable(EntityDataReader reader) {
            var table = LoadSchema(reader.DataRecordInfo);
            table.FillWith(reader.Enumerate());
            return table;
        }

        /// <summary>
        /// Initializes a DataTable based on a model entity specification.
        /// </summary>
        public static DataTable LoadSchema(DataRecordInfo info) {
            var table = new DataTable(info.RecordType.EdmType.FullName);
            // Fields with no matching CLR primitive give null and are dropped, so the table may
            // have fewer columns than the record.
            var columns = info.FieldMetadata.Select(field => ConvertToColumn(field)).Where(column => column != null);

            foreach (var column in columns) { 
                table.Columns.Add(column);
            }            

            return table;
        }

        /// <summary>
        /// Creates a column schema to correspond with the data model.
        /// </summary>
        public static DataColumn ConvertToColumn(FieldMetadata field) {
            var type = field.FieldType.TypeUsage.EdmType;
            var primitives = from p in oc.GetPrimitiveTypes() where p.GetEdmPrimitiveType().FullName == type.FullName select p.ClrEquivalentType;
            // The first CLR type whose EDM primitive full name matches is used; for example
            // Edm.Int32 maps to System.Int32.
            var clrType = primitives.FirstOrDefault();

            if (clrType == null) { return null; }

            // The column takes the field's name, which FillWith later uses to read each record, so
            // the names must match.
            return new DataColumn(field.FieldType.Name, clrType);
        }

        /// <summary>
        /// Extension method that takes the result from an entity client/object query and copies it
        /// into a DataTable.
        /// </summary>
        public static void FillWith(this DataTable table, IEnumerable<IDataRecord> records) {
            foreach (var record in records) {
                var row = table.NewRow();

                foreach (DataColumn column in table.Columns) {
                    // Values are copied by column name, so only columns kept by LoadSchema are
                    // filled and the others are ignored.
                    row[column.ColumnName] = record[column.ColumnName];
                }

                table.Rows.Add(row);
            }
        }

        /// <summary>
        /// Allows iteration through a DataReader object.
        /// </summary>
        public static IEnumerable<IDataRecord> Enumerate(this IDataReader reader) {
            // The reader is disposed when enumeration ends or is abandoned; the same reader object
            // is yielded each time, so each record must be read before moving to the next.
            using (reader) {
                while (reader.Read()) {
                    yield return reader;
                }
            }
        }
    }
}
