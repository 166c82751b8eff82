using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using NUnit.Framework;
using QUAREVIA.Framework.Service.DataAccessContract;

namespace QUAREVIA.Framework.Test.Mocks.MockDataAccess
{
  /// <summary>
  /// This test double replays queued results in FIFO order, one per call, and records every call so
  /// Verify can compare the calls against the expected ones.
  /// </summary>
  [ExcludeFromCodeCoverage]
  public class DataAccessMockImpl : IDataAccess
  {
    /// <summary>
    /// A row value of exactly "[null]" becomes DBNull. Any other text is kept as a string.
    /// </summary>
    private const string NullValue = "[null]";

    private readonly Dictionary<string, XmlElement> _schemas = new Dictionary<string, XmlElement>();
    private readonly Dictionary<string, XmlElement> _dataSets = new Dictionary<string, XmlElement>();
    private readonly Queue<KeyValuePair<object, IDictionary<string, object>>> _results = new Queue<KeyValuePair<object, IDictionary<string, object>>>();
    private readonly List<KeyValuePair<string, DbParameter[]>> _expectedCalls = new List<KeyValuePair<string, DbParameter[]>>();
    private readonly List<KeyValuePair<string, DbParameter[]>> _actualCalls = new List<KeyValuePair<string, DbParameter[]>>();

    public void LoadSchemas(Assembly assembly)
    {
      // Only resources whose names end in "Schemas.xml" are loaded, matched case-sensitively. A
      // schema with the same name as an earlier one replaces it.
      foreach (string name in assembly.GetManifestResourceNames().Where(n => n.EndsWith("Schemas.xml", StringComparison.Ordinal)))
      {
        using (Stream stream = assembly.GetManifestResourceStream(name))
          LoadSchemas(stream);
      }
    }

    public void LoadSchemas(Stream stream) => load(stream, "Schemas", "Schema", _schemas);

    public void LoadDataSets(Stream stream) => load(stream, "DataSets", "DataSet", _dataSets);

    public DataReader GetReaderFromXml(string dataSetName)
    {
      if (!_dataSets.TryGetValue(dataSetName, out XmlElement dataSet))
        throw new ApplicationException($"Dataset '{dataSetName}' is not found.");
      // The dataset's "schema" attribute picks the column list, and each attribute of a Row
      // element is a name=value pair.
      var reader = createReader(dataSet.GetAttribute("schema"));
      foreach (XmlElement row in dataSet.SelectNodes("Row"))
        reader.AddRow(createRow(dataSet.GetAttribute("schema"), row.Attributes.Cast<XmlAttribute>().Select(a => new KeyValuePair<string, string>(a.Name, a.Value))));
      return reader;
    }

    public DataReader GetReaderFromString(string schemaName, string rows)
    {
      var reader = createReader(schemaName);
      // Rows are split on ';' and fields on ','. For example, "a=1,b=2;a=3;" gives two rows
      // because the trailing empty piece is dropped. Null or empty input still yields one row
      // holding only the defaults.
      List<string> rowStrings = (rows ?? string.Empty).Split(';').ToList();
      if (rowStrings.Count > 1 && rowStrings[rowStrings.Count - 1].Trim().Length == 0)
        rowStrings.RemoveAt(rowStrings.Count - 1);
      foreach (string rowString in rowStrings)
      {
        // Blank fields are skipped, so "a=1,,b=2" is accepted. Only the first '=' splits, so a
        // value may contain '=' but never ',' or ';'.
        var values = rowString.Split(',').Where(f => f.Trim().Length != 0).Select(f =>
        {
          int separator = f.IndexOf('=');
          if (separator < 0)
            throw new ApplicationException($"Invalid field '{f.Trim()}': 'name=value' expected.");
          return new KeyValuePair<string, string>(f.Substring(0, separator).Trim(), f.Substring(separator + 1).Trim());
        });
        reader.AddRow(createRow(schemaName, values));
      }
      return reader;
    }

    /// <summary>
    /// Loaded schemas and datasets are kept; only the results and calls are reset.
    /// </summary>
    public void Clear()
    {
      _results.Clear();
      _expectedCalls.Clear();
      _actualCalls.Clear();
    }

    public void SetNextResult(object result, IDictionary<string, object> outputParameters)
    {
      _results.Enqueue(new KeyValuePair<object, IDictionary<string, object>>(result, outputParameters));
    }

    public void AddExpectedCall(string name, params DbParameter[] parameters)
    {
      _expectedCalls.Add(new KeyValuePair<string, DbParameter[]>(name, parameters));
    }

    public void Verify()
    {
      // Calls must match in count, order and name. Only the expected parameters are checked, so
      // extra actual parameters are ignored.
      Assert.AreEqual(_expectedCalls.Count, _actualCalls.Count, "Unexpected number of calls.");
      for (int i = 0; i < _expectedCalls.Count; i++)
      {
        Assert.AreEqual(_expectedCalls[i].Key, _actualCalls[i].Key, "Unexpected call.");
        foreach (DbParameter expected in _expectedCalls[i].Value)
        {
          DbParameter actual = _actualCalls[i].Value.FirstOrDefault(p => p.ParameterName == expected.ParameterName);
          Assert.IsNotNull(actual, $"Parameter {expected.ParameterName} is not passed to {_expectedCalls[i].Key}.");
          Assert.AreEqual(expected.Value, actual.Value, $"Invalid value of {expected.ParameterName} in {_expectedCalls[i].Key}.");
        }
      }
    }

    public IDataReader ExecuteReader(string spName, DbParameter[] parameterValues = null, int? commandTimeout = null)
      => (IDataReader)call(spName, parameterValues);

    public IDataReader ExecuteReader(CommandType type, string sqlText, DbParameter[] parameterValues = null, int? commandTimeout = null)
      => (IDataReader)call(sqlText, parameterValues);

    /// <summary>
    /// The queued result is unboxed as int, so it must be a boxed Int32. A long, for example,
    /// throws InvalidCastException.
    /// </summary>
    public int ExecuteNonQuery(string spName, DbParameter[] parameterValues) => (int)call(spName, parameterValues);

    public object ExecuteScalar(string spName, DbParameter[] parameterValues) => call(spName, parameterValues);

    public IDbConnection CreateConnection() => throw new NotSupportedException("The mock has no connection.");

    /// <summary>
    /// This is recorded under the destination table name with no parameters, and it still consumes
    /// one queued result.
    /// </summary>
    public void ExecuteBulkCopy(DataTable dataTable, string destinationTableName, int timeout = 0)
      => call(destinationTableName, new DbParameter[0]);

    public bool IsDBConnected() => true;

    private object call(string name, DbParameter[] parameters)
    {
      parameters = parameters ?? new DbParameter[0];
      // The call is recorded before the result check, so a call that finds no queued result still
      // appears in Verify.
      _actualCalls.Add(new KeyValuePair<string, DbParameter[]>(name, parameters));
      if (_results.Count == 0)
        throw new ApplicationException($"No result is set for the call of '{name}'.");
      var result = _results.Dequeue();
      // Output values are written into the passed parameters whose names appear in the dictionary.
      // A null dictionary sets none.
      if (result.Value != null)
      {
        foreach (DbParameter parameter in parameters.Where(p => result.Value.ContainsKey(p.ParameterName)))
          parameter.Value = result.Value[parameter.ParameterName];
      }
      return result.Key;
    }

    private static void load(Stream stream, string rootName, string itemName, Dictionary<string, XmlElement> target)
    {
      var document = new XmlDocument();
      try
      {
        document.Load(stream);
      }
      catch (XmlException e)
      {
        throw new ApplicationException($"Invalid {rootName} XML.", e);
      }
      // The root element name must match. Items are keyed by their "name" attribute, and a later
      // duplicate replaces an earlier one.
      if (document.DocumentElement.Name != rootName)
        throw new ApplicationException($"<{rootName}> expected, <{document.DocumentElement.Name}> found.");
      foreach (XmlElement item in document.DocumentElement.SelectNodes(itemName))
        target[item.GetAttribute("name")] = item;
    }

    private XmlElement getSchema(string schemaName)
    {
      if (!_schemas.TryGetValue(schemaName, out XmlElement schema))
        throw new ApplicationException($"Schema '{schemaName}' is not found.");
      return schema;
    }

    private string[] getSchemaFields(string schemaName)
      => getSchema(schemaName).SelectNodes("Field").Cast<XmlElement>().Select(f => f.GetAttribute("name")).ToArray();

    private DataReader createReader(string schemaName)
    {
      var reader = new DataReader();
      reader.SetColumnNames(getSchemaFields(schemaName));
      return reader;
    }

    private object[] createRow(string schemaName, IEnumerable<KeyValuePair<string, string>> values)
    {
      XmlElement[] fields = getSchema(schemaName).SelectNodes("Field").Cast<XmlElement>().ToArray();
      // The values stay strings taken from the XML, with DBNull where a field has no default.
      // DataReader's getters convert them when read.
      object[] row = fields.Select(f => f.HasAttribute("default") ? (object)f.GetAttribute("default") : DBNull.Value).ToArray();
      foreach (var value in values)
      {
        // Field names are matched case-sensitively, and a name not in the schema throws.
        int index = Array.FindIndex(fields, f => f.GetAttribute("name") == value.Key);
        if (index < 0)
          throw new ApplicationException($"Field '{value.Key}' is not in schema '{schemaName}'.");
        row[index] = value.Value == NullValue ? DBNull.Value : (object)value.Value;
      }
      return row;
    }
  }
}
