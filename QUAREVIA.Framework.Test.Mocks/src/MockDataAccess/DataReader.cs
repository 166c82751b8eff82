using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;

namespace QUAREVIA.Framework.Test.Mocks.MockDataAccess
{
  /// <summary>
  /// An in-memory reader over one or more result sets. SetColumnNames and AddRow always act on the
  /// last result set.
  /// </summary>
  [ExcludeFromCodeCoverage]
  public class DataReader : IDataReader
  {
    private class Result
    {
      public string[] ColumnNames = new string[0];
      public readonly List<object[]> Rows = new List<object[]>();
    }

    private readonly List<Result> _results = new List<Result> { new Result() };
    private int _resultIndex;
    /// <summary>
    /// This starts at -1 so the first Read moves to row 0.
    /// </summary>
    private int _rowIndex = -1;
    private bool _isClosed;

    public void SetColumnNames(params string[] columnNames) => _results[_results.Count - 1].ColumnNames = columnNames;

    public void AddRow(params object[] values) => _results[_results.Count - 1].Rows.Add(values);

    public void AddResult() => _results.Add(new Result());

    /// <summary>
    /// The other reader's result objects are shared, not copied. Afterwards, AddRow acts on the
    /// appended reader's last result set.
    /// </summary>
    public void AppendReader(DataReader reader) => _results.AddRange(reader._results);

    private Result current => _results[_resultIndex];
    private object[] row => current.Rows[_rowIndex];

    /// <summary>
    /// The index keeps increasing past the end, and every later call returns false.
    /// </summary>
    public bool Read() => ++_rowIndex < current.Rows.Count;

    public bool NextResult()
    {
      // When there are no more result sets, this returns false and the position does not move.
      if (_resultIndex + 1 >= _results.Count)
        return false;
      _resultIndex++;
      _rowIndex = -1;
      return true;
    }

    public object this[int i] => GetValue(i);
    public object this[string name] => GetValue(GetOrdinal(name));
    public int FieldCount => current.ColumnNames.Length;
    public int Depth => 0;
    public bool IsClosed => _isClosed;
    public int RecordsAffected => -1;
    /// <summary>
    /// Close only sets the flag; reading still works afterwards.
    /// </summary>
    public void Close() => _isClosed = true;
    public void Dispose() => Close();
    public DataTable GetSchemaTable() => throw new NotSupportedException();

    /// <summary>
    /// A null cell reads as DBNull.
    /// </summary>
    public object GetValue(int i) => row[i] ?? DBNull.Value;
    public bool IsDBNull(int i) => GetValue(i) == DBNull.Value;
    /// <summary>
    /// The lookup ignores case and returns -1 when the name is missing, so the string indexer then
    /// throws.
    /// </summary>
    public int GetOrdinal(string name) => Array.FindIndex(current.ColumnNames, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
    public string GetName(int i) => current.ColumnNames[i];
    public int GetValues(object[] values)
    {
      int count = Math.Min(values.Length, row.Length);
      Array.Copy(row, values, count);
      return count;
    }

    public string GetDataTypeName(int i) => GetFieldType(i).Name;
    /// <summary>
    /// The type comes from the stored value, so a DBNull cell reports DBNull and XML-loaded cells
    /// report String.
    /// </summary>
    public Type GetFieldType(int i) => GetValue(i).GetType();
    public bool GetBoolean(int i) => Convert.ToBoolean(GetValue(i));
    public byte GetByte(int i) => Convert.ToByte(GetValue(i));
    public char GetChar(int i) => Convert.ToChar(GetValue(i));
    /// <summary>
    /// String cells are parsed with the current culture.
    /// </summary>
    public DateTime GetDateTime(int i) => Convert.ToDateTime(GetValue(i));
    public decimal GetDecimal(int i) => Convert.ToDecimal(GetValue(i));
    public double GetDouble(int i) => Convert.ToDouble(GetValue(i));
    public float GetFloat(int i) => Convert.ToSingle(GetValue(i));
    /// <summary>
    /// The value is unboxed, not converted, so a string cell throws here.
    /// </summary>
    public Guid GetGuid(int i) => (Guid)GetValue(i);
    public short GetInt16(int i) => Convert.ToInt16(GetValue(i));
    public int GetInt32(int i) => Convert.ToInt32(GetValue(i));
    public long GetInt64(int i) => Convert.ToInt64(GetValue(i));
    public string GetString(int i) => Convert.ToString(GetValue(i));
    public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) => throw new NotSupportedException();
    public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) => throw new NotSupportedException();
    public IDataReader GetData(int i) => throw new NotSupportedException();
  }
}
