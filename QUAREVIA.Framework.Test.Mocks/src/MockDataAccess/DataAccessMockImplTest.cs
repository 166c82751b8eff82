/*
 * An NUnit fixture that exercises DataAccessMockImpl. It loads schemas and XML datasets from the
 * test assembly and builds readers from XML or from a compact text format. It queues results with
 * SetNextResult and checks calls with AddExpectedCall and Verify. The shared instance is loaded
 * once per fixture, and Clear runs before every test. Bad input or missing data is expected to
 * raise ApplicationException, and call mismatches raise NUnit's AssertionException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using QUAREVIA.Framework.Test.Mocks.MockDataAccess;
using NUnit.Framework;

namespace QUAREVIA.Framework.Test.Mocks.MockDataAccess
{
  [TestFixture]
  [ExcludeFromCodeCoverage]
  public class DataAccessMockImplTest
  {
    private readonly DataAccessMockImpl _dataAccess = new DataAccessMockImpl();

    [OneTimeSetUp]
    public void TestFixtureSetUp()
    {
      _dataAccess.LoadSchemas(GetType().Assembly);
      // This GetManifestResourceStream overload prefixes the name with this type's namespace, so
      // DataSets.xml must be embedded under the same namespace as this fixture.
      using (Stream stream = GetType().Assembly.GetManifestResourceStream(GetType(), "DataSets.xml"))
      {
        _dataAccess.LoadDataSets(stream);
      }
    }

    [SetUp]
    public void SetUp()
    {
      _dataAccess.Clear();
    }

    [Test]
    public void TestLoadInvalidSchema()
    {
      Assert.Throws<ApplicationException>(() => {
      MemoryStream memoryStream = new MemoryStream();
      new StreamWriter(memoryStream).WriteLine("<something/>");

      DataAccessMockImpl dataAccess = new DataAccessMockImpl();
      dataAccess.LoadSchemas(memoryStream);
      });
    }


    [Test]
    public void TestLoadInvalidDataSet()
    {
      Assert.Throws<ApplicationException>(() => {
      MemoryStream memoryStream = new MemoryStream();
      new StreamWriter(memoryStream).WriteLine("<something/>");

      DataAccessMockImpl dataAccess = new DataAccessMockImpl();
      dataAccess.LoadDataSets(memoryStream);
      });
    }


    [Test]
    public void TestLoadDataSetNotFound()
    {
      Assert.Throws<ApplicationException>(() => {
      _dataAccess.GetReaderFromXml("InvalidName");
      });
    }


    [Test]
    public void TestLoadSchemaNotFound()
    {
      Assert.Throws<ApplicationException>(() => {
      _dataAccess.GetReaderFromXml("InvalidSchemaDataset");
      });
    }


    [Test]
    public void TestLoadFieldNotFound()
    {
      Assert.Throws<ApplicationException>(() => {
      _dataAccess.GetReaderFromXml("DatasetWithUnknownField");
      });
    }


    [Test]
    public void TestGetReaderFromConfigDefaultSet()
    {
      IDataReader dataReader = _dataAccess.GetReaderFromXml("DatasetWithDefaults");
      dataReader.Read();
      // The dataset supplies a default for the first column, which the reader is expected to
      // return as "my name".
      Assert.AreEqual("my name", dataReader.GetString(0));
    }


    [Test]
    public void TestGetReaderFromConfigNullSet()
    {
      DataReader dataReader = _dataAccess.GetReaderFromXml("DatasetWithNull");
      ((IDataReader)dataReader).Read();
      Assert.IsTrue(((IDataRecord)dataReader).IsDBNull(0));
    }


    [Test]
    public void TestExecuteReader()
    {
      var expectedParameters = new Dictionary<string, object>();
      expectedParameters.Add("@param", 2);

      IDataReader dataReader = _dataAccess.GetReaderFromXml("DatasetWithNull");
      // The dictionary maps parameter names to values the mock writes back into the caller's
      // parameters: @param goes in as null and comes out as 2, as the assertion below checks.
      _dataAccess.SetNextResult(dataReader, expectedParameters);

      SqlParameter[] parameters = { new SqlParameter("@param", null) };
      Assert.AreSame(dataReader, _dataAccess.ExecuteReader("hello", parameters), "Invalid reader was returned.");
      Assert.AreEqual(2, parameters[0].Value);
    }


    [Test]
    public void TestLoadReaderUnknownSchema()
    {
      Assert.Throws<ApplicationException>(() => {
      _dataAccess.GetReaderFromString("UnknownSchema", "");
      });
    }


    [Test]
    public void TestLoadReaderFromInvalidString()
    {
      Assert.Throws<ApplicationException>(() => {
      _dataAccess.GetReaderFromString("SomeSchema", "abracadabra");
      });
    }


    [Test]
    public void TestLoadEmptyReaderFromString()
    {
      // A null string with this schema still yields one row, with DBNull in its first column.
      DataReader dataReader = _dataAccess.GetReaderFromString("EmptySchema", null);
      Assert.IsTrue(dataReader.Read(), "Reader should not be empty.");
      Assert.AreEqual(dataReader.GetValue(0), DBNull.Value, "Reader should have one DBNull value.");
    }


    [Test]
    public void TestLoadOneRecordReaderFromString()
    {
      // A lone ';' is expected to produce exactly one row.
      DataReader dataReader = _dataAccess.GetReaderFromString("SomeSchema", ";");
      Assert.IsTrue(dataReader.Read(), "Reader should not be empty.");
      Assert.IsFalse(dataReader.Read(), "Reader should have one result.");
    }


    [Test]
    public void TestLoadReaderFromString()
    {
      // Rows are separated by ';' and fields by ','. Each field is Name=value, and whitespace
      // around entries is tolerated. [null] becomes DBNull, and other values come back as strings,
      // so LastName=1 reads as "1".
      string readerString =
        @"Name=[null], LastName=1;
                            Name=1,      LastName=2";

      IDataReader dataReader = _dataAccess.GetReaderFromString("SomeSchema", readerString);
      Assert.IsTrue(dataReader.Read(), "Reader should not have exhausted.");
      // Ordinal 0 is Name, so the schema's column order decides the ordinals.
      Assert.IsTrue(dataReader.IsDBNull(0));
      Assert.AreEqual("1", dataReader["LastName"], "Invalid last name.");

      Assert.IsTrue(dataReader.Read(), "Reader should not have exhausted.");
      Assert.AreEqual("1", dataReader["Name"], "name.");

      Assert.IsFalse(dataReader.Read(), "Reader should have exhausted.");
    }


    [Test]
    public void TestNotEnoughResultsSpecified()
    {
      Assert.Throws<ApplicationException>(() => {
      // No result is queued with SetNextResult in this test, so the mock has nothing to return and
      // throws.
      _dataAccess.ExecuteNonQuery("", new SqlParameter[0]);
      });
    }


    [Test]
    public void TestExecuteNonQuery()
    {
      // The queued 2 is what the next ExecuteNonQuery returns.
      _dataAccess.SetNextResult(2, null);
      Assert.AreEqual(2, _dataAccess.ExecuteNonQuery(string.Empty, new SqlParameter[0]));
    }


    [Test]
    public void TestUnexpectedCalled()
    {
      Assert.Throws<AssertionException>(() => {
      // The expected "name" differs from the executed "anothername", so the call or Verify must
      // end in an AssertionException.
      _dataAccess.AddExpectedCall("name");
      _dataAccess.SetNextResult(0, null);
      _dataAccess.ExecuteNonQuery("anothername", new SqlParameter[0]);
      _dataAccess.Verify();
      });
    }


    [Test]
    public void TestVerifyParameterWrongValue()
    {
      Assert.Throws<AssertionException>(() => {
      var expectedParam = new SqlParameter("@param", 1);
      var actualParams = new SqlParameter[] {new SqlParameter("@param", 2)};
      // Same parameter name, but value 2 against the expected 1.
      verifyParams(expectedParam, actualParams);
      });
    }


    [Test]
    public void TestVerifyParameterNotPassed()
    {
      Assert.Throws<AssertionException>(() => {
      // The expected parameter is absent from the actual call, which also counts as a mismatch.
      verifyParams(new SqlParameter("@param", 1), new SqlParameter[0]);
      });
    }


    [Test]
    public void TestVerifySuccess()
    {
      verifyParams(new SqlParameter("@param", 1), new SqlParameter[] {new SqlParameter("@param", 1)});

      _dataAccess.AddExpectedCall("name", new SqlParameter("@param", 1));
      _dataAccess.SetNextResult(0, null);
      _dataAccess.ExecuteNonQuery("name", new SqlParameter[] {new SqlParameter("@param", 1)});
      _dataAccess.Verify();
    }

    /// <summary>
    /// Registers one expected call, queues a result so ExecuteNonQuery has something to return,
    /// executes with the given parameters, then verifies.
    /// </summary>
    private void verifyParams(SqlParameter expectedParam, SqlParameter[] actualParams)
    {
      _dataAccess.AddExpectedCall("name", expectedParam);
      _dataAccess.SetNextResult(0, null);
      _dataAccess.ExecuteNonQuery("name", actualParams);
      _dataAccess.Verify();
    }
  }
}
