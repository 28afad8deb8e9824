/*
 * Reads, saves, copies, deletes and transfers cases and their production streams, energy streams,
 * opportunities and energy distributions through stored procedures and one inline query. Each
 * method other than Online builds a fresh parameter list and passes it, with the connection string
 * name from settings, to SqlHelper. Where an output value is read back by list index, the order in
 * which parameters are added matters. Methods returning a reader hand it back undisposed, so the
 * caller must dispose it. Methods returning a DataTable give the first result set, or an empty
 * table with a fixed column layout when no result set comes back.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Linq;
using ALMELIX.Utilities.Data;

namespace CALTETIA.ePEP.Data
{
    /// <summary>
    /// Holds no instance state; every member is static and looks up the connection string name from
    /// settings on each call.
    /// </summary>
    public class CaseInformation
    {

        /// <summary>
        /// Checks boolean "Online" in the app.config file to see if it exists or not.
        /// If it doesn't exist return "true", otherwise return the value of the
        /// boolean "Online"
        /// </summary>
        public static Boolean Online
        {
            get
            {
                if (ConfigurationManager.AppSettings.AllKeys.Contains("Online"))
                {
                    // The setting must read True or False, ignoring case; any other text makes
                    // Convert.ToBoolean throw FormatException instead of falling back to true.
                    return Convert.ToBoolean(ConfigurationManager.AppSettings["Online"]);
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Returns the first row of the procedure's first result set. When no row matches it
        /// returns a new row built from the loaded schema, so callers must test fields for DBNull
        /// rather than test the row for null.
        /// </summary>
        public static DataRow SelectCase(Int32 ToolID, Int32 CaseID)
        {
            List<SqlParameter> Parameters = new List<SqlParameter>();
            Parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
            Parameters.Add(SqlHelper.ConvertToParameter("@CaseID", CaseID));

            using (SqlDataReader returnValue = SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, "sp_Case_Information_SELECT", Parameters))
            {
                DataTable results = new DataTable();
                // Load copies the result into memory, so the reader can be disposed by the using
                // block while the returned row stays readable.
                results.Load(returnValue);
                if (results.Rows.Count > 0) { return results.Rows[0]; }
                // NewRow does not add the row to the table, so it stays Detached and its fields
                // hold column defaults, which are DBNull unless a default was set.
                return results.NewRow();
            }
        }

        public static void DeleteCase(Int32 ToolID, Int32 CaseID)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
            parameters.Add(SqlHelper.ConvertToParameter("@CaseID", CaseID));
            SqlHelper.ExecuteNonQuery(Properties.Settings.Default.ConnectionStringName, "sp_Case_DELETE", parameters);
        }

        /// <summary>
        /// Returns the open reader, which holds a connection until the caller disposes it; the
        /// energy stream and crosstab selects below do the same.
        /// </summary>
        public static SqlDataReader SelectCaseProductionStreams(Int32 ToolID, Int32 CaseID)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
            parameters.Add(SqlHelper.ConvertToParameter("@CaseID", CaseID));
            return SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, "sp_Case_Production_Stream_SELECT", parameters);
        }

        public static void DeleteCaseProductionStream(Int32 ToolID, Int32 CaseID, Int32 ProductionStreamID)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
            parameters.Add(SqlHelper.ConvertToParameter("@CaseID", CaseID));
            parameters.Add(SqlHelper.ConvertToParameter("@ProductionStreamID", ProductionStreamID));
            SqlHelper.ExecuteNonQuery(Properties.Settings.Default.ConnectionStringName, "sp_Case_Production_Stream_DELETE", parameters);
        }

        public static SqlDataReader SelectCaseEnergyStreams(Int32 ToolID, Int32 CaseID)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
            parameters.Add(SqlHelper.ConvertToParameter("@CaseID", CaseID));
            return SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, "sp_Case_Energy_Stream_SELECT", parameters);
        }

        public static void DeleteCaseEnergyStream(Int32 ToolID, Int32 CaseID, Int32 EnergyStreamID)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
            parameters.Add(SqlHelper.ConvertToParameter("@CaseID", CaseID));
            parameters.Add(SqlHelper.ConvertToParameter("@EnergyStreamID", EnergyStreamID));
            SqlHelper.ExecuteNonQuery(Properties.Settings.Default.ConnectionStringName, "sp_Case_Energy_Stream_DELETE", parameters);
        }

        public static DataTable SelectCaseOpportunities(Int32 ToolID, Int32 CaseID)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
            parameters.Add(SqlHelper.ConvertToParameter("@CaseID", CaseID));
            // The returned table still belongs to the DataSet even after the using block ends, so
            // adding it to another DataSet throws ArgumentException unless it is removed from this
            // one first.
            using (DataSet returnValue = SqlHelper.GetDataSet(Properties.Settings.Default.ConnectionStringName, "sp_Case_Opportunities_SELECT", parameters))
            {

                // Only the first result set is used; any further sets the procedure returns are
                // dropped.
                if (returnValue.Tables.Count > 0) { return returnValue.Tables[0]; }
                // With no result set, an empty table with these columns lets code that reads
                // columns by name still find them and see zero rows.
                DataTable results = new DataTable();
                results.Columns.Add("CaseID", typeof(Int32));
                results.Columns.Add("CaseName", typeof(String));
                results.Columns.Add("EnergyUseSystemID", typeof(Int32));
                results.Columns.Add("EnergyUseSystem", typeof(String));
                results.Columns.Add("SavingOpportunityScore", typeof(Double));
                return results;
            }
        }

        public static DataTable SelectCaseDistributions(Int32 ToolID, Int32 CaseID)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
            parameters.Add(SqlHelper.ConvertToParameter("@CaseID", CaseID));
            using (DataSet returnValue = SqlHelper.GetDataSet(Properties.Settings.Default.ConnectionStringName, "sp_Case_Energy_Distribution_XTAB", parameters))
            {
                if (returnValue.Tables.Count > 0) { return returnValue.Tables[0]; }
                // The fallback table is named EnergyDistribution. Its first six columns identify
                // the energy stream and its annual total, and the rest hold one quantity per
                // energy-use system.
                DataTable results = new DataTable("EnergyDistribution");
                results.Columns.Add("CaseID", typeof(Int32));
                results.Columns.Add("CaseEnergyStreamID", typeof(Int32));
                results.Columns.Add("CaseEnergyStreamName", typeof(String));
                results.Columns.Add("CaseEnergyStreamTypeID", typeof(Int32));
                results.Columns.Add("TotalAnnualQuantity", typeof(Double));
                results.Columns.Add("AnnualQuantityUnitID", typeof(Int32));

                results.Columns.Add("CombinedHeatAndPowerQuantity", typeof(Double));
                results.Columns.Add("CompressedAirQuantity", typeof(Double));
                results.Columns.Add("ElectrochemicalProcessesQuantity", typeof(Double));
                results.Columns.Add("FansAndBlowersQuantity", typeof(Double));
                results.Columns.Add("IndustrialFacilitiesQuantity", typeof(Double));
                results.Columns.Add("MaterialsHandlingQuantity", typeof(Double));
                results.Columns.Add("MaterialsProcessingQuantity", typeof(Double));
                results.Columns.Add("ProcessCoolingQuantity", typeof(Double));
                results.Columns.Add("ProcessHeatingQuantity", typeof(Double));
                results.Columns.Add("SteamGenerationQuantity", typeof(Double));
                results.Columns.Add("Pumps", typeof(Double));
                results.Columns.Add("Other", typeof(Double));
                return results;
            }
        }

        /// <summary>
        /// Returns an open reader on a different procedure from SelectCaseDistributions, with no
        /// fallback schema when nothing comes back.
        /// </summary>
        public static SqlDataReader SelectCaseDistributionsCrosstab(Int32 ToolID, Int32 CaseID)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
            parameters.Add(SqlHelper.ConvertToParameter("@CaseID", CaseID));
            return SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, "sp_Case_Energy_Distribution_SELECT_XTAB", parameters);
        }

        /// <summary>
        /// Returns IDataReader so the SQL Server reader and the SQLite reader can come back through
        /// one type; the caller must dispose either. This is the only method in this class that
        /// branches on Online.
        /// </summary>
        public static IDataReader SelectDefaultDistributionsCrosstab(Int32 ToolID, Int32 IndustryID, Int32 StreamTypeID)
        {
            if (Online)
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
                parameters.Add(SqlHelper.ConvertToParameter("@IndustryID", IndustryID));
                parameters.Add(SqlHelper.ConvertToParameter("@StreamTypeID", StreamTypeID));
                return SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, "sp_Industry_Default_Distribution_SELECT_XTAB", parameters);
            }
            else
            {
                // Gives one row per industry and stream type pair: IndustryName followed by twelve
                // share columns, one per energy-use system. The inner join drops distribution rows
                // whose industry has no matching Ref_Industry_Type row.
                String sql = @"SELECT Ref_Industry_Type.[Name] as IndustryName, CombinedHeatAndPower, CompressedAir, 
                    ElectrochemicalProcesses, FansAndBlowers, IndustrialFacilities, MaterialsHandling, MaterialsProcessing, 
                    Other, ProcessCooling, ProcessHeating, Pumps, SteamGeneration
                    FROM Ref_Industry_Energy_Distribution_XTAB
                    JOIN Ref_Industry_Type on Ref_Industry_Type.Industry_Type_ID = Ref_Industry_Energy_Distribution_XTAB.Industry_Type_ID
                    WHERE Ref_Industry_Energy_Distribution_XTAB.Industry_Type_ID = @IndustryID
                    AND Energy_Stream_Type_ID  = @StreamTypeID";

                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(SqliteHelper.ConvertToParameter("@ToolID", ToolID));
                parameters.Add(SqliteHelper.ConvertToParameter("@IndustryID", IndustryID));
                parameters.Add(SqliteHelper.ConvertToParameter("@StreamTypeID", StreamTypeID));
                // CommandType.Text is passed because the offline path sends inline SQL rather than
                // a procedure name.
                return SqliteHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sql, parameters, CommandType.Text);
            }
        }


        public static DataTable ListUserCases(Int32 ToolID, String Username)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
            parameters.Add(SqlHelper.ConvertToParameter("@Username", Username));
            // The first result set lists the user's cases; if none comes back, the empty table
            // below is returned instead.
            using (DataSet returnValue = SqlHelper.GetDataSet(Properties.Settings.Default.ConnectionStringName, "sp_User_Cases_SELECT", parameters))
            {
                if (returnValue.Tables.Count > 0) { return returnValue.Tables[0]; }
                DataTable results = new DataTable();
                results.Columns.Add("CaseID", typeof(Int32));
                results.Columns.Add("CaseName", typeof(String));
                results.Columns.Add("Company", typeof(String));
                results.Columns.Add("ReadOnly", typeof(Boolean));
                return results;
            }
        }

        public static Int32 UpdateCase(Int32 ToolID, String CaseXML)
        {
            Int32 caseIDOut = 0;
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
            parameters.Add(SqlHelper.ConvertToParameter("@CaseXML", CaseXML));
            parameters.Add(SqlHelper.ConvertToDirectionParameter("@CaseIDOut", caseIDOut, SqlDbType.Int, ParameterDirection.Output));
            SqlHelper.ExecuteNonQuery(Properties.Settings.Default.ConnectionStringName, "sp_Case_SAVE", parameters);
            // Index 2 is @CaseIDOut only because it is added third, so inserting a parameter
            // earlier shifts this index. If the procedure leaves the value DBNull, Convert.ToInt32
            // throws InvalidCastException.
            return Convert.ToInt32(parameters[2].Value);
        }

        /// <summary>
        /// Copies the case under the given username and returns the new case's ID from the output
        /// parameter.
        /// </summary>
        public static Int32 CopyCase(Int32 ToolID, Int32 CaseID, String Username)
        {
            Int32 caseIDOut = 0;
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
            parameters.Add(SqlHelper.ConvertToParameter("@CaseID", CaseID));
            parameters.Add(SqlHelper.ConvertToParameter("@Username", Username));
            parameters.Add(SqlHelper.ConvertToDirectionParameter("@CaseIDOut", caseIDOut, SqlDbType.Int, ParameterDirection.Output));
            SqlHelper.ExecuteNonQuery(Properties.Settings.Default.ConnectionStringName, "sp_Case_Information_COPY", parameters);
            // Index 3 is @CaseIDOut, the fourth parameter added.
            return Convert.ToInt32(parameters[3].Value);
        }

        public static Int32 TransferQuickPEP(Int32 ToolID, String Username, String QuickPEPUsername, String QuickPEPPassword)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
            parameters.Add(SqlHelper.ConvertToParameter("@UsernameFrom", QuickPEPUsername));
            parameters.Add(SqlHelper.ConvertToParameter("@UsernameTo", Username));
            parameters.Add(SqlHelper.ConvertToParameter("@Pwd", QuickPEPPassword));
            using (DataSet returnValue = SqlHelper.GetDataSet(Properties.Settings.Default.ConnectionStringName, "sp_User_Cases_XFER", parameters))
            {
                // The result is the row count of the first result set, so three returned rows give
                // 3. With no result set the method falls through and returns 0.
                if (returnValue.Tables.Count > 0) { return returnValue.Tables[0].Rows.Count; }
            }
            return 0;
        }

        public static Int32 ImportQuickPEP(Int32 ToolID, String Username, String CaseXML)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
            parameters.Add(SqlHelper.ConvertToParameter("@Username", Username));
            parameters.Add(SqlHelper.ConvertToParameter("@CaseXML", CaseXML));
            // The literal 0 only fills the output parameter's value before the call; the procedure
            // supplies the real ID.
            parameters.Add(SqlHelper.ConvertToDirectionParameter("@CaseIDOut", 0, SqlDbType.Int, ParameterDirection.Output));
            SqlHelper.ExecuteNonQuery(Properties.Settings.Default.ConnectionStringName, "sp_Case_QuickPEP_IMPORT", parameters);
            // Index 3 is @CaseIDOut, the new case; 0 when the file is no case.
            return Convert.ToInt32(parameters[3].Value);
        }


    }
}
