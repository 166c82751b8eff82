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

        // The @-prefixed names are rewritten to the names the MySQL procedures use: @pUserJID
        // becomes pUserJID. The return value becomes an output parameter named pReturnVal.
        helper.CleanParameterSyntax(cmd);

        Assert.Equal("pReturnVal", cmd.Parameters[0].ParameterName);
        Assert.Equal(ParameterDirection.Output, cmd.Parameters[0].Direction);
        Assert.Equal("pUserJID", cmd.Parameters[1].ParameterName);
        Assert.Equal("a@b", cmd.Parameters[1].Value);
    }

    [Fact]
    public void TooLongValueIsRefusedWithItsSizes()
    {
        // A value exactly at the limit (200 of 200) passes, and so does null. At 201 the exception
        // carries the parameter name, the limit and the actual length.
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
        // The limit applies to the sum of both values: 200 + 200 = 400 passes, while 200 + 201 =
        // 401 throws.
        DataAccessHelper.ValidateMultiParameterSize("userJID", "storageNamespace", new string('a', 200), new string('b', 200), 400);

        Assert.Throws<ParameterOverflowException>(() => DataAccessHelper.ValidateMultiParameterSize("userJID", "storageNamespace", new string('a', 200), new string('b', 201), 400));
    }
}
