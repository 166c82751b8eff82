using System;
using System.Data;
using System.Data.OleDb;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.DataAccess
{
	#region OleDBDataAccessHelper
	/// <summary>
	/// This class will act as a data provider helper for OLE DB data sources.
	/// </summary>
	[Traceable(TraceLevel.Verbose)]
	public class OleDBDataAccessHelper : DataAccessHelper
	{
        #region Attributes and Constructors
		private Type _type = typeof(OleDBDataAccessHelper);
        private const string TraceCategory = "OleDBDataAccessHelper";
		/// <summary>
		/// Default Constructor
		/// </summary>
		public OleDBDataAccessHelper() 
		{
		}
		/// <summary>
		/// Custom Constructor
		/// </summary>
		/// <param name="connectionString">Valid Connection String</param>
		public OleDBDataAccessHelper(string connectionString)
			: base(connectionString)
		{
		}
        #endregion
		#region Implementing DataAccessHelper abstract methods
		/// <summary>
		/// The function returns a concrete provider specific IDbConnection object.
		/// </summary>
		/// <param name="connectionString">Connection string.</param>
		/// <returns>A IDbConnection object.</returns>
		public override IDbConnection GetConnection(string connectionString)
		{
			// The connection is returned unopened; DeriveParameters opens it itself when needed,
			// and the caller owns closing and disposing it.
			return new OleDbConnection(connectionString);
		}
        /// <summary>
        /// The function returns a concrete provider specific IDbDataAdapter object.
        /// </summary>
        /// <returns>A IDbDataAdapter object.</returns>
        public override IDbDataAdapter GetDataAdapter()
        {
            return new OleDbDataAdapter();
        }
		/// <summary>
		/// The function returns a concrete provider specific IDataParameter object.
		/// </summary>
		/// <returns>A IDataParameter object.</returns>
		public override IDataParameter GetParameter()
		{
			return new OleDbParameter();
		}
		/// <summary>
		/// The function returns the given IDataParameter object unchanged.
		/// </summary>
		/// <returns>A IDataParameter object.</returns>
		protected override IDataParameter GetLobParameter(IDbCommand cmd, IDataParameter p)
		{
			// OLE DB needs no provider-specific wrapping for large values, so the parameter built
			// by the caller is used as is.
			return p;
		}
		/// <summary>
		/// The function returns a concrete provider specific array of IDataParameter objects.
		/// </summary>
		/// <param name="size">Size of the array.</param>
		/// <returns>An array of IDataParameter.</returns>
		protected override IDataParameter[] GetDataParameters(int size)
		{
			// The array elements start as null; the caller fills each slot.
			return new OleDbParameter[size];
		}
		/// <summary>
		/// This function leaves the parameter syntax unchanged.
		/// </summary>
		/// <param name="cmd">IDbCommand object whose parameters needs changing.</param>
		public override void CleanParameterSyntax(IDbCommand cmd)
		{
		}
		/// <summary>
		/// This function derives the in, out and input-output parameters from database 
		/// based on the Stored procedure name.
		/// </summary>
		/// <param name="cmd">IDbCommand object to which the derived parameters are to be added..</param>
		public override void DeriveParameters(IDbCommand cmd)
		{
            if(WTrace.TraceEnabled)
            {
                WTrace.TraceVerbose(TraceCategory,_type,"Deriving Parameters from Database");
            }
            //Variables
            bool mustCloseConnection = false;
			//The command parameter must be an instance of OleDbCommand
			if (!(cmd is OleDbCommand))
				throw new ArgumentException("The command provided is not a OleDbCommand instance.", "cmd");
			
			// The OleDbCommandBuilder.DeriveParameters method requires an open connection.
			if (cmd.Connection.State != ConnectionState.Open)
			{
				cmd.Connection.Open();
				mustCloseConnection = true;
			}
			//Drive the parameters
			OleDbCommandBuilder.DeriveParameters((OleDbCommand)cmd);
			//Close the connection.
			if (mustCloseConnection) cmd.Connection.Close();

		}
		/// <summary>
		/// This function process the exception that was thrown. If this exception cannot be handled, it is 
		/// thrown back as it is.
		/// </summary>
		/// <param name="ex">Exception to process</param>
		public override void ProcessException(Exception ex)
		{
			// Only this one OLE DB error code becomes a DuplicateKeyException; every other
			// exception, OLE DB or not, reaches the throw below.
			if(ex is OleDbException)
			{
				OleDbException oleDbException = (OleDbException)ex;
				int errorCode = oleDbException.ErrorCode;
				if(errorCode == -2147217873)
				{
				  throw new DuplicateKeyException(ex.Message,ex);
				}
			}
			throw ex;
		}
		#endregion
	}
	#endregion
}
