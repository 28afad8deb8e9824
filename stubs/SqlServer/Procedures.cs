// Stand-in for SQL Server: the stored procedures the application calls, written against the case
// tables of CALTETIA.ePEP.Data/sql/cases.sql and the reference tables beside them. Their parameters
// are the ones the callers (CaseInformation, Scorecard, CaseFile) send; their columns the ones the readers read.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace SqlServer
{
    static class Procedures
    {
        /// <summary>The tables that hold a case's steps, by CaseID.</summary>
        static readonly string[] CaseTables = { "Case_Information", "Case_Production_Stream", "Case_Energy_Stream", "Case_Energy_Distribution", "Case_Saving_Opportunity" };

        /// <summary>Steps saved as a whole table: the XML section, its table, and the key the server gives rows that come without one.</summary>
        static readonly string[][] Steps =
        {
            new[] { "ePEPStepFour", "Case_Production_Stream", "CaseProductionStreamID" },
            new[] { "ePEPStepFive", "Case_Energy_Stream", "CaseEnergyStreamID" },
            new[] { "ePEPStepSix", "Case_Energy_Distribution", null },
            new[] { "ePEPStepSeven", "Case_Saving_Opportunity", null },
        };

        /// <summary>Step 1 columns a save leaves alone.</summary>
        static readonly string[] Kept = { "CaseID", "ToolID", "Username", "ReadOnly" };

        public static readonly Dictionary<string, Action<Call>> All = new Dictionary<string, Action<Call>>(StringComparer.OrdinalIgnoreCase)
        {
            { "sp_Case_Information_SELECT", c => c.Select("SELECT * FROM Case_Information WHERE CaseID = @CaseID AND ToolID = @ToolID") },
            { "sp_User_Cases_SELECT", c => c.Select("SELECT CaseID, CaseName, Company, ReadOnly FROM Case_Information WHERE ToolID = @ToolID AND Username = @Username ORDER BY CaseName, CaseID") },
            { "sp_Case_SAVE", c => c["@CaseIDOut"] = Save(c, null) },
            { "sp_Case_QuickPEP_IMPORT", c => c["@CaseIDOut"] = Save(c, (string)c["@Username"]) },
            { "sp_Case_DELETE", Delete },
            { "sp_Case_Information_COPY", Copy },
            { "sp_User_Cases_XFER", Transfer },
            { "sp_Case_Production_Stream_SELECT", c => c.Select("SELECT * FROM Case_Production_Stream WHERE CaseID = @CaseID ORDER BY CaseProductionStreamID") },
            { "sp_Case_Production_Stream_DELETE", c =>
                {
                    Writable(c);
                    c.Exec("DELETE FROM Case_Production_Stream WHERE CaseID = @CaseID AND CaseProductionStreamID = @ProductionStreamID");
                } },
            { "sp_Case_Energy_Stream_SELECT", c => c.Select("SELECT * FROM Case_Energy_Stream WHERE CaseID = @CaseID ORDER BY CaseEnergyStreamID") },
            { "sp_Case_Energy_Stream_DELETE", c =>
                {
                    Writable(c);
                    c.Exec("DELETE FROM Case_Energy_Stream WHERE CaseID = @CaseID AND CaseEnergyStreamID = @EnergyStreamID");
                    c.Exec("DELETE FROM Case_Energy_Distribution WHERE CaseID = @CaseID AND CaseEnergyStreamID = @EnergyStreamID");
                } },
            { "sp_Case_Energy_Distribution_SELECT_XTAB", c => c.Select("SELECT * FROM Case_Energy_Distribution WHERE CaseID = @CaseID ORDER BY CaseEnergyStreamID") },
            { "sp_Case_Energy_Distribution_XTAB", c => c.Select(@"SELECT CaseID, CaseEnergyStreamID, CaseEnergyStreamName, CaseEnergyStreamTypeID,
                    TotalAnnualQuantity, AnnualQuantityUnitID, CombinedHeatAndPower AS CombinedHeatAndPowerQuantity,
                    CompressedAir AS CompressedAirQuantity, ElectrochemicalProcesses AS ElectrochemicalProcessesQuantity,
                    FansAndBlowers AS FansAndBlowersQuantity, IndustrialFacilities AS IndustrialFacilitiesQuantity,
                    MaterialsHandling AS MaterialsHandlingQuantity, MaterialsProcessing AS MaterialsProcessingQuantity,
                    ProcessCooling AS ProcessCoolingQuantity, ProcessHeating AS ProcessHeatingQuantity,
                    SteamGeneration AS SteamGenerationQuantity, Pumps, Other
                FROM Case_Energy_Distribution WHERE CaseID = @CaseID ORDER BY CaseEnergyStreamID") },
            { "sp_Case_Opportunities_SELECT", c => c.Select("SELECT CaseID, ToolID, EnergyUseSystemID, EnergyUseSystem, SavingOpportunityScore FROM Case_Saving_Opportunity WHERE CaseID = @CaseID ORDER BY EnergyUseSystemID") },
            // Every live question of the score card with the case's answer (null where none), in the
            // shape of Scorecard.GetScorecardQuestions(ScorecardID, CultureID).
            { "sp_Case_Scorecards_ALT_SELECT", c => c.Select(@"SELECT a.Scorecard_ID, b.Scorecard_Question_ID AS Question_ID, b.Bound_Column_Name,
                    e.Name AS Answer_Type, b.Answer_Domain, b.Default_Value, b.Possible_Score,
                    COALESCE((SELECT Question_Number FROM Scorecard_Question_Alt_Text WHERE Scorecard_Question_ID = b.Scorecard_Question_ID AND Culture_ID = @CultureID), b.Question_Number) AS Question_Number,
                    COALESCE((SELECT Question FROM Scorecard_Question_Alt_Text WHERE Scorecard_Question_ID = b.Scorecard_Question_ID AND Culture_ID = @CultureID), b.Question) AS Question_Text,
                    COALESCE(d.Answer, LTRIM(d.Answer_ID)) AS Answer, b.Has_Units, d.Unit_ID
                FROM Scorecard a
                JOIN Scorecard_Question b ON a.Scorecard_ID = b.Scorecard_ID
                LEFT JOIN Case_Scorecard c ON c.Scorecard_ID = a.Scorecard_ID AND c.Case_ID = @CaseID AND c.Deleted IS NULL
                LEFT JOIN Case_Scorecard_Answer d ON c.Case_Scorecard_ID = d.Case_Scorecard_ID AND b.Scorecard_Question_ID = d.Scorecard_Question_ID
                JOIN Ref_Answer_Type e ON e.Answer_Type_ID = b.Answer_Type_ID
                WHERE a.Tool_ID = @ToolID AND a.Deleted IS NULL AND b.Deleted IS NULL
                    AND (b.Bound_Column_Name IS NOT NULL OR b.Answer_Type_ID IN (0, 6))
                    AND (a.Scorecard_ID = @ScorecardID OR @ScorecardID IS NULL)
                ORDER BY a.Sequence, b.Question_Number, b.Question", "@CultureID", c["@CultureID"]) },
            // Industry name first, then the default percent of each energy use system.
            { "sp_Industry_Default_Distribution_SELECT_XTAB", c => c.Select(@"SELECT Ref_Industry_Type.[Name] AS IndustryName, CombinedHeatAndPower, CompressedAir,
                    ElectrochemicalProcesses, FansAndBlowers, IndustrialFacilities, MaterialsHandling, MaterialsProcessing,
                    Other, ProcessCooling, ProcessHeating, Pumps, SteamGeneration
                FROM Ref_Industry_Energy_Distribution_XTAB
                JOIN Ref_Industry_Type ON Ref_Industry_Type.Industry_Type_ID = Ref_Industry_Energy_Distribution_XTAB.Industry_Type_ID
                WHERE Ref_Industry_Energy_Distribution_XTAB.Tool_ID = @ToolID
                    AND Ref_Industry_Energy_Distribution_XTAB.Industry_Type_ID = @IndustryID
                    AND Energy_Stream_Type_ID = @StreamTypeID") },
        };

        /// <summary>
        /// sp_Case_SAVE: writes the steps the case XML holds (CaseFile.ConvertToXml, whole or the steps a
        /// partial save sends) and keeps the others; CaseID 0 makes a new case of the XML's user.
        /// Import (sp_Case_QuickPEP_IMPORT): the file becomes a new case of that user, or 0 when it is no case.
        /// </summary>
        static int Save(Call c, string importFor)
        {
            XElement xml = null;
            try { xml = XElement.Parse("<Case>" + c["@CaseXML"] + "</Case>"); }
            catch (XmlException) { }
            XElement info = xml == null ? null : xml.Elements("ePEPStepOne").Descendants("CaseInformation").FirstOrDefault();
            if (info == null)
            {
                if (importFor != null) return 0;
                throw new InvalidOperationException("The case XML holds no case information.");
            }
            int id = importFor == null ? ToInt((string)info.Element("CaseID")) : 0;
            if (id == 0)
            {
                id = c.NextID("Case_Information", "CaseID");
                c.Exec("INSERT INTO Case_Information (CaseID, ToolID, Username) VALUES (@New, @ToolID, @Owner)", "@New", id, "@Owner", importFor ?? (string)info.Element("Username"));
            }
            c["@CaseID"] = id;
            Writable(c);

            Update(c, info.Elements().Select(e => new KeyValuePair<string, object>(e.Name.LocalName, e.Value == "" ? null : e.Value)));
            DataTable systems = StepTable(xml, "ePEPStepTwo");
            if (systems != null && systems.Rows.Count > 0)
                Update(c, systems.Columns.Cast<DataColumn>().Select(col => new KeyValuePair<string, object>(col.ColumnName, systems.Rows[0][col])));
            foreach (XElement question in xml.Elements("ePEPStepThree").Descendants("Question"))
                Answer(c, (int)question.Attribute("ID"), question.Value);
            foreach (string[] step in Steps)
                Replace(c, step[1], StepTable(xml, step[0]), step[2]);
            return id;
        }

        /// <summary>The table a step section holds (written by DataTable.WriteXml with its schema), or null when the XML has no such step.</summary>
        static DataTable StepTable(XElement xml, string step)
        {
            XElement data = xml.Elements(step).Elements().FirstOrDefault();
            if (data == null) return null;
            DataSet ds = new DataSet();
            ds.ReadXml(data.CreateReader(), XmlReadMode.ReadSchema);
            return ds.Tables.Count > 0 ? ds.Tables[0] : null;
        }

        static void Update(Call c, IEnumerable<KeyValuePair<string, object>> values)
        {
            List<string> columns = c.Columns("Case_Information");
            List<string> set = new List<string>();
            List<object> parameters = new List<object>();
            foreach (KeyValuePair<string, object> v in values)
            {
                if (!columns.Contains(v.Key, StringComparer.OrdinalIgnoreCase) || Kept.Contains(v.Key, StringComparer.OrdinalIgnoreCase)) continue;
                set.Add(v.Key + " = @v" + set.Count);
                parameters.Add("@v" + (set.Count - 1));
                parameters.Add(v.Value);
            }
            if (set.Count > 0) c.Exec("UPDATE Case_Information SET " + string.Join(", ", set) + " WHERE CaseID = @CaseID", parameters.ToArray());
        }

        /// <summary>One score card answer (blank: none) of the case, under the score card its question belongs to.</summary>
        static void Answer(Call c, int question, string value)
        {
            object card = c.Scalar("SELECT Scorecard_ID FROM Scorecard_Question WHERE Scorecard_Question_ID = @Q", "@Q", question);
            if (card == null) return;
            object[] keys = { "@Q", question, "@Card", card, "@A", value };
            if (c.Scalar("SELECT 1 FROM Case_Scorecard WHERE Case_ID = @CaseID AND Scorecard_ID = @Card", keys) == null)
                c.Exec("INSERT INTO Case_Scorecard (Case_ID, Scorecard_ID) VALUES (@CaseID, @Card)", keys);
            c.Exec(@"DELETE FROM Case_Scorecard_Answer WHERE Scorecard_Question_ID = @Q
                AND Case_Scorecard_ID IN (SELECT Case_Scorecard_ID FROM Case_Scorecard WHERE Case_ID = @CaseID AND Scorecard_ID = @Card)", keys);
            if (value != "")
                c.Exec(@"INSERT INTO Case_Scorecard_Answer (Case_Scorecard_ID, Scorecard_Question_ID, Answer)
                    SELECT Case_Scorecard_ID, @Q, @A FROM Case_Scorecard WHERE Case_ID = @CaseID AND Scorecard_ID = @Card", keys);
        }

        /// <summary>Puts a step's rows in place of the case's old ones; rows without a key get the next free one.</summary>
        static void Replace(Call c, string table, DataTable rows, string key)
        {
            if (rows == null) return;
            c.Exec("DELETE FROM " + table + " WHERE CaseID = @CaseID");
            List<string> columns = c.Columns(table);
            int next = 1 + rows.Rows.Cast<DataRow>().Select(r => key == null ? 0 : ToInt(r[key])).DefaultIfEmpty().Max();
            foreach (DataRow row in rows.Rows)
            {
                List<object> values = new List<object>();
                foreach (string column in columns)
                {
                    object v = column == "CaseID" ? c["@CaseID"] : column == "ToolID" ? c["@ToolID"] : rows.Columns.Contains(column) ? row[column] : null;
                    if (column == key && ToInt(v) == 0) v = next++;
                    values.Add("@" + column);
                    values.Add(v);
                }
                c.Exec("INSERT INTO " + table + " (" + string.Join(", ", columns) + ") VALUES (@" + string.Join(", @", columns) + ")", values.ToArray());
            }
        }

        static void Delete(Call c)
        {
            Writable(c);
            c.Exec("DELETE FROM Case_Scorecard_Answer WHERE Case_Scorecard_ID IN (SELECT Case_Scorecard_ID FROM Case_Scorecard WHERE Case_ID = @CaseID)");
            c.Exec("DELETE FROM Case_Scorecard WHERE Case_ID = @CaseID");
            foreach (string table in CaseTables) c.Exec("DELETE FROM " + table + " WHERE CaseID = @CaseID");
        }

        /// <summary>sp_Case_Information_COPY: a new case of @Username with every step and answer of @CaseID.</summary>
        static void Copy(Call c)
        {
            if (c.Scalar("SELECT 1 FROM Case_Information WHERE CaseID = @CaseID") == null) throw new InvalidOperationException("Case " + c["@CaseID"] + " does not exist.");
            int id = c.NextID("Case_Information", "CaseID");
            foreach (string table in CaseTables)
            {
                List<string> columns = c.Columns(table);
                c.Exec("INSERT INTO " + table + " (" + string.Join(", ", columns) + ") SELECT " + string.Join(", ", columns.Select(col => col == "CaseID" ? "@New" : col)) +
                    " FROM " + table + " WHERE CaseID = @CaseID", "@New", id);
            }
            c.Exec("UPDATE Case_Information SET Username = @Username, ReadOnly = 0 WHERE CaseID = @New", "@New", id);
            c.Exec("INSERT INTO Case_Scorecard (Case_ID, Scorecard_ID) SELECT @New, Scorecard_ID FROM Case_Scorecard WHERE Case_ID = @CaseID AND Deleted IS NULL", "@New", id);
            c.Exec(@"INSERT INTO Case_Scorecard_Answer (Case_Scorecard_ID, Scorecard_Question_ID, Answer_ID, Answer, Unit_ID)
                SELECT n.Case_Scorecard_ID, a.Scorecard_Question_ID, a.Answer_ID, a.Answer, a.Unit_ID
                FROM Case_Scorecard_Answer a
                JOIN Case_Scorecard o ON o.Case_Scorecard_ID = a.Case_Scorecard_ID AND o.Case_ID = @CaseID AND o.Deleted IS NULL
                JOIN Case_Scorecard n ON n.Case_ID = @New AND n.Scorecard_ID = o.Scorecard_ID", "@New", id);
            c["@CaseIDOut"] = id;
        }

        /// <summary>sp_User_Cases_XFER: when the quick-assessment account's password matches, its cases become the user's; the moved cases come back.</summary>
        static void Transfer(Call c)
        {
            const string moved = " WHERE ToolID = @ToolID AND Username = @UsernameFrom AND EXISTS (SELECT 1 FROM QuickPEP_User WHERE Username = @UsernameFrom AND Pwd = @Pwd)";
            c.Select("SELECT CaseID, CaseName, Company FROM Case_Information" + moved + " ORDER BY CaseID");
            c.Exec("UPDATE Case_Information SET Username = @UsernameTo" + moved);
        }

        /// <summary>Refuses a case that does not exist or is read-only.</summary>
        static void Writable(Call c)
        {
            object readOnly = c.Scalar("SELECT ReadOnly FROM Case_Information WHERE CaseID = @CaseID");
            if (readOnly == null) throw new InvalidOperationException("Case " + c["@CaseID"] + " does not exist.");
            if (Convert.ToInt32(readOnly) != 0) throw new InvalidOperationException("Case " + c["@CaseID"] + " is read-only.");
        }

        static int ToInt(object v)
        {
            return v == null || v is DBNull || Convert.ToString(v) == "" ? 0 : Convert.ToInt32(v);
        }
    }
}
