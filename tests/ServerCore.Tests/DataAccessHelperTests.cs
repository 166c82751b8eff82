using System.Data;
using MySql.Data.MySqlClient;
using Raldatro.DrareTro.Server.ServerCore.DataAccess;
using Xunit;

public class DataAccessHelperTests
{
    [Fact]
    public void MySqlParametersAreBuiltForItsStoredProcedures()
    {
        var helper = new MySQLDataAccessHelper();
        var cmd = new MySqlCommand("PRC_ReadUserByID") { CommandType = CommandType.StoredProcedure };
        cmd.Parameters.Add((MySqlParameter)helper.GetReturnValueParameter());
        cmd.Parameters.Add((MySqlParameter)helper.GetInputParameter("@pUserJID", DbType.String, "a@b"));

        helper.CleanParameterSyntax(cmd);

        Assert.Equal("pReturnVal", cmd.Parameters[0].ParameterName);
        Assert.Equal(ParameterDirection.Output, cmd.Parameters[0].Direction);
        Assert.Equal("pUserJID", cmd.Parameters[1].ParameterName);
        Assert.Equal("a@b", cmd.Parameters[1].Value);
    }

    [Fact]
    public void TextCommandBindsItsNamedParametersAndKeepsItsLiterals()
    {
        var helper = new MySQLDataAccessHelper();
        int returnValue = 0;

        DataSet ds = helper.ExecuteDataset("Server=localhost;Port=3306;Database=draretro;Uid=draretro;Pwd=draretro", CommandType.Text,
            "SELECT @pUserJID AS UserJID, 'x@localhost' AS Literal", ref returnValue, helper.GetInputParameter("@pUserJID", DbType.String, "a@b"));

        Assert.Equal("a@b", ds.Tables[0].Rows[0]["UserJID"]);
        Assert.Equal("x@localhost", ds.Tables[0].Rows[0]["Literal"]);
    }

    [Fact]
    public void TooLongValueIsRefusedWithItsSizes()
    {
        DataAccessHelper.ValidateParameterSize("userJID", new string('a', 200), 200);
        DataAccessHelper.ValidateParameterSize("userJID", null, 200);

        var e = Assert.Throws<ParameterOverflowException>(() => DataAccessHelper.ValidateParameterSize("userJID", new string('a', 201), 200));

        Assert.Equal("userJID", e.ParameterName);
        Assert.Equal(200, e.ParameterMaxSize);
        Assert.Equal(201, e.ParameterActualSize);
    }

    [Fact]
    public void TwoValuesShareOneLimit()
    {
        DataAccessHelper.ValidateMultiParameterSize("userJID", "storageNamespace", new string('a', 200), new string('b', 200), 400);

        Assert.Throws<ParameterOverflowException>(() => DataAccessHelper.ValidateMultiParameterSize("userJID", "storageNamespace", new string('a', 200), new string('b', 201), 400));
    }
}
