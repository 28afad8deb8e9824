/*
 * Runs SQLite commands against a connection string named in the application configuration,
 * returning a data reader, a filled DataSet, a scalar or nothing. Every public method funnels into
 * one of two private workers: ExecuteCommand sends the text as CommandType.StoredProcedure with a
 * 120-second timeout, and ExecuteStatement sends it as CommandType.Text. The RequestType value
 * picks which execution call each worker makes. Each call opens its own connection; for readers it
 * stays open until the caller closes the reader, otherwise it is disposed before returning.
 * ConvertToParameter and its variants build the SQLiteParameter lists the callers pass in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace ALMELIX.Utilities.Data
{
    public class SqliteHelper
    {
        /// <summary>
        /// DataSet, Reader and Scalar each have their own case in the workers; NonQuery, like any
        /// other value, falls to the default branch, which runs ExecuteNonQuery and returns null.
        /// </summary>
        public enum RequestType
        {
            DataSet = 1,
            Reader = 2,
            Scalar = 3,
            NonQuery = 4
        }

        /// <summary>
        /// An unknown name makes the ConnectionStrings indexer return null, so reading
        /// ConnectionString then throws NullReferenceException.
        /// </summary>
        public static string GetConnectionString(string name)
        {
            return System.Configuration.ConfigurationManager.ConnectionStrings[name].ConnectionString;
        }

        /// <summary>
        /// Returns the result boxed as object for the typed wrappers to cast: a SQLiteDataReader, a
        /// DataSet, the scalar value, or null for NonQuery.
        /// </summary>
        private static object ExecuteCommand(string connectionStringName, string storedProcedure, List<SQLiteParameter> parameters, RequestType type)
        {
            object returnObj = null;
            SQLiteConnection conn = new SQLiteConnection(GetConnectionString(connectionStringName));
            conn.Open();

            using(SQLiteCommand cmd = new SQLiteCommand(storedProcedure, conn))
            {
                // The value is in seconds and applies only here; ExecuteStatement keeps the
                // provider's default timeout.
                cmd.CommandTimeout = 120;

                try
                {
                if(parameters != null)
                {
                    foreach(SQLiteParameter sp in parameters)
                        cmd.Parameters.Add(sp);
                }

                cmd.CommandType = CommandType.StoredProcedure;

                    switch(type)
                    {
                        case RequestType.Reader:
                            // CloseConnection ties the connection to the reader: closing or
                            // disposing the returned reader is what closes the connection on this
                            // path, so callers must do it.
                            returnObj = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                            break;
                        case RequestType.DataSet:
                            // Fill creates one table per result set, named Table, Table1 and so
                            // on.
                            SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                            DataSet ds = new DataSet();
                            da.Fill(ds);
                            returnObj = ds;
                            break;
                        case RequestType.Scalar:
                            // ExecuteScalar yields the first column of the first row, or null when
                            // no row comes back.
                            returnObj = cmd.ExecuteScalar();
                            break;
                        default:
                            cmd.ExecuteNonQuery();
                            break;
                    }
                }
                catch(Exception e)
                {
                    // On failure no reader reaches the caller, so the connection is disposed here
                    // before rethrowing; other request types leave that to finally.
                    if(type == RequestType.Reader) conn.Dispose();
                    throw e;
                }
                finally
                {
                    // Readers are skipped because disposing here would close the connection under
                    // the reader being returned.
                    if(type != RequestType.Reader) conn.Dispose();
                }
            }

            return returnObj;
        }

        /// <summary>
        /// Same flow as ExecuteCommand, but the text runs as CommandType.Text with the default
        /// timeout.
        /// </summary>
        private static object ExecuteStatement(string connectionStringName, string sqlstatement, List<SQLiteParameter> parameters, RequestType type)
        {
            object returnObj = null;
            SQLiteConnection conn = new SQLiteConnection(GetConnectionString(connectionStringName));

            conn.Open();

            using(SQLiteCommand cmd  = new SQLiteCommand(sqlstatement, conn))
            {
                if(parameters != null)
                {
                    foreach(SQLiteParameter sp in parameters)
                        cmd.Parameters.Add(sp);
                }

                cmd.CommandType = CommandType.Text;

                try
                {
                    switch(type)
                    {
                        case RequestType.Reader:
                            returnObj = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                            break;
                        case RequestType.DataSet:
                            SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                            DataSet ds = new DataSet();
                            da.Fill(ds);
                            returnObj = ds;
                            break;
                        case RequestType.Scalar:
                            returnObj = cmd.ExecuteScalar();
                            break;
                        default:
                            cmd.ExecuteNonQuery();
                            break;
                    }
                }
                catch(Exception e)
                {
                    if(type == RequestType.Reader) conn.Dispose();
                    throw e;
                }
                finally
                {
                    if(type != RequestType.Reader) conn.Dispose();
                    // Empties the command's collection on every path, detaching the caller's
                    // SQLiteParameter objects from this command.
                    cmd.Parameters.Clear();
                }
            }

            return returnObj;
        }

        /// <summary>
        /// These shortcuts always treat the name as a stored procedure and call ExecuteCommand
        /// directly.
        /// </summary>
        public static SQLiteDataReader GetDataReader(string connectionStringName, string storedProcedure, List<SQLiteParameter> parameters)
        {
            return (SQLiteDataReader)ExecuteCommand(connectionStringName, storedProcedure, parameters, RequestType.Reader);
        }

        public static SQLiteDataReader GetDataReader(string connectionStringName, string storedProcedure)
        {
            return (SQLiteDataReader)ExecuteCommand(connectionStringName, storedProcedure, null, RequestType.Reader);
        }

        public static DataSet GetDataSet(string connectionStringName, string storedProcedure, List<SQLiteParameter> parameters)
        {
            return (DataSet)ExecuteCommand(connectionStringName, storedProcedure, parameters, RequestType.DataSet);
        }

        public static DataSet GetDataSet(string connectionStringName, string storedProcedure)
        {
            return (DataSet)ExecuteCommand(connectionStringName, storedProcedure, null, RequestType.DataSet);
        }

        /// <summary>
        /// Text goes to ExecuteStatement and StoredProcedure to ExecuteCommand; any other value,
        /// such as TableDirect, throws before a connection is opened.
        /// </summary>
        public static SQLiteDataReader GetDataReader(string connectionStringName, string sqlStatement, List<SQLiteParameter> parameters, CommandType commandType)
        {
            if(commandType == CommandType.Text)
            {
                return (SQLiteDataReader)ExecuteStatement(connectionStringName, sqlStatement, parameters, RequestType.Reader);
            }
            else if(commandType == CommandType.StoredProcedure)
            {
                return (SQLiteDataReader)ExecuteCommand(connectionStringName, sqlStatement, parameters, RequestType.Reader);
            }
            else
            {
                throw new Exception("Error: object commandType must be either CommandType.Text or CommandType.StoredProcedure.");
            }
        }

        public static SQLiteDataReader GetDataReader(string connectionStringName, string sqlStatement, CommandType commandType)
        {
            if(commandType == CommandType.Text)
            {
                return (SQLiteDataReader)ExecuteStatement(connectionStringName, sqlStatement, null, RequestType.Reader);
            }
            else if(commandType == CommandType.StoredProcedure)
            {
                return (SQLiteDataReader)ExecuteCommand(connectionStringName, sqlStatement, null, RequestType.Reader);
            }
            else
            {
                throw new Exception("Error: object commandType must be either CommandType.Text or CommandType.StoredProcedure.");
            }
        }

        public static DataSet GetDataSet(string connectionStringName, string sqlStatement, List<SQLiteParameter> parameters, CommandType commandType)
        {
            if(commandType == CommandType.Text)
            {
                return (DataSet)ExecuteStatement(connectionStringName, sqlStatement, parameters, RequestType.DataSet);
            }
            else if(commandType == CommandType.StoredProcedure)
            {
                return (DataSet)ExecuteCommand(connectionStringName, sqlStatement, parameters, RequestType.DataSet);
            }
            else
            {
                throw new Exception("Error: object commandType must be either CommandType.Text or CommandType.StoredProcedure.");
            }
        }

        /// <summary>
        /// This overload has no third branch: every commandType other than Text, TableDirect
        /// included, runs through ExecuteCommand as a stored procedure.
        /// </summary>
        public static DataSet GetDataSet(string connectionStringName, string sqlStatement, CommandType commandType)
        {
            if(commandType == CommandType.Text)
            {
                return (DataSet)ExecuteStatement(connectionStringName, sqlStatement, null, RequestType.DataSet);
            }

            return (DataSet)ExecuteCommand(connectionStringName, sqlStatement, null, RequestType.DataSet);
        }

        public static object ExecuteScalar(string connectionStringName, string storedProcedure, List<SQLiteParameter> parameters)
        {
            return ExecuteCommand(connectionStringName, storedProcedure, parameters, RequestType.Scalar);
        }

        /// <summary>
        /// Returns the raw scalar object, so callers must cast or convert it and handle null when
        /// the query returns no rows.
        /// </summary>
        public static object ExecuteScalar(string connectionStringName, string sql, List<SQLiteParameter> parameters, CommandType commandType)
        {
            if(commandType == CommandType.StoredProcedure)
            {
                return ExecuteCommand(connectionStringName, sql, parameters, RequestType.Scalar);
            }
            else if(commandType == CommandType.Text)
            {
                return ExecuteStatement(connectionStringName, sql, parameters, RequestType.Scalar);
            }
            else
            {
                throw new Exception("Error: object commandType must be either CommandType.Text or CommandType.StoredProcedure.");
            }
        }

        public static void ExecuteNonQuery(string connectionStringName, string storedProcedure, List<SQLiteParameter> parameters)
        {
            ExecuteCommand(connectionStringName, storedProcedure, parameters, RequestType.NonQuery);
        }

        /// <summary>
        /// Same dispatch as the GetDataReader overloads; nothing is returned, so row counts are not
        /// reported.
        /// </summary>
        public static void ExecuteNonQuery(string connectionStringName, string sql, List<SQLiteParameter> parameters, CommandType commandType)
        {
            if(commandType == CommandType.StoredProcedure)
            {
                ExecuteCommand(connectionStringName, sql, parameters, RequestType.NonQuery);
            }
            else if(commandType == CommandType.Text)
            {
                ExecuteStatement(connectionStringName, sql, parameters, RequestType.NonQuery);
            }
            else
            {
                throw new Exception("Error: object commandType must be either CommandType.Text or CommandType.StoredProcedure.");
            }
        }

        /// <summary>
        /// Null becomes DBNull.Value; strings are tested on their trimmed form, so "" and "   "
        /// also become DBNull.Value, while " a " is stored untrimmed; every other value is assigned
        /// as is.
        /// </summary>
        public static SQLiteParameter ConvertToParameter(string name, object value)
        {
            SQLiteParameter param = new SQLiteParameter();
            param.ParameterName = name;

            if(value != null)
            {
                if(value is string || value is string)
                {
                    if(string.IsNullOrEmpty(value.ToString().Trim()))
                        param.Value = DBNull.Value;
                    else
                        param.Value = value;
                }
                else
                {
                    param.Value = value;
                }
            }
            else
            {
                param.Value = DBNull.Value;
            }

            return param;
        }

        public static SQLiteParameter ConvertToDirectionParameter(string name, object value, DbType dbtype, ParameterDirection direction)
        {
            // DbType is set after ConvertToParameter has assigned Value, so the explicit type is
            // the last one applied to the parameter.
            SQLiteParameter param = ConvertToParameter(name, value);
            param.Direction = direction;
            param.DbType = dbtype;
            return param;
        }

        public static SQLiteParameter ConvertToDirectionParameter(string name, object value, SqlDbType dbtype, ParameterDirection direction)
        {
            SQLiteParameter param = ConvertToParameter(name, value);
            param.Direction = direction;
            return param;
        }
    }

}
