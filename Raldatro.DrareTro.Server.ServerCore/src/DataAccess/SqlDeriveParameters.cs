using System.Data.SqlClient;

namespace Raldatro.DrareTro.Server.ServerCore.DataAccess
{
	public static class SqlDeriveParameters
	{
		/// <summary>
		/// Asks the server for the procedure's parameters; cmd's connection must already be open.
		/// </summary>
		public static void DeriveParameters(SqlCommand cmd)
		{
			SqlCommandBuilder.DeriveParameters(cmd);
		}
	}
}
