/*
 * Reads scorecard reference data through static queries: the savings opportunity and actions that
 * apply to a score, the allowed answers for an answer domain, a scorecard's questions, a case's
 * saved answers, and the score attached to each answer. Most methods choose the store from
 * CaseInformation.Online, using SqlHelper against SQL Server when it is true and SqliteHelper
 * against a local SQLite store otherwise. Both branches run the same SQL text with the same
 * @-named parameters and the connection string named in settings. The tool ID from settings limits
 * most queries to one tool's rows, and reader-returning methods hand the open reader straight to
 * the caller.
 */
using System;
using System.Collections.Generic;
using ALMELIX.Utilities.Business;
using ALMELIX.Utilities.Data;
using System.Data;
using System.Data.SqlClient;
using System.Data.SQLite;

namespace CALTETIA.ePEP.Data
{
    public class Scorecard
    {
        /// <summary>
        /// Finds the savings opportunity whose score band contains Score. Bands are half-open,
        /// Low_Score &lt;= Score &lt; High_Score, so with bands [0,50) and [50,100) a score of 50
        /// falls in the second band. If several bands match, MIN picks the smallest opportunity ID.
        /// Returns -1 when no ID comes back.
        /// </summary>
        public static int GetOpportunityByScore(int ScorecardID, double Score)
        {
            object result;
            // The same text serves both providers because the parameter names are identical in
            // each branch.
            string SQL = @"SELECT MIN(Savings_Opportunity_ID) 
                FROM Scorecard_Score_Opportunity 
                WHERE Scorecard_ID = @ScorecardID AND Low_Score <= @Score AND High_Score > @Score";

            if (CaseInformation.Online)
            {
                List<SqlParameter> Params = new List<SqlParameter>();
                Params.Add(ALMELIX.Utilities.Data.SqlHelper.ConvertToParameter("@ScorecardID", ScorecardID));
                Params.Add(ALMELIX.Utilities.Data.SqlHelper.ConvertToParameter("@Score", Score));
                result = ALMELIX.Utilities.Data.SqlHelper.ExecuteScalar(CALTETIA.ePEP.Data.Properties.Settings.Default.ConnectionStringName, SQL, Params, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> Params = new List<SQLiteParameter>();
                Params.Add(ALMELIX.Utilities.Data.SqliteHelper.ConvertToParameter("@ScorecardID", ScorecardID));
                Params.Add(ALMELIX.Utilities.Data.SqliteHelper.ConvertToParameter("@Score", Score));
                result = ALMELIX.Utilities.Data.SqliteHelper.ExecuteScalar(CALTETIA.ePEP.Data.Properties.Settings.Default.ConnectionStringName, SQL, Params, CommandType.Text);
            }
            // With no matching band, MIN has nothing to aggregate and the scalar carries no usable
            // ID, so control falls through to the -1 result.
            if (result != null)
            {
                // Converts the raw scalar to a nullable int so that an empty database value ends
                // up as no value, not as an exception.
                int? opportunityID = ALMELIX.Utilities.Business.Util.GetValueOrNull<int>(result);
                if (opportunityID.HasValue)
                {
                    return opportunityID.Value;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the actions linked to every score band of the scorecard that contains Score,
        /// using the same half-open rule as GetOpportunityByScore. Unlike that method, it does not
        /// narrow the result to the smallest opportunity ID. DISTINCT keeps an action linked to
        /// more than one matching band from appearing twice. Actions of other tools and actions
        /// with a Deleted value are left out, and rows come back in Sequence order.
        /// </summary>
        public static IDataReader GetActions(int ScorecardID, double Score)
        {
            // The join to Scorecard_Score_Opportunity matches on both opportunity and scorecard,
            // so a band is only used with actions recorded for the same scorecard.
            string SQL = @"SELECT DISTINCT a.Action_ID, a.Action_Title, a.Action_Description, a.Action_Category, a.Sequence
                FROM Ref_Action a
	                JOIN Scorecard_Score_Action b
		                ON a.Action_ID = b.Action_ID
	                JOIN Scorecard_Score_Opportunity c
		                ON b.Savings_Opportunity_ID = c.Savings_Opportunity_ID
			                AND b.Scorecard_ID = c.Scorecard_ID
                WHERE (a.Tool_ID = @ToolID) 
	                AND (a.Deleted IS NULL) 
	                AND (b.Scorecard_ID = @ScorecardID)
	                AND (c.Low_Score  <= @Score AND c.High_Score > @Score)
                ORDER BY Sequence";
            if (CaseInformation.Online)
            {
                List<SqlParameter> Params = new List<SqlParameter>();
                // The tool ID comes from settings rather than from the caller, so every call is
                // scoped to the configured tool.
                Params.Add(SqlHelper.ConvertToParameter("@ToolID", CALTETIA.ePEP.Data.Properties.Settings.Default.ToolID));
                Params.Add(ALMELIX.Utilities.Data.SqlHelper.ConvertToParameter("@ScorecardID", ScorecardID));
                Params.Add(ALMELIX.Utilities.Data.SqlHelper.ConvertToParameter("@Score", Score));
                return ALMELIX.Utilities.Data.SqlHelper.GetDataReader(CALTETIA.ePEP.Data.Properties.Settings.Default.ConnectionStringName, SQL, Params, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> Params = new List<SQLiteParameter>();
                Params.Add(SqliteHelper.ConvertToParameter("@ToolID", CALTETIA.ePEP.Data.Properties.Settings.Default.ToolID));
                Params.Add(ALMELIX.Utilities.Data.SqliteHelper.ConvertToParameter("@ScorecardID", ScorecardID));
                Params.Add(ALMELIX.Utilities.Data.SqliteHelper.ConvertToParameter("@Score", Score));
                return ALMELIX.Utilities.Data.SqliteHelper.GetDataReader(CALTETIA.ePEP.Data.Properties.Settings.Default.ConnectionStringName, SQL, Params, CommandType.Text);
            }
        }
        /// <summary>
        /// Lists the answers of one domain for the configured tool in Answer_Sequence order,
        /// skipping deleted rows and rows without an ID. The AnswerID and AnswerText aliases give
        /// the same column shape as the culture overload, so callers can read either result the
        /// same way.
        /// </summary>
        public static IDataReader GetPossibleAnswers(string AnswerDomain)
        {
            string SQL = @"select Answer_ID as AnswerID,
		        Answer as AnswerText,
		        Answer_Sequence	
            from Ref_Answer 
            where Answer_Domain = @AnswerDomain
                and Tool_ID = @ToolID
                and Deleted is null
                and Answer_ID is not null
            order by Answer_Sequence";

            if (CaseInformation.Online)
            {
                List<SqlParameter> Params = new List<SqlParameter>();
                Params.Add(SqlHelper.ConvertToParameter("@ToolID", CALTETIA.ePEP.Data.Properties.Settings.Default.ToolID));
                Params.Add(ALMELIX.Utilities.Data.SqlHelper.ConvertToParameter("@AnswerDomain", AnswerDomain));
                return ALMELIX.Utilities.Data.SqlHelper.GetDataReader(CALTETIA.ePEP.Data.Properties.Settings.Default.ConnectionStringName, SQL, Params, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> Params = new List<SQLiteParameter>();
                Params.Add(SqliteHelper.ConvertToParameter("@ToolID", CALTETIA.ePEP.Data.Properties.Settings.Default.ToolID));
                Params.Add(ALMELIX.Utilities.Data.SqliteHelper.ConvertToParameter("@AnswerDomain", AnswerDomain));
                return ALMELIX.Utilities.Data.SqliteHelper.GetDataReader(CALTETIA.ePEP.Data.Properties.Settings.Default.ConnectionStringName, SQL, Params, CommandType.Text);
            }
        }
        /// <summary>
        /// Works like the single-argument overload but takes the text from Ref_Answer_Alt_Text for
        /// the given culture. The left join keeps every answer: when a culture has no alternate
        /// row, or its text is null, coalesce falls back to the base Answer. For example, an answer
        /// with no alternate row for CultureID 2 still appears with its base text.
        /// </summary>
        public static IDataReader GetPossibleAnswers(string AnswerDomain, int CultureID)
        {
            string SQL = @"select A1.Answer_ID as AnswerID,
		                coalesce(A2.Answer, A1.Answer) as AnswerText,
		                Answer_Sequence	
                from Ref_Answer A1
                left join Ref_Answer_Alt_Text A2 on A1.Answer_ID = A2.Answer_ID and A2.Culture_ID = @CultureID
                where Answer_Domain = @AnswerDomain
                and Tool_ID = @ToolID
                and Deleted is null
                and A1.Answer_ID is not null
                order by Answer_Sequence";

            if (CaseInformation.Online)
            {
                List<SqlParameter> Params = new List<SqlParameter>();
                Params.Add(SqlHelper.ConvertToParameter("@ToolID", CALTETIA.ePEP.Data.Properties.Settings.Default.ToolID));
                Params.Add(ALMELIX.Utilities.Data.SqlHelper.ConvertToParameter("@AnswerDomain", AnswerDomain));
                Params.Add(ALMELIX.Utilities.Data.SqlHelper.ConvertToParameter("@CultureID", CultureID));
                return ALMELIX.Utilities.Data.SqlHelper.GetDataReader(CALTETIA.ePEP.Data.Properties.Settings.Default.ConnectionStringName, SQL, Params, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> Params = new List<SQLiteParameter>();
                Params.Add(SqliteHelper.ConvertToParameter("@ToolID", CALTETIA.ePEP.Data.Properties.Settings.Default.ToolID));
                Params.Add(ALMELIX.Utilities.Data.SqliteHelper.ConvertToParameter("@AnswerDomain", AnswerDomain));
                Params.Add(ALMELIX.Utilities.Data.SqliteHelper.ConvertToParameter("@CultureID", CultureID));
                return ALMELIX.Utilities.Data.SqliteHelper.GetDataReader(CALTETIA.ePEP.Data.Properties.Settings.Default.ConnectionStringName, SQL, Params, CommandType.Text);
            }
        }
        /// <summary>
        /// Returns one row per question of the scorecard, limited to questions that have a bound
        /// column or an answer type ID of 0 or 6. The Answer and Unit_ID columns are constant nulls
        /// so the row shape matches the culture overload, which fills them. Under standard null
        /// comparison, Culture_ID = NULL matches no row, so the coalesce calls yield the base
        /// question number and text. Rows are ordered by scorecard Sequence, then by the base
        /// question number and text.
        /// </summary>
        public static IDataReader GetScorecardQuestions(int ScorecardID)
        {
            string SQL = @"select a.Scorecard_ID as Scorecard_ID, 
		        b.Scorecard_Question_ID as Question_ID, 
                b.Bound_Column_Name as Bound_Column_Name, 
                e.Name as Answer_Type, 
                b.Answer_Domain as Answer_Domain, 
                b.Default_Value as Default_Value,
		        b.Possible_Score as Possible_Score,
		        coalesce((select Question_Number from Scorecard_Question_Alt_Text where Culture_ID = NULL),b.Question_Number) as Question_Number,
		        coalesce((select Question from Scorecard_Question_Alt_Text where Culture_ID = NULL),b.Question) as Question_Text,
		        null as Answer,
		        b.Has_Units as Has_Units, 
                null as Unit_ID
            from Scorecard a
                join Scorecard_Question b on a.Scorecard_ID = b.Scorecard_ID
                join Ref_Answer_Type e on e.Answer_Type_ID = b.Answer_Type_ID 
            where a.Tool_ID = @ToolID
                and	(a.Deleted is null and b.Deleted is null)
                and	(b.Bound_Column_Name is not null or b.Answer_Type_ID in (0,6))
                and	(a.Scorecard_ID = @ScorecardID or @ScorecardID is null)
            order by a.Sequence, b.Question_Number, b.Question";

            if (CaseInformation.Online)
            {
                List<SqlParameter> Params = new List<SqlParameter>();
                Params.Add(SqlHelper.ConvertToParameter("@ToolID", CALTETIA.ePEP.Data.Properties.Settings.Default.ToolID));
                Params.Add(SqlHelper.ConvertToParameter("@ScorecardID", ScorecardID));
                return ALMELIX.Utilities.Data.SqlHelper.GetDataReader(CALTETIA.ePEP.Data.Properties.Settings.Default.ConnectionStringName, SQL, Params, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> Params = new List<SQLiteParameter>();
                Params.Add(SqliteHelper.ConvertToParameter("@ToolID", CALTETIA.ePEP.Data.Properties.Settings.Default.ToolID));
                Params.Add(SqliteHelper.ConvertToParameter("@ScorecardID", ScorecardID));
                return ALMELIX.Utilities.Data.SqliteHelper.GetDataReader(CALTETIA.ePEP.Data.Properties.Settings.Default.ConnectionStringName, SQL, Params, CommandType.Text);
            }
        }
        /// <summary>
        /// Returns localized question rows. Each question number and text is looked up in
        /// Scorecard_Question_Alt_Text for that question and culture, and falls back to the base
        /// value when no row exists. The case join and answer join are left joins, so questions
        /// appear whether or not a saved answer exists. The Answer column prefers the free-text
        /// answer and otherwise shows the answer ID as trimmed text. This overload queries SQLite
        /// without checking CaseInformation.Online.
        /// </summary>
        public static IDataReader GetScorecardQuestions(int ScorecardID, int CultureID)
        {
            string SQL = @"select	a.Scorecard_ID, 
		                b.Scorecard_Question_ID Question_ID, b.Bound_Column_Name, e.Name Answer_Type, b.Answer_Domain, b.Default_Value,
		                b.Possible_Score,
		                coalesce(
				                (select Question_Number from Scorecard_Question_Alt_Text where Scorecard_Question_ID = b.Scorecard_Question_ID and Culture_ID = @CultureID)
				                ,b.Question_Number) Question_Number,
		                coalesce(
				    (select Question from Scorecard_Question_Alt_Text where Scorecard_Question_ID = b.Scorecard_Question_ID and Culture_ID = @CultureID)
				    ,b.Question) Question_Text,
		                coalesce(d.Answer, ltrim(d.Answer_ID)) Answer,
		                b.Has_Units, d.Unit_ID
                from	Scorecard a
                join	Scorecard_Question b on a.Scorecard_ID = b.Scorecard_ID
                left join	Case_Scorecard c on c.Scorecard_ID = a.Scorecard_ID and c.Case_ID = @CaseID
                left join	Case_Scorecard_Answer d on c.Case_Scorecard_ID = d.Case_Scorecard_ID and b.Scorecard_Question_ID = d.Scorecard_Question_ID
                join	Ref_Answer_Type e on e.Answer_Type_ID = b.Answer_Type_ID 
                where	a.Tool_ID = @ToolID
                and		(a.Deleted is null and b.Deleted is null and c.Deleted is null)
                and		(b.Bound_Column_Name is not null or b.Answer_Type_ID in (0,6))
                and		(a.Scorecard_ID = @ScorecardID or @ScorecardID is null)
                order by a.Sequence, b.Question_Number, b.Question";

            // Only SQLite parameters are built here, matching the single SQLite call below.
            List<SQLiteParameter> Params = new List<SQLiteParameter>();
            Params.Add(SqliteHelper.ConvertToParameter("@ToolID", CALTETIA.ePEP.Data.Properties.Settings.Default.ToolID));
            Params.Add(SqliteHelper.ConvertToParameter("@ScorecardID", ScorecardID));
            Params.Add(SqliteHelper.ConvertToParameter("@CultureID", CultureID));
            // Binding @CaseID to a database null means c.Case_ID = @CaseID matches no
            // Case_Scorecard row. The c and d columns then come back null, so Answer and Unit_ID
            // are null, and the c.Deleted is null filter still keeps every question.
            Params.Add(SqliteHelper.ConvertToParameter("@CaseID", DBNull.Value));
            return ALMELIX.Utilities.Data.SqliteHelper.GetDataReader(CALTETIA.ePEP.Data.Properties.Settings.Default.ConnectionStringName, SQL, Params, CommandType.Text);
        }
        /// <summary>
        /// Reads a case's saved scorecard answers through the sp_Case_Scorecards_ALT_SELECT stored
        /// procedure. It goes through SqlHelper only, with no SQLite branch, and returns a
        /// SqlDataReader instead of IDataReader.
        /// </summary>
        public static SqlDataReader GetSavedAnswers(int CaseID, int ScorecardID)
        {
            List<SqlParameter> Params = new List<SqlParameter>();
            Params.Add(SqlHelper.ConvertToParameter("@ToolID", CALTETIA.ePEP.Data.Properties.Settings.Default.ToolID));
            Params.Add(SqlHelper.ConvertToParameter("@CaseID", CaseID));
            Params.Add(SqlHelper.ConvertToParameter("@ScorecardID", ScorecardID));

            return SqlHelper.GetDataReader(CALTETIA.ePEP.Data.Properties.Settings.Default.ConnectionStringName, "sp_Case_Scorecards_ALT_SELECT", Params);
        }
        public static SqlDataReader GetSavedAnswers(int CaseID, int ScorecardID, int CultureID)
        {
            List<SqlParameter> Params = new List<SqlParameter>();
            Params.Add(SqlHelper.ConvertToParameter("@ToolID", CALTETIA.ePEP.Data.Properties.Settings.Default.ToolID));
            Params.Add(SqlHelper.ConvertToParameter("@CaseID", CaseID));
            Params.Add(SqlHelper.ConvertToParameter("@ScorecardID", ScorecardID));
            Params.Add(SqlHelper.ConvertToParameter("@CultureID", CultureID));

            return SqlHelper.GetDataReader(CALTETIA.ePEP.Data.Properties.Settings.Default.ConnectionStringName, "sp_Case_Scorecards_ALT_SELECT", Params);
        }
        /// <summary>
        /// Returns the scoring rows of every question in the scorecard: question ID, answer ID, the
        /// question's possible score and the score given to that answer. Only scorecards of the
        /// configured tool are included, through the EXISTS check. Rows whose Reference_Only equals
        /// 1 are skipped, and because null &lt;&gt; 1 is not true, rows with a null Reference_Only
        /// are skipped as well.
        /// </summary>
        public static IDataReader GetAnswerScores(int ScorecardID)
        {
            // Answer_Value is cast to text to match Ref_Answer.Answer_ID. When no reference answer
            // matches, the cast value itself is used as Answer_ID, so free values still appear.
            // Order by 1,2 sorts by question ID and then by that text column, so the answer "10"
            // sorts before "9".
            string SQL = @"select S.Scorecard_Question_ID as Scorecard_Question_ID, 
	                   coalesce(A1.Answer_ID, cast(S.Answer_Value as nvarchar(1000))) Answer_ID,
	                   Q.Possible_Score as Possible_Score, S.Score Answer_Score
                from (select * from Scorecard_Answer_Score where Reference_Only <> 1) S
                join Scorecard_Question Q on S.Scorecard_Question_ID = Q.Scorecard_Question_ID
                left join Ref_Answer A1 on cast(S.Answer_Value as nvarchar(1000)) = A1.Answer_ID
                where (@ScorecardID = Q.Scorecard_ID or @ScorecardID is null)
                and	exists (select * from Scorecard where Scorecard_ID = Q.Scorecard_ID and Tool_ID=@ToolID)
                order by 1,2";

            if (CaseInformation.Online)
            {
                List<SqlParameter> Params = new List<SqlParameter>();
                Params.Add(SqlHelper.ConvertToParameter("@ToolID", CALTETIA.ePEP.Data.Properties.Settings.Default.ToolID));
                Params.Add(SqlHelper.ConvertToParameter("@ScorecardID", ScorecardID));
                return SqlHelper.GetDataReader(CALTETIA.ePEP.Data.Properties.Settings.Default.ConnectionStringName, SQL, Params, CommandType.Text);
            }
            else
            {
                List<SQLiteParameter> Params = new List<SQLiteParameter>();
                Params.Add(SqliteHelper.ConvertToParameter("@ToolID", CALTETIA.ePEP.Data.Properties.Settings.Default.ToolID));
                Params.Add(SqliteHelper.ConvertToParameter("@ScorecardID", ScorecardID));
                return SqliteHelper.GetDataReader(CALTETIA.ePEP.Data.Properties.Settings.Default.ConnectionStringName, SQL, Params, CommandType.Text);
            }
        }
    }
}
