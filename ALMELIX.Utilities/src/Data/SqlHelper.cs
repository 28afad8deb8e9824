/*
 * Runs SQL Server stored procedures or text statements against a connection string looked up by
 * name in the application configuration, and returns the result as a DataSet, an open
 * SqlDataReader, a scalar or nothing. Every public overload funnels into one of two private
 * executors: ExecuteCommand for stored procedures and ExecuteStatement for CommandType.Text, each
 * picking the ADO.NET call from a RequestType. Each call opens its own connection, which the
 * executor disposes before returning, except for readers, where the connection stays open until
 * the caller closes the reader. Parameters are built with the ConvertTo helpers, which turn null
 * or blank strings into DBNull.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace ALMELIX.Utilities.Data
{
	public class SqlHelper
	{
		#region Enums
		/// <summary>
		/// Selects which ADO.NET execution call the private executors make; NonQuery and any value
		/// outside the named ones fall to the ExecuteNonQuery branch.
		/// </summary>
		public enum RequestType
		{
			DataSet = 1,
			Reader = 2,
			Scalar = 3,
			NonQuery = 4,
		}
		#endregion

		#region - Connection String -
		/// <summary>
		/// An unknown name makes the ConnectionStrings indexer return null, so the property access
		/// throws NullReferenceException rather than a configuration error.
		/// </summary>
		public static string GetConnectionString(string name)
		{
			return ConfigurationManager.ConnectionStrings[name].ConnectionString;
		}
		#endregion

		#region - Private Execution Functions -
		/// <summary>
		/// Stored-procedure executor behind every CommandType.StoredProcedure overload; the caller
		/// casts the returned object to the type matching the RequestType passed in.
		/// </summary>
		private static object ExecuteCommand(string connectionStringName, 
			string storedProcedure,
			List<SqlParameter> parameters,
			RequestType type)
		{
			object  ret = null;


			// Opened here rather than in a using block because a Reader result must outlive this
			// method; the finally and catch blocks decide when it is disposed.
			SqlConnection myConnection = new SqlConnection(GetConnectionString(connectionStringName));
			myConnection.Open();

			using (var myCommand = new SqlCommand(storedProcedure, myConnection))
			{


				//timeout to 120
				myCommand.CommandTimeout = 120;

				try
				{
				// A null list runs the procedure with no parameters, which is how the shorter
				// overloads call it.
				if (parameters != null)
				{
					foreach (SqlParameter p in parameters)
						myCommand.Parameters.Add(p);
				}
				myCommand.CommandType = CommandType.StoredProcedure;

				//Execute proper method per request type

					switch (type)
					{
						case RequestType.Reader:
							// CloseConnection ties the connection's lifetime to the reader, so the
							// caller must close or dispose the returned reader to release the
							// connection.
							ret = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
							break;
						case RequestType.DataSet:
							var da = new SqlDataAdapter(myCommand);
							var ds = new DataSet();
							// Fill uses the already open connection and leaves it open, so the
							// finally block is what releases it.
							da.Fill(ds);
							ret = ds;
							break;
						case RequestType.Scalar:
							// Returns the first column of the first row, or null when the
							// procedure yields no rows.
							ret = myCommand.ExecuteScalar();
							break;
						default:
							myCommand.ExecuteNonQuery();
							break;
					}
					
				}
				catch (Exception ex)
				{
					//Close the connection if an error occurs
					if (type == RequestType.Reader)
						myConnection.Dispose();
					throw ex;
				}

				//force connection to be closed; a reader keeps it open for the caller
				finally
				{
					// For Reader, success leaves the connection open for the returned reader,
					// while a failure has already disposed it in the catch block.
					if (type != RequestType.Reader)
						myConnection.Dispose();
					// Detaches the caller's parameters, as ExecuteStatement does, so the list can be used again.
					myCommand.Parameters.Clear();
				}
			}


			return ret;
		}


		/// <summary>
		/// Same flow as ExecuteCommand but with CommandType.Text and no CommandTimeout set, so text
		/// statements keep the SqlCommand default of 30 seconds instead of 120.
		/// </summary>
		private static object ExecuteStatement(string connectionStringName,
			string sqlstatement,
			List<SqlParameter> parameters,
			RequestType type)
		{
			object ret = null;


			SqlConnection myConnection = new SqlConnection(GetConnectionString(connectionStringName));
			myConnection.Open();

			using (var myCommand = new SqlCommand(sqlstatement, myConnection))
			{

				// Unlike ExecuteCommand, parameters are attached before the try block, so an
				// exception while adding them skips the catch and finally.
				if (parameters != null)
				{
					foreach (SqlParameter p in parameters)
						myCommand.Parameters.Add(p);
				}
				// Parameter placeholders in the statement text, such as @id, bind by name to the
				// SqlParameter list.
				myCommand.CommandType = CommandType.Text;

				//Execute proper method per request type
				try
				{
					switch (type)
					{
						case RequestType.Reader:
							ret = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
							break;
						case RequestType.DataSet:
							var da = new SqlDataAdapter(myCommand);
							var ds = new DataSet();
							da.Fill(ds);
							ret = ds;
							break;
						case RequestType.Scalar:
							ret = myCommand.ExecuteScalar();
							break;
						default:
							myCommand.ExecuteNonQuery();
							break;
					}
				}
				catch (Exception ex)
				{
					//Close the connection if an error occurs
					if (type == RequestType.Reader)
						myConnection.Dispose();
					throw ex;
				}
				finally
				{
					if (type != RequestType.Reader)
						myConnection.Dispose();
					// Clearing happens even after a Reader result is returned, because the reader
					// does not need the command's parameter collection to read rows.
					myCommand.Parameters.Clear();

				}
			}


			return ret;
		}
		#endregion

		#region - GetDataReader -
		/// <summary>
		/// Executes a stored procedure and returns a SqlDataReader. 
		/// </summary>
		/// <param name="storedProcedure">Stored Procedure name to execute</param>
		/// <param name="parameters">Optional list of parameters</param>
		/// <returns>SqlDataReader</returns>
		public static SqlDataReader GetDataReader(string connectionStringName, string storedProcedure, List<SqlParameter> parameters)
		{
			// The cast succeeds because RequestType.Reader makes ExecuteCommand return a
			// SqlDataReader; the caller owns that reader and its connection.
			return (SqlDataReader)ExecuteCommand(connectionStringName, storedProcedure, parameters, RequestType.Reader);
		}

		/// <summary>
		/// Executes a stored procedure and returns a SqlDataReader. 
		/// </summary>
		/// <param name="storedProcedure">Stored Procedure name to execute</param>
		/// <returns>SqlDataReader</returns>
		public static SqlDataReader GetDataReader(string connectionStringName, string storedProcedure)
		{
			return (SqlDataReader)ExecuteCommand(connectionStringName, storedProcedure, null, RequestType.Reader);
		}
		#endregion

		#region - GetDataSet -
		/// <summary>
		/// Executes a stored procedure and returns a DataSet. 
		/// </summary>
		/// <param name="storedProcedure">Stored Procedure name to execute</param>
		/// <param name="parameters">Optional list of parameters</param>
		/// <returns>DataSet</returns>
		public static DataSet GetDataSet(string connectionStringName, string storedProcedure, List<SqlParameter> parameters)
		{
			return (DataSet)ExecuteCommand(connectionStringName, storedProcedure, parameters, RequestType.DataSet);
		}

		/// <summary>
		/// Executes a stored procedure and returns a DataSet. 
		/// </summary>
		/// <param name="storedProcedure">Stored Procedure name to execute</param>
		/// <returns>DataSet</returns>
		public static DataSet GetDataSet(string connectionStringName, string storedProcedure)
		{
			return (DataSet)ExecuteCommand(connectionStringName, storedProcedure, null, RequestType.DataSet);
		}
		#endregion

        /// <summary>
        /// Routes by command type: Text goes to ExecuteStatement, StoredProcedure to
        /// ExecuteCommand, and any other CommandType value such as TableDirect throws.
        /// </summary>
        public static SqlDataReader GetDataReader(string connectionStringName, string sqlStatement, List<SqlParameter> parameters, CommandType commandType)
        {
            if (commandType == CommandType.Text)
                return (SqlDataReader)ExecuteStatement(connectionStringName, sqlStatement, parameters, RequestType.Reader);
            else if (commandType == CommandType.StoredProcedure)
                return (SqlDataReader)ExecuteCommand(connectionStringName, sqlStatement, parameters, RequestType.Reader);
            else
                throw new Exception("Error: object commandType must be either CommandType.Text or CommandType.StoredProcedure.");
        }

        public static SqlDataReader GetDataReader(string connectionStringName, string sqlStatement, CommandType commandType)
        {
            if (commandType == CommandType.Text)
                return (SqlDataReader)ExecuteStatement(connectionStringName, sqlStatement, null, RequestType.Reader);
            else if (commandType == CommandType.StoredProcedure)
                return (SqlDataReader)ExecuteCommand(connectionStringName, sqlStatement, null, RequestType.Reader);
            else
                throw new Exception("Error: object commandType must be either CommandType.Text or CommandType.StoredProcedure.");
        }


        public static DataSet GetDataSet(string connectionStringName, string sqlStatement, List<SqlParameter> parameters, CommandType commandType)
        {
            if (commandType == CommandType.Text)
                return (DataSet)ExecuteStatement(connectionStringName, sqlStatement, parameters, RequestType.DataSet);
            else if (commandType == CommandType.StoredProcedure)
                return (DataSet)ExecuteCommand(connectionStringName, sqlStatement, parameters, RequestType.DataSet);
            else
                throw new Exception("Error: object commandType must be either CommandType.Text or CommandType.StoredProcedure.");
        }

        /// <summary>
        /// Unlike the other CommandType overloads, this one has no error branch: any value other
        /// than Text, including TableDirect, runs as a stored procedure.
        /// </summary>
        public static DataSet GetDataSet(string connectionStringName, string sqlStatement, CommandType commandType)
        {
            if (commandType == CommandType.Text)
                return (DataSet)ExecuteStatement(connectionStringName, sqlStatement, null, RequestType.DataSet);
            return (DataSet)ExecuteCommand(connectionStringName, sqlStatement, null, RequestType.DataSet);
        }

		#region - ExecuteScalar -
		/// <summary>
		/// Executes a stored procedure, returning single a results such as "COUNT(*)". 
		/// </summary>
		/// <param name="storedProcedure">Stored Procedure name to execute</param>
		/// <param name="parameters">Optional list of parameters</param>
		/// <returns>Scalar value</returns>
		public static object ExecuteScalar(string connectionStringName, string storedProcedure, List<SqlParameter> parameters)
		{
			return ExecuteCommand(connectionStringName, storedProcedure, parameters, RequestType.Scalar);
		}
		#endregion

        /// <summary>
        /// Same routing as the reader overloads, checking StoredProcedure first; other CommandType
        /// values throw.
        /// </summary>
        public static object ExecuteScalar(string connectionStringName, string sql, List<SqlParameter> parameters, CommandType commandType)
        {
            if (commandType == CommandType.StoredProcedure)
                return ExecuteCommand(connectionStringName, sql, parameters, RequestType.Scalar);
            else if (commandType == CommandType.Text)
                return ExecuteStatement(connectionStringName, sql, parameters, RequestType.Scalar);
            else
                throw new Exception("Error: object commandType must be either CommandType.Text or CommandType.StoredProcedure.");
        }

		#region - ExecuteNonQuery -
		/// <summary>
		/// Executes a stored procedure that does not return a result set
		/// </summary>
		/// <param name="storedProcedure">Stored Procedure name to execute</param>
		/// <param name="parameters">Optional list of parameters</param>
		public static void ExecuteNonQuery(string connectionStringName, string storedProcedure, List<SqlParameter> parameters)
		{
			ExecuteCommand(connectionStringName, storedProcedure, parameters, RequestType.NonQuery);
		}
		#endregion

        /// <summary>
        /// Returns nothing, so affected-row counts and output parameters are only visible through
        /// the SqlParameter objects the caller passed in.
        /// </summary>
        public static void ExecuteNonQuery(string connectionStringName, string sql, List<SqlParameter> parameters, CommandType commandType)
        {
            if (commandType == CommandType.StoredProcedure)
                ExecuteCommand(connectionStringName, sql, parameters, RequestType.NonQuery);
            else if (commandType == CommandType.Text)
                ExecuteStatement(connectionStringName, sql, parameters, RequestType.NonQuery);
            else
                throw new Exception("Error: object commandType must be either CommandType.Text or CommandType.StoredProcedure.");
        }


		#region - Parameter Functions -
		/// <summary>
		/// Builds an input parameter whose type is inferred by SqlClient from the value; for
		/// example, null, "" and "   " all become DBNull, while " a " is kept untrimmed.
		/// </summary>
		public static SqlParameter ConvertToParameter(string name, object value)
		{
			SqlParameter p = new SqlParameter();
			p.ParameterName = name;
			if (value != null)
			{
				if (value is String || value is string)
				{
					// Trim is only used for the emptiness test; a non-blank string is stored with
					// its original spacing.
					if (string.IsNullOrEmpty(value.ToString().Trim()))
						p.SqlValue = DBNull.Value;
					else
						p.SqlValue = value;
				}
				else
					p.SqlValue = value;
			}
			else
				p.SqlValue = DBNull.Value;
			return p;
		}

		/// <summary>
		/// Builds on ConvertToParameter, so a null or blank value still becomes DBNull, which suits
		/// Output parameters that carry no input value.
		/// </summary>
		public static SqlParameter ConvertToDirectionParameter(string name, object value, DbType dbtype, ParameterDirection direction)
		{
			SqlParameter p = SqlHelper.ConvertToParameter(name, value);
			p.Direction = direction;
			// Set after the value so the explicit DbType replaces the type SqlClient inferred from
			// the value.
			p.DbType = dbtype;
			return p;
		}

		/// <summary>
		/// Same as the DbType overload but sets SqlDbType, for SQL Server types that DbType does
		/// not map directly.
		/// </summary>
		public static SqlParameter ConvertToDirectionParameter(string name, object value, SqlDbType dbtype, ParameterDirection direction)
		{
			SqlParameter p = SqlHelper.ConvertToParameter(name, value);
			p.Direction = direction;
			p.SqlDbType = dbtype;
            return p;
		}

		#endregion

	}
}
