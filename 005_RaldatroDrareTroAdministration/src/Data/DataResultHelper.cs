using System;
using Raldatro.DrareTro.Xml;
using Raldatro.DrareTro.Core;
using Raldatro.DrareTro.Administration.Users;
using Raldatro.DrareTro.XMPP;
using Raldatro.DrareTro.Pipes;
using System.Security.Cryptography;
using Raldatro.DrareTro.Storage;
using System.Data;
using Raldatro.DrareTro.Base;
using Raldatro.DrareTro.Administration.Tools;

namespace Raldatro.DrareTro.Administration.Data
{
  public static class DataResultHelper
  {
    /// <summary>
    /// Turns a single-table DataSet into form items, one item per row and one field per column.
    /// </summary>
    public static Raldatro.DrareTro.Core.Extensions.Data.Forms.DataResult Parse(System.Data.DataSet ds, Raldatro.DrareTro.Core.Extensions.Data.DataFields definitions)
    {
      Raldatro.DrareTro.Core.Extensions.Data.Forms.DataResult dr = new Raldatro.DrareTro.Core.Extensions.Data.Forms.DataResult(definitions);

      // A null set, more than one table, or no rows gives an empty result that still carries the
      // definitions.
      if (ds == null || ds.Tables.Count != 1 || ds.Tables[0].Rows.Count < 1)
        return dr;

      DataTable dt = ds.Tables[0];
      DataColumnCollection dcc = dt.Columns;

      foreach (DataRow dtr in dt.Rows)
      {
        Raldatro.DrareTro.Core.Extensions.Data.Forms.DataItem di = new Raldatro.DrareTro.Core.Extensions.Data.Forms.DataItem();

        foreach(DataColumn dc in dcc)
        {
          Raldatro.DrareTro.Core.Extensions.Data.Fields.DataField df = new Raldatro.DrareTro.Core.Extensions.Data.Fields.DataField();
          df.Name = dc.ColumnName;

          // Strings and integers go into Value, while bools and DateTimes go into the Values list.
          // Anything else uses ToString, so DBNull becomes an empty string.
          if (dtr[df.Name] is string)
            df.Value = (string)dtr[df.Name];
          else if (dtr[df.Name] is Int32)
          {
            df.Value = ((Int32)dtr[df.Name]).ToString();
          }
          else if (dtr[df.Name] is long)
            df.Value = ((long)dtr[df.Name]).ToString();
          else if (dtr[df.Name] is bool)
            df.Values.Add(((bool)dtr[df.Name]).ToString());
          else if (dtr[df.Name] is DateTime)
            df.Values.Add(((DateTime)dtr[df.Name]).ToString());
          else
            df.Value = dtr[df.Name].ToString();


          di.Item.Add(df);
        }

        dr.Items.Add(di);
      }

      return dr;
    }

      static Type AsDataSet_stringType = typeof(string);
      static Type AsDataSet_boolType = typeof(bool);
      static Type AsDataSet_intType = typeof(int);
      static Type AsDataSet_dateType = typeof(DateTime);

    /// <summary>
    /// Always returns a set with one table, which is empty for a null or empty result.
    /// </summary>
    public static DataSet AsDataSet(Raldatro.DrareTro.Core.Extensions.Data.Forms.DataResult result)
    {
      DataSet ds = new DataSet();
      DataTable dt = new DataTable();
      ds.Tables.Add(dt);

      if (result == null || result.Items.Count < 1)
        return ds;


      foreach(Raldatro.DrareTro.Core.Extensions.Data.Forms.DataItem di in result)
      {

        foreach(Raldatro.DrareTro.Core.Extensions.Data.Fields.DataField df in di)
        {
          Type t;

          // Work around to bug discovered in es.FieldDefinitions.GetDisplayableOrValues()
          // The fix: Use Type safe If statements here so avoid the problem.
          object o = null;

          // A field's value is taken from GetDisplayableOrValues when Values exists, otherwise
          // from Value.
          if (df.Values != null)
              o = df.GetDisplayableOrValues();

          if(o == null)
              o = df.Value;

          // The column type comes from the first item that has the field: string, bool or
          // DateTime, and anything else is typed int.
          if (o is string)
            t = AsDataSet_stringType;
          else if (o is bool)
            t = AsDataSet_boolType;
          else if (o is DateTime)
            t = AsDataSet_dateType;
          else
            t = AsDataSet_intType;

          // Columns are added only once, so later items cannot change a column's type.
          if (!dt.Columns.Contains(df.Name))
            dt.Columns.Add(df.Name, t);
        }
      }

      // Second pass: rows are filled after every column exists. Fields missing from an item stay
      // DBNull.
      foreach (Raldatro.DrareTro.Core.Extensions.Data.Forms.DataItem di in result)
      {
        DataRow dr = dt.NewRow();

        foreach (Raldatro.DrareTro.Core.Extensions.Data.Fields.DataField df in di)
        {
            // Work around to bug discovered in es.FieldDefinitions.GetDisplayableOrValues()
          // The fix: Use Type safe If statements here so avoid the problem.
          object o = null;

          if (df.Values != null)
              o = df.GetDisplayableOrValues();

          if(o == null)
              o = df.Value;

          dr[df.Name] = o;
        }

        dt.Rows.Add(dr);
      }

      return ds;
    }
  }
}
