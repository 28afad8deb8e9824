/*
 * Offline-mode data layer tests that read the built reference database and assert on the rows it
 * returns. Lookups, report values, score card queries and score bands are each checked against
 * fixed values from that database. `Rows` and `First` turn each returned reader into plain values
 * and dispose it, so every query's connection is released. One test briefly inserts a translated
 * question and removes it again in a finally block, so the database is unchanged for the other
 * tests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CALTETIA.ePEP.Data;
using Xunit;

namespace ePEP.Tests
{
    /// <summary>The data layer in offline mode, on the database built from CALTETIA.ePEP.Data/sql.</summary>
    public class DataOfflineTests
    {
        /// <summary>
        /// Reads the named columns of every row, in reader order, into an array per row; an empty
        /// result gives an empty list. Columns are read by name, so a name the query does not
        /// return throws.
        /// </summary>
        static List<object[]> Rows(IDataReader reader, params string[] columns)
        {
            var rows = new List<object[]>();
            // The using disposes the reader even when a read or an assertion inside the loop
            // throws.
            using (reader)
                while (reader.Read())
                    rows.Add(columns.Select(c => reader[c]).ToArray());
            return rows;
        }

        /// <summary>
        /// Returns the column's value from the first row, or null when the reader has no rows; the
        /// null case is what the `Assert.Null` for county 999 relies on.
        /// </summary>
        static object First(IDataReader reader, string column)
        {
            return Rows(reader, column).Select(r => r[0]).FirstOrDefault();
        }

        [Fact]
        public void LookupsReturnTheReferenceRows()
        {
            Assert.Equal(new object[] { 1, "California", "CA" }, Rows(Lookups.StateRegion(), "State_ID", "State_Name", "State_Abbr")[0]);
            Assert.Equal("Ohio", First(Lookups.StateName(3), "State_Name"));
            // The counties come back in this order for state 3, so the comparison also checks the
            // query's ordering.
            Assert.Equal(new[] { "Cuyahoga", "Franklin", "Hamilton" }, Rows(Lookups.County(3), "County_Name").Select(r => r[0]));
            Assert.Equal("5A", First(Lookups.County(3), "Climate_Zone"));
            Assert.Equal("Harris", First(Lookups.CountyName(401), "County_Name"));
            Assert.Null(First(Lookups.CountyName(999), "County_Name"));

            // A deleted industry is left out of the list but still has a name.
            List<object[]> industries = Rows(Lookups.Industry(4), "Industry_Type_ID", "Name");
            Assert.Equal(7, industries.Count);
            Assert.Equal("Chemicals", industries[0][1]);
            Assert.Equal("Textiles", First(Lookups.IndustryName(8), "Name"));

            Assert.Equal(new object[] { "Natural gas", 81, 1.03, 88 }, Rows(Lookups.Fuel(4), "Name", "Default_Unit_ID", "Default_Heating_Value", "Heating_Value_Unit_ID")[0]);
            // Missing values arrive as `DBNull.Value`, not as null, so the expected array uses
            // `DBNull`.
            Assert.Equal(new object[] { DBNull.Value, DBNull.Value }, Rows(Lookups.SingleFuel(4, 5), "CO2_Savings_Factor", "CO2_Savings_Per_Unit_ID")[0]);
            // The steam table must hold exactly 61 × 40 = 2440 rows.
            Assert.Equal(61 * 40, Rows(Lookups.Steam(), "Steam_Energy_per_Quantity").Count);

            Assert.Equal(new[] { "kWh", "MWh", "MMBtu" }, Rows(Lookups.Unit(4, 1), "Name").Select(r => r[0]));
            Assert.Equal(new[] { "lb", "klb", "MMBtu" }, Rows(Lookups.Unit(4, "SteamUnit"), "Name").Select(r => r[0]));
            // An empty stream name matches no units and gives an empty result rather than an
            // error.
            Assert.Empty(Rows(Lookups.Unit(4, ""), "Name"));
            // Unit 93 converts to base unit 92 through a factor of 1.8 and a shift of 32.0.
            Assert.Equal(new object[] { 92, 1.8, 32.0 }, Rows(Lookups.SingleUnit(4, 93), "Base_Unit_ID", "Base_Unit_Conversion", "Base_Unit_Shift")[0]);

            Assert.Equal(21, Rows(Lookups.Action(4), "Action_ID").Count);
            Assert.Equal(new[] { "High", "Medium", "Low" }, Rows(Lookups.Answer(4, "SavingsOpportunity"), "AnswerText").Select(r => r[0]));
            Assert.Equal(new object[] { 346, "High" }, Rows(Lookups.Savings_Opportunity(4), "Answer_ID", "Answer")[0]);
            // The default percentages of industry 2 for stream type 6 must add up to exactly
            // 100.0.
            Assert.Equal(100.0, Rows(Lookups.Industry_Energy_Distribution(4, 2), "Energy_Stream_Type_ID", "Default_Usage_Percent")
                .Where(r => (int)r[0] == 6).Sum(r => (double)r[1]));
        }

        [Fact]
        public void ReportAndScorecardQueriesReadTheirTables()
        {
            // The last argument compares the two doubles to 10 decimal places.
            Assert.Equal(0.0012211, ReportLookups.Steam_Heating_Value(150, 380), 10);
            Assert.Equal(0, ReportLookups.Steam_Heating_Value(700, 380));
            Assert.Equal(12.5, ReportLookups.GetSavingsByScorecard(1, 3, 60));
            Assert.Equal(0, ReportLookups.GetSavingsByScorecard(1, 13, 0));

            List<object[]> questions = Rows(Scorecard.GetScorecardQuestions(13), "Question_ID", "Answer_Type", "Bound_Column_Name", "Possible_Score");
            // A heading question has no bound column and no possible score, so both come back as
            // `DBNull`.
            Assert.Equal(new object[] { 1301, "Heading", DBNull.Value, DBNull.Value }, questions[0]);
            Assert.Equal(new object[] { 1304, "Multi Select", "MeteringID", 10.0 }, questions[3]);
            // Culture 1 returns the same question IDs, in the same order, as the call without a
            // culture.
            Assert.Equal(questions.Select(q => q[0]), Rows(Scorecard.GetScorecardQuestions(13, 1), "Question_ID").Select(r => r[0]));

            // A question translated for a culture reads in that culture; the others keep their own text.
            const string connection = "ePEPConnectionString";
            // The row goes in through `SqliteHelper` on the same connection name the data layer
            // reads.
            ALMELIX.Utilities.Data.SqliteHelper.ExecuteNonQuery(connection, "INSERT INTO Scorecard_Question_Alt_Text VALUES (1304, 2, 4.5, 'Comptage')", null, CommandType.Text);
            try
            {
                List<object[]> translated = Rows(Scorecard.GetScorecardQuestions(13, 2), "Question_ID", "Question_Number", "Question_Text");
                Assert.Equal(new object[] { 1304, 4.5, "Comptage" }, translated[3]);
                Assert.Equal(First(Scorecard.GetScorecardQuestions(13, 1), "Question_Text"), translated[0][2]);
            }
            finally
            {
                // This removes every culture 2 row, not only the one inserted, so later tests see
                // the table as it was built.
                ALMELIX.Utilities.Data.SqliteHelper.ExecuteNonQuery(connection, "DELETE FROM Scorecard_Question_Alt_Text WHERE Culture_ID = 2", null, CommandType.Text);
            }

            Assert.Equal(new object[] { 301, "One pressure level" }, Rows(Scorecard.GetPossibleAnswers("SteamGenerationLevels"), "AnswerID", "AnswerText")[0]);
            Assert.Equal(3, Rows(Scorecard.GetPossibleAnswers("SteamGenerationLevels", 1), "AnswerID").Count);

            List<object[]> scores = Rows(Scorecard.GetAnswerScores(13), "Scorecard_Question_ID", "Answer_ID", "Answer_Score");
            Assert.Equal(8, scores.Count);
            // `Convert.ToInt32` accepts whichever integer type the reader hands back for these
            // columns.
            Assert.Contains(scores, s => Convert.ToInt32(s[0]) == 1302 && Convert.ToInt32(s[1]) == 1 && (double)s[2] == 10);
            Assert.Contains(scores, s => Convert.ToInt32(s[0]) == 1303 && Convert.ToInt32(s[1]) == 203 && (double)s[2] == 10);

            // The crosstab returns one row whose first column is the industry name, followed by
            // one column per distribution; a distribution with no default reads as `DBNull`.
            using (IDataReader reader = CaseInformation.SelectDefaultDistributionsCrosstab(4, 1, 7))
            {
                Assert.True(reader.Read());
                Assert.Equal("IndustryName", reader.GetName(0));
                Assert.Equal(45.0, Convert.ToDouble(reader["ProcessHeating"]));
                Assert.True(reader.IsDBNull(reader.GetOrdinal("Pumps")));
            }
        }

        [Fact]
        public void ScoreBandsIncludeTheirLowEdgeAndExcludeTheirHighEdge()
        {
            // Under scorecard 14, a score of 0 to 49.99 gives answer 346, 50 gives 347, and 80 up
            // to and including 100 gives 348.
            Assert.Equal(346, Scorecard.GetOpportunityByScore(14, 0));
            Assert.Equal(346, Scorecard.GetOpportunityByScore(14, 49.99));
            Assert.Equal(347, Scorecard.GetOpportunityByScore(14, 50));
            Assert.Equal(348, Scorecard.GetOpportunityByScore(14, 80));
            Assert.Equal(348, Scorecard.GetOpportunityByScore(14, 100));
            // A score above the top band, or an unknown scorecard, gives -1.
            Assert.Equal(-1, Scorecard.GetOpportunityByScore(14, 101));
            Assert.Equal(-1, Scorecard.GetOpportunityByScore(99, 50));

            // Action 143 is returned in every band, while 141 and 142 belong to single bands.
            Assert.Equal(new[] { 141, 143 }, Rows(Scorecard.GetActions(14, 49.99), "Action_ID").Select(r => (int)r[0]));
            Assert.Equal(new[] { 142, 143 }, Rows(Scorecard.GetActions(14, 50), "Action_ID").Select(r => (int)r[0]));
            Assert.Equal(new[] { 143 }, Rows(Scorecard.GetActions(14, 80), "Action_ID").Select(r => (int)r[0]));
        }
    }
}
