using System;
using System.Data;
using System.Data.SqlClient;
using Raldatro.Trace;

namespace Raldatro.DrareTro.Server.ServerCore.DataAccess
{
	[Traceable( TraceLevel.Info )]
	public class SQLServerDataAccessHelper : DataAccessHelper
	{
		private const string TraceCategory = "SQLServerDataAccessHelper";
		private Type _type = typeof(DataAccess.SQLServerDataAccessHelper);

		/// <summary>
		/// Error # that occurs when a SQL Server deadlock happens
		/// </summary>
		public const int DEADLOCK_ERROR = 1205;
		
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public SQLServerDataAccessHelper() : base() 
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="connectionString">Database Connection String</param>
		public SQLServerDataAccessHelper(string connectionString) : base(connectionString)
		{
		}
		#endregion
		public		override IDbConnection GetConnection(string connectionString)
		{
			return new SqlConnection(connectionString);
		}
		public		override IDbDataAdapter GetDataAdapter()
		{
			return new SqlDataAdapter();
		}
		public		override IDataParameter GetParameter()
		{
			return new SqlParameter();
		}
		/// <summary>
		/// Large object parameters get no special handling here, so p is returned as given.
		/// </summary>
		protected	override IDataParameter GetLobParameter(IDbCommand cmd, IDataParameter p)
		{
			return p;
		}
		/// <summary>
		/// The array elements start as null, and callers fill them.
		/// </summary>
		protected	override IDataParameter[] GetDataParameters(int size)
		{
			return new SqlParameter[size];
		}
		public		override void CleanParameterSyntax(IDbCommand cmd)
		{}

		/// <summary>
		/// Only SqlCommand is accepted. A closed connection is opened just for the lookup and
		/// closed again afterwards, while one already open is left open.
		/// </summary>
		public		override void DeriveParameters(IDbCommand cmd)
		{
			if (WTrace.TraceEnabled)
			{
				WTrace.TraceVerbose(TraceCategory, _type, "Deriving Parameters from Database");
			}
			bool hasClosedExternalConnection = false;

			if(!(cmd is SqlCommand))
			{
				throw new ArgumentException("The command provided is not a SqlCommand instance.", "cmd");
			}

			//
			// If the connection is not open, then the SqlHelper
			// will take ownership of the connection, and will close it
			// when DeriveParameters returns
			//
			if(cmd.Connection.State != ConnectionState.Open)
			{
				cmd.Connection.Open();
				hasClosedExternalConnection = true;
			}

			//
			// My abstraction doesn't do any of the type mapping that sqlHelper did
			// so I'll jsut call the reflection functionality directly on the
			// sqlCommand object instead of making an OLEDB equivalent on my abstracted classes
			//
			SqlDeriveParameters.DeriveParameters((SqlCommand)cmd);

			if(hasClosedExternalConnection)
			{
				cmd.Connection.Close();
			}
		}


		/// <summary>
		/// Always throws. Number 2627 becomes DuplicateKeyException with ex as inner exception, and
		/// anything else is rethrown.
		/// </summary>
		public override void ProcessException(Exception ex)
		{
			if (ex is SqlException)
			{
				SqlException sqlException = (SqlException)ex;
				int error = sqlException.Number;
				switch (error)
				{
					case 2627:
						throw new DuplicateKeyException(ex.Message, ex);
					
					default:
						//generic
						break;
				}
			}
			throw ex;
		}

                protected override void ClearCommand(IDbCommand cmd)
                {
                        bool doClear = true;

                        //Dont clear the parameters if there are output parameters, because the caller needs
                        //those values.
                        foreach (IDataParameter p in cmd.Parameters)
                        {
                                // Any non-Input direction, including InputOutput and ReturnValue,
                                // keeps all parameters so the caller can still read them.
                                if (p.Direction != ParameterDirection.Input)
                                {
                                        doClear = false;
                                }
                        }

                        if (doClear)
                        {
                                cmd.Parameters.Clear();
                        }
                }

	    /// <summary>
	    /// A deadlock is retried exactly once with the same command. A second deadlock, or any
	    /// other SqlException, propagates to the caller.
	    /// </summary>
	    public override System.Data.DataSet ExecuteDataset(IDbCommand cmd,  ref int returnValue)
	    {
	      try
	      {
		return base.ExecuteDataset(cmd, ref returnValue);
	      }
	      catch (SqlException x)
	      {
		if (x.Number == DEADLOCK_ERROR)
		{
		  //We fit into the shape we want, so we pass it back :)
		  return base.ExecuteDataset(cmd, ref returnValue);
		}

		throw;
	      }
	    }

	    /// <summary>
	    /// Uses the same single retry on deadlock as ExecuteDataset.
	    /// </summary>
	    public override int ExecuteNonQuery(IDbCommand cmd)
	    {
	      try
	      {
		return base.ExecuteNonQuery(cmd);
	      }
	      catch (SqlException x)
	      {
		if (x.Number == DEADLOCK_ERROR)
		{
		  return base.ExecuteNonQuery(cmd); //We fit into the shape we want, so we pass it back :)
		}

		throw; //We don't, so we pass it up (Note we don't catch it, so we can preserve the callstack
	      }
	    }

	    /// <summary>
	    /// Uses the same single retry on deadlock. connectionOwnership is passed through unchanged
	    /// on the retry.
	    /// </summary>
	    protected override System.Data.IDataReader ExecuteReader(IDbCommand cmd, DataAccessConnectionOwnership connectionOwnership)
	    {
	      try
	      {
		return base.ExecuteReader(cmd, connectionOwnership);
	      }
	      catch (SqlException x)
	      {
		if (x.Number == DEADLOCK_ERROR)
		{
		  return base.ExecuteReader(cmd, connectionOwnership); //We fit into the shape we want, so we pass it back :)
		}
		throw; //We don't, so we pass it up (Note we don't catch it, so we can preserve the callstack
	      }
	    }
	}
}
