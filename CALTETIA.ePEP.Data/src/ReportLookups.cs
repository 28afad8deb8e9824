/*
 * Looks up single numbers from reference data for reports, sending the same parameterized SQL text
 * to SQL Server when CaseInformation.Online is true and to SQLite otherwise. Each method builds
 * provider-specific parameters, reads at most one row and returns 0 when nothing matches. Online
 * is checked on every call, so each lookup can switch provider.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Data.SqlClient;
using ALMELIX.Utilities.Data;

namespace CALTETIA.ePEP.Data
{
    public class ReportLookups
    {
        /// <summary>
        /// Finds the steam energy per quantity for an exact pressure and temperature pair. The
        /// match is exact equality on doubles, so inputs must equal the stored values exactly.
        /// </summary>
        public static Double Steam_Heating_Value(Double pressure, Double temperature)
        {
            IDataReader sqldr;
            // MAX always yields one row, holding NULL when no steam entry matches, which is why
            // the read below checks IsDBNull as well as Read.
            String sql = "SELECT MAX(Steam_Energy_Per_Quantity) as SHV FROM Ref_Steam_Table WHERE Steam_Pressure_Value = @Pressure AND Steam_Temperature_Value = @Temp";
            if (CaseInformation.Online)
            {
                List<SqlParameter> parms = new List<SqlParameter>();
                parms.Add(SqlHelper.ConvertToParameter("@Pressure", pressure));
                parms.Add(SqlHelper.ConvertToParameter("@Temp", temperature));
                sqldr = SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sql, parms, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> parms = new List<SQLiteParameter>();
                parms.Add(SqliteHelper.ConvertToParameter("@Pressure", pressure));
                parms.Add(SqliteHelper.ConvertToParameter("@Temp", temperature));
                sqldr = SqliteHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sql, parms, CommandType.Text);
            }
            // Disposing the reader closes its connection: online, unclosed readers empty the pool.
            using (sqldr)
            if (sqldr.Read() && !sqldr.IsDBNull(0))
            {
                return Convert.ToDouble(sqldr["SHV"]);
            }
            else
            {
                // For example, with no table row at that pressure and temperature, MAX yields NULL
                // and this branch returns 0.
                return 0;
            }
        }

        /// <summary>
        /// Returns the potential savings for the score band of an industry and energy-use system,
        /// or 0 when no band matches.
        /// </summary>
        public static Double GetSavingsByScorecard(Int32 industryID, Int32 systemID, Double score)
        {
            IDataReader sqldr;
            // Bands are half-open, so with bands 0 to 50 and 50 to 100 a score of 50 falls in the
            // second. If bands overlap, only the first row read is used.
            String sql = "SELECT IndustryID, Energy_Use_System_ID, Low_Score, High_Score, PotentialSavings FROM vw_Industry_Savings_Potential WHERE (IndustryID = @IndustryID) AND (Energy_Use_System_ID = @EnergyUseSystem) AND (Low_Score <= @Score) AND (High_Score > @Score)";
            if (CaseInformation.Online)
            {
                List<SqlParameter> parms = new List<SqlParameter>();
                parms.Add(SqlHelper.ConvertToParameter("@IndustryID", industryID));
                parms.Add(SqlHelper.ConvertToParameter("@EnergyUseSystem", systemID));
                parms.Add(SqlHelper.ConvertToParameter("@Score", score));
                sqldr = SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sql, parms, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> parms = new List<SQLiteParameter>();
                parms.Add(SqliteHelper.ConvertToParameter("@IndustryID", industryID));
                parms.Add(SqliteHelper.ConvertToParameter("@EnergyUseSystem", systemID));
                parms.Add(SqliteHelper.ConvertToParameter("@Score", score));
                sqldr = SqliteHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sql, parms, CommandType.Text);
            }
            using (sqldr)
            if (sqldr.Read())
            {
                return Convert.ToDouble(sqldr["PotentialSavings"]);
            }
            else
            {
                return 0;
            }
        }
    }
}
