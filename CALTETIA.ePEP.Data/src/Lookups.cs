/*
 * Runs read-only reference-data queries for states, counties, industries, fuels, steam, units,
 * actions and answers, and returns each result as an IDataReader. Every method builds one SQL text
 * and reads CaseInformation.Online at call time. It then sends that same text either through
 * SqlHelper to SQL Server or through SqliteHelper to SQLite, passing the same connection string
 * setting to both. No state is kept between calls, so a change to Online takes effect on the next
 * call. Nothing here closes the returned reader, so reading and disposing it is left to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.Data.SqlClient;
using ALMELIX.Utilities.Data;

namespace CALTETIA.ePEP.Data
{
    /// <summary>
    /// Holds only static methods. The online and offline branches of each method must be kept in
    /// step, because both run the identical SQL text and bind parameters with the same names.
    /// </summary>
    public class Lookups
    {
        #region Region
        /// <summary>
        /// Get List of State/Regions
        /// </summary>
        public static IDataReader StateRegion()
        {
            // One SQL string serves both engines, so it must stay in syntax both accept. Bracketed
            // names such as [Name], used elsewhere in this class, work in SQL Server and SQLite
            // alike, while syntax only one engine knows would break the other branch. This query
            // has no filter and returns every state, ordered by ID rather than by name.
            string sqlStatement = @"SELECT State_ID, State_Name, State_Abbr FROM Ref_State ORDER BY State_ID";
            // A true value sends the query to SQL Server through SqlHelper; false sends it to the
            // SQLite database through SqliteHelper.
            if (CaseInformation.Online)
            {
                // No parameter list is passed because the query has no placeholders; the
                // connection is named by the same setting the offline branch hands to
                // SqliteHelper.
                return SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, CommandType.Text);
            }
            else
            {
                return SqliteHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, CommandType.Text);
            }
        }

        /// <summary>
        /// Get State Name based on State ID
        /// </summary>
        public static IDataReader StateName(int stateID)
        {
            // An ID with no matching row yields a reader with no rows, so the caller has to check
            // what Read returns before taking State_Name.
            string sqlStatement = @"SELECT State_Name from Ref_State WHERE State_ID = @StateID";
            if (CaseInformation.Online)
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                // This name must match the @StateID placeholder in the SQL text exactly, or the
                // value is not bound to it.
                parameters.Add(SqlHelper.ConvertToParameter("@StateID", stateID));
                return SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
            else
            {
                // The offline branch builds SQLite parameter objects with the same name and value,
                // so both engines run the same query.
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(SqliteHelper.ConvertToParameter("@StateID", stateID));
                return SqliteHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
        }

        /// <summary>
        /// Get County Name based on County ID
        /// </summary>
        public static IDataReader CountyName(int countyID)
        {
            // Follows the same pattern as StateName, keyed on County_ID. No Deleted filter is
            // applied, so any county row with that ID is found.
            string sqlStatement = @"SELECT County_Name from Ref_County WHERE County_ID = @CountyID";
            if (CaseInformation.Online)
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(SqlHelper.ConvertToParameter("@CountyID", countyID));
                return SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(SqliteHelper.ConvertToParameter("@CountyID", countyID));
                return SqliteHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
        }

        /// <summary>
        /// Get Industry Name based on Industry selected
        /// </summary>
        public static IDataReader IndustryName(int industryID)
        {
            // Looks up by Industry_Type_ID without the Deleted IS NULL filter that Industry uses,
            // so an industry left out of that list can still have its name resolved here.
            string sqlStatement = @"SELECT [Name] from Ref_Industry_Type WHERE Industry_Type_ID = @Industry_Type_ID";
            if (CaseInformation.Online)
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                // The placeholder here is @Industry_Type_ID, which differs from the shorter names
                // used in other methods; the SQL text and this parameter must be renamed together.
                parameters.Add(SqlHelper.ConvertToParameter("@Industry_Type_ID", industryID));
                return SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(SqliteHelper.ConvertToParameter("@Industry_Type_ID", industryID));
                return SqliteHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
        }

        /// <summary>
        /// Get List of Counties based on State/Region selected
        /// </summary>
        public static IDataReader County(int StateID)
        {
            // Lists one state's counties sorted by name and includes Climate_Zone, so the caller
            // gets it without a second query.
            string sqlStatement = @"SELECT County_Name, County_ID, State_ID, Climate_Zone 
                FROM Ref_County WHERE State_ID = @StateID ORDER BY County_Name";
            if (CaseInformation.Online)
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(SqlHelper.ConvertToParameter("@StateID", StateID));
                return SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(SqliteHelper.ConvertToParameter("@StateID", StateID));
                return SqliteHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
        }

        #endregion

        #region Industry
        /// <summary>
        /// Get List of Industry based on Tool selected
        /// </summary>
        /// <param name="ToolID">Tool ID</param>
        public static IDataReader Industry(int ToolID)
        {
            // Only rows whose Deleted column is NULL are listed. Setting Deleted to any value
            // hides an industry from this list, while IndustryName can still find it.
            string sqlStatement = @"SELECT Industry_Type_ID, [Name] 
                FROM Ref_Industry_Type WHERE Tool_ID = @ToolID
                AND Deleted IS NULL 
                ORDER BY [Name]";
            if (CaseInformation.Online)
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
                return SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(SqliteHelper.ConvertToParameter("@ToolID", ToolID));
                return SqliteHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
        }

        #endregion

        #region Fuel
        /// <summary>
        /// Get List of Fuel based on tool selected
        /// </summary>
        /// <param name="ToolID">Tool ID</param>
        public static IDataReader Fuel(int ToolID)
        {
            // Rows come back in i_Sort order, not by ID or name, and deleted fuels are left out.
            string sqlStatement = @"SELECT Fuel_Type_ID, [Name], Long_Name, Default_Unit_ID, Default_Heating_Value, i_Sort, Heating_Value_Unit_ID
                FROM Ref_Fuel_Type WHERE Tool_ID = @ToolID AND Deleted IS NULL ORDER BY i_Sort";
            if (CaseInformation.Online)
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
                return SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(SqliteHelper.ConvertToParameter("@ToolID", ToolID));
                return SqliteHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
        }

        /// <summary>
        /// Get Single Fuel based on Fuel selected
        /// </summary>
        /// <param name="ToolID">Tool ID</param>
        public static IDataReader SingleFuel(int ToolID, int Fuel_Type_ID)
        {
            // Adds CO2_Savings_Factor and CO2_Savings_Per_Unit_ID to the columns Fuel returns. The
            // ORDER BY matters only if more than one row matches both IDs. A fuel whose Deleted
            // column is set yields no rows even when its ID is given.
            string sqlStatement = @"SELECT Fuel_Type_ID, [Name], Long_Name, Default_Unit_ID, Default_Heating_Value, 
                i_Sort, Heating_Value_Unit_ID, CO2_Savings_Factor, CO2_Savings_Per_Unit_ID
                FROM Ref_Fuel_Type WHERE Tool_ID = @ToolID AND Fuel_Type_ID = @FuelTypeID AND Deleted IS NULL ORDER BY i_Sort";
            if (CaseInformation.Online)
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
                parameters.Add(SqlHelper.ConvertToParameter("@FuelTypeID", Fuel_Type_ID));
                return SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(SqliteHelper.ConvertToParameter("@ToolID", ToolID));
                // The SQLite branch must bind both @ToolID and @FuelTypeID, just as the online
                // branch does, since the query text uses both.
                parameters.Add(SqliteHelper.ConvertToParameter("@FuelTypeID", Fuel_Type_ID));
                return SqliteHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
        }

        #endregion

        #region Steam
        /// <summary>
        /// Returns the whole steam table with no parameters, filter or ORDER BY, so the row order
        /// is whatever the database yields and callers should not rely on it.
        /// </summary>
        public static IDataReader Steam()
        {
            string sqlStatement = @"SELECT Steam_Pressure_Unit_ID, Steam_Pressure_Value, Steam_Temperature_Unit_ID, Steam_Temperature_Value, Steam_Energy_per_Quantity, Steam_Energy_Unit_ID, Steam_Quantity_Unit_ID
                FROM Ref_Steam_Table";
            if (CaseInformation.Online)
            {
                return SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, CommandType.Text);
            }
            else
            {
                return SqliteHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, CommandType.Text);
            }
        }
        #endregion

        #region Units
        /// <summary>
        /// Get List of Units based on ToolID and Unit_Type selected
        /// </summary>
        /// <param name="ToolID">Tool ID</param>
        /// <param name="UnitTypeID">Unit Type ID</param>
        public static IDataReader Unit(int ToolID, int UnitTypeID)
        {
            // Filters by both tool and unit type, drops deleted units and orders by Unit_ID.
            // Base_Unit_ID, Base_Unit_Conversion and Base_Unit_Shift come back with each unit.
            string sqlStatement = @"SELECT Unit_ID, Unit_Type_ID, [Name], Long_Name, Base_Unit_ID, Base_Unit_Conversion, Base_Unit_Shift
                FROM Ref_Unit WHERE Tool_ID = @ToolID AND Unit_Type_ID = @UnitTypeID AND Deleted IS NULL ORDER BY Unit_ID";
            if (CaseInformation.Online)
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
                parameters.Add(SqlHelper.ConvertToParameter("@UnitTypeID", UnitTypeID));
                return SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(SqliteHelper.ConvertToParameter("@ToolID", ToolID));
                parameters.Add(SqliteHelper.ConvertToParameter("@UnitTypeID", UnitTypeID));
                return SqliteHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
        }

        /// <summary>
        /// Get List of Units based on ToolID and Unit_Type Name selected
        /// </summary>
        public static IDataReader Unit(int ToolID, string UnitTypeName)
        {
            // Selects units by the name of their unit type rather than its ID, by joining
            // Ref_Unit_Type. Unit_Type_ID and Name exist in both tables, so they are qualified
            // with Ref_Unit. Tool_ID, Long_Name and the base-unit columns are not qualified, so
            // each must stay unique to one table or the query becomes ambiguous.
            string sqlStatement = @"SELECT Unit_ID, Ref_Unit.Unit_Type_ID, Ref_Unit.[Name], Long_Name, Base_Unit_ID, Base_Unit_Conversion, Base_Unit_Shift
                FROM Ref_Unit JOIN Ref_Unit_Type ON Ref_Unit.Unit_Type_ID = Ref_Unit_Type.Unit_Type_ID
                WHERE Tool_ID = @ToolID AND Ref_Unit_Type.Name = @UnitTypeName AND Ref_Unit.Deleted IS NULL 
                ORDER BY Unit_ID";
            if (CaseInformation.Online)
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
                // The name is compared under each engine's collation. SQLite's default comparison
                // is case-sensitive, so the name should be passed exactly as stored to match
                // offline.
                parameters.Add(SqlHelper.ConvertToParameter("@UnitTypeName", UnitTypeName));
                return SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(SqliteHelper.ConvertToParameter("@ToolID", ToolID));
                parameters.Add(SqliteHelper.ConvertToParameter("@UnitTypeName", UnitTypeName));
                return SqliteHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
        }

        /// <summary>
        /// Get Single Unit based on ToolID and Unit selected
        /// </summary>
        public static IDataReader SingleUnit(int ToolID, int UnitID)
        {
            // Unlike both Unit overloads, this query has no Deleted IS NULL filter, so a unit
            // looked up by ID is still returned after its Deleted column is set. A Tool_ID that
            // does not own the unit gives no rows.
            string sqlStatement = @"SELECT Unit_ID, Unit_Type_ID, [Name], Long_Name, Base_Unit_ID, Base_Unit_Conversion, Base_Unit_Shift
                FROM Ref_Unit WHERE Tool_ID = @ToolID AND Unit_ID = @UnitID";
            if (CaseInformation.Online)
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
                parameters.Add(SqlHelper.ConvertToParameter("@UnitID", UnitID));
                return SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(SqliteHelper.ConvertToParameter("@ToolID", ToolID));
                parameters.Add(SqliteHelper.ConvertToParameter("@UnitID", UnitID));
                return SqliteHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
        }
        #endregion

        #region Action
        /// <summary>
        /// Get List of Actions
        /// </summary> 
        public static IDataReader Action(int ToolID)
        {
            // Sorts by Sequence, a column the query does not return, so the caller sees the
            // intended order only through the order in which rows are read.
            string sqlStatement = @"SELECT Action_ID, Action_Number, Action_Title, Action_Description, Action_Category, Action_URL
                FROM Ref_Action WHERE Tool_ID = @ToolID AND Deleted IS NULL ORDER BY Sequence";
            if (CaseInformation.Online)
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
                return SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(SqliteHelper.ConvertToParameter("@ToolID", ToolID));
                return SqliteHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
        }
        #endregion

        #region Answer
        /// <summary>
        /// Get List of Answers
        /// </summary>
        public static IDataReader Answer(int ToolID, string Domain)
        {
            // Answer is aliased as AnswerText, so callers read that column name here;
            // Savings_Opportunity returns the same column unaliased, as Answer.
            string sqlStatement = @"SELECT Answer_ID, Answer AS AnswerText
                FROM Ref_Answer WHERE Tool_ID = @ToolID AND Answer_Domain = @Domain ORDER BY Answer_ID";
            if (CaseInformation.Online)
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
                // Domain is bound as a string parameter; a domain with no rows for the tool gives
                // an empty reader.
                parameters.Add(SqlHelper.ConvertToParameter("@Domain", Domain));
                return SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(SqliteHelper.ConvertToParameter("@ToolID", ToolID));
                parameters.Add(SqliteHelper.ConvertToParameter("@Domain", Domain));
                return SqliteHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
        }
        #endregion

        #region Industry Energy Distribution

        /// <summary>
        /// Get List of Industry Energy Distribution
        /// </summary>
        /// <param name="ToolID">Tool ID</param>
        /// <param name="IndustryID">Industry ID</param>
        public static IDataReader Industry_Energy_Distribution(int ToolID, int IndustryID)
        {
            // @IndustryID is compared with the Industry_Type_ID column. There is no ORDER BY and
            // no Deleted filter, so every distribution row for the tool and industry pair comes
            // back, in an order that is not specified, with Default_Usage_Percent as stored.
            string sqlStatement = @"SELECT Industry_Energy_Distribution_ID, Energy_Use_System_ID, Energy_Stream_Type_ID, Default_Usage_Percent
                FROM Ref_Industry_Energy_Distribution WHERE Tool_ID = @ToolID AND Industry_Type_ID = @IndustryID";
            if (CaseInformation.Online)
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(SqlHelper.ConvertToParameter("@ToolID", ToolID));
                parameters.Add(SqlHelper.ConvertToParameter("@IndustryID", IndustryID));
                return SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(SqliteHelper.ConvertToParameter("@ToolID", ToolID));
                parameters.Add(SqliteHelper.ConvertToParameter("@IndustryID", IndustryID));
                return SqliteHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
        }
        #endregion

        #region Savings Opportunity

        /// <summary>
        /// Get List of Savings Opportunity based on Tool ID
        /// </summary>
        /// <param name="toolID">ePEP Tool ID</param>
        public static IDataReader Savings_Opportunity(int toolID)
        {
            // Returns the same rows as Answer(toolID, "SavingsOpportunity"), with the domain
            // fixed. For a toolID of 3, the query runs with @Tool_ID = 3 and @Answer_Domain =
            // "SavingsOpportunity". Unlike Answer, the text column keeps the name Answer, and the
            // placeholders are @Tool_ID and @Answer_Domain rather than @ToolID and @Domain.
            string sqlStatement = @"SELECT Answer_ID, Answer FROM Ref_Answer WHERE ((Tool_ID = @Tool_ID) AND (Answer_Domain = @Answer_Domain)) ORDER BY Answer_ID";
            if (CaseInformation.Online)
            {
                List<SqlParameter> parameters = new List<SqlParameter>();
                parameters.Add(SqlHelper.ConvertToParameter("@Tool_ID", toolID));
                // The domain is passed as a parameter value rather than written into the SQL, and
                // it must equal the stored Answer_Domain values exactly on both the online and
                // offline paths.
                parameters.Add(SqlHelper.ConvertToParameter("@Answer_Domain", "SavingsOpportunity"));
                return SqlHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(SqliteHelper.ConvertToParameter("@Tool_ID", toolID));
                parameters.Add(SqliteHelper.ConvertToParameter("@Answer_Domain", "SavingsOpportunity"));
                return SqliteHelper.GetDataReader(Properties.Settings.Default.ConnectionStringName, sqlStatement, parameters, CommandType.Text);
            }
        }
        #endregion
    }
}
