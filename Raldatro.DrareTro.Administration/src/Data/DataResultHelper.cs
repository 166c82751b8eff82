/*
 * Converts between the tabular System.Data form and the form-data result type. Parse turns each
 * row of a single-table DataSet into a DataItem that holds one untyped text field per column.
 * AsDataSet does the reverse: it first builds one column for each distinct field name across all
 * items, then adds one row per item. The two passes are needed because a column must exist before
 * any row can set a value in it.
 */
using System;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Administration.Users;
using System.Security.Cryptography;
using System.Data;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Administration.Data
{
  public static class DataResultHelper
  {
    public static Raldatro.DrareTro.Core.Extensions.Data.Forms.DataResult Parse(System.Data.DataSet ds, Raldatro.DrareTro.Core.Extensions.Data.DataFields definitions)
    {
      Raldatro.DrareTro.Core.Extensions.Data.Forms.DataResult dr = new Raldatro.DrareTro.Core.Extensions.Data.Forms.DataResult();
      dr.FieldDefinitions = definitions;

      // Anything other than exactly one table with at least one row gives an empty result that
      // still carries the field definitions. A DataSet with two tables is ignored entirely.
      if (ds == null || ds.Tables.Count != 1 || ds.Tables[0].Rows.Count < 1)
        return dr;

      DataTable dt = ds.Tables[0];
      DataColumnCollection dcc = dt.Columns;

      foreach (DataRow dtr in dt.Rows)
      {
        Raldatro.DrareTro.Core.Extensions.Data.DataItem di = new Raldatro.DrareTro.Core.Extensions.Data.DataItem();

        foreach(DataColumn dc in dcc)
        {
          // Every value is sent as its text; DBNull becomes an empty string.
          di.Fields.Add(new Raldatro.DrareTro.Core.Extensions.Data.Fields.UntypedDataField(null, dc.ColumnName, false, dtr[dc.ColumnName].ToString()));
        }

        dr.Items.Add(di);
      }

      return dr;
    }

      static Type _stringType = typeof(string);
      static Type _boolType = typeof(bool);
      static Type _intType = typeof(int);
      static Type _dateType = typeof(DateTime);

    public static DataSet AsDataSet(Raldatro.DrareTro.Core.Extensions.Data.Forms.DataResult result)
    {
      DataSet ds = new DataSet();
      DataTable dt = new DataTable();
      ds.Tables.Add(dt);

      // A null or empty result still returns a DataSet with one table that has no columns.
      if (result == null || result.Items.Count < 1)
        return ds;


      foreach(Raldatro.DrareTro.Core.Extensions.Data.DataItem di in result.Items)
      {

        foreach(Raldatro.DrareTro.Core.Extensions.Data.DataField df in di.Fields)
        {
          Type t;

          // Work around to bug discovered in es.FieldDefinitions.GetDisplayableOrValues()
          // The fix: Use Type safe If statements here so avoid the problem.
          object o = null;

          if(o == null)
              o = df.Value;

          // The column type comes from the first item that has a field with this name. A string,
          // bool or DateTime value gives that type, and any other value, including null, gives an
          // int column. Later items cannot change the type.
          if (o is string)
            t = _stringType;
          else if (o is bool)
            t = _boolType;
          else if (o is DateTime)
            t = _dateType;
          else
            t = _intType;

          // Fields with the same name across items share one column.
          if (!dt.Columns.Contains(df.Var))
            dt.Columns.Add(df.Var, t);
        }
      }

      foreach (Raldatro.DrareTro.Core.Extensions.Data.DataItem di in result.Items)
      {
        // A column for which an item has no field stays DBNull in that item's row.
        DataRow dr = dt.NewRow();

        foreach (Raldatro.DrareTro.Core.Extensions.Data.DataField df in di.Fields)
        {
            // Work around to bug discovered in es.FieldDefinitions.GetDisplayableOrValues()
          // The fix: Use Type safe If statements here so avoid the problem.
          object o = null;

          if(o == null)
              o = df.Value;

          // Assignment converts the value to the column's type, and a value that cannot be
          // converted makes it throw.
          dr[df.Var] = o;
        }

        dt.Rows.Add(dr);
      }

      return ds;
    }
  }
}
