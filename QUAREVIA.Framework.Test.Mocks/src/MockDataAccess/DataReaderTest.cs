/*
 * Tests for the mock DataReader: column lookup by name, moving across several result sets, and
 * appending one reader's result sets to another.
 */
using System.Diagnostics.CodeAnalysis;
using NUnit.Framework;

namespace QUAREVIA.Framework.Test.Mocks.MockDataAccess
{
  [TestFixture]
  [ExcludeFromCodeCoverage]
  public class DataReaderTest
  {
    [Test]
    public void TestGettingValueByName()
    {
      DataReader dataReader = new DataReader();
      dataReader.SetColumnNames("name");
      dataReader.AddRow(2);
      dataReader.Read();
      Assert.AreEqual(2, dataReader["name"], "Invalid value was returned.");
    }


    [Test]
    public void TestSeveralResults()
    {
      DataReader dataReader = new DataReader();
      dataReader.AddResult();
      dataReader.AddRow(2);

      // A new reader already has one empty result set. AddResult starts a second, and AddRow fills
      // that one, so Read finds nothing until NextResult moves on.
      Assert.IsFalse(dataReader.Read(), "Should be nothing to read");
      Assert.IsTrue(dataReader.NextResult());
      dataReader.Read();
      Assert.AreEqual(2, dataReader.GetInt32(0), "Invalid value returned.");

      Assert.IsFalse(dataReader.NextResult());
    }


    [Test]
    public void TestMergingReaders()
    {
      DataReader dataReader = new DataReader();
      dataReader.AddResult();

      DataReader dataReader2 = new DataReader();
      dataReader2.AddResult();

      dataReader.AppendReader(dataReader2);

      // Each reader holds its initial set plus one added, so the merged reader has four. Three
      // NextResult calls succeed and the fourth fails.
      for (int i = 0; i < 3; i++)
      {
        Assert.IsTrue(dataReader.NextResult(), "Result should be present.");
      }
      Assert.IsFalse(dataReader.NextResult(), "No more results should be present.");
    }
  }
}
