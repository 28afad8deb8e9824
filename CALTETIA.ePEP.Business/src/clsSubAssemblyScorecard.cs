/*
 * Builds weighted opportunity scorecards and scores a user's answers as a percentage of the
 * highest possible score. The questions, possible answers and answer weights all come from the
 * database through the Scorecard data class. The abstract ScoreCard holds the shared Questions
 * list and the answer helpers. ProcessHeatingScoreCard and PumpsScoreCard each fill that list in
 * InitQuestions, called from their constructor, and each applies its own rules in CalculateScore.
 * Answers can be loaded from saved database rows or from XML, and ConvertToXml writes them back in
 * the comma-joined form LoadFromXml reads; GetNextSteps turns a score into a table of recommended
 * actions for the scorecard ID.
 */
using System;
using System.Web;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

using ALMELIX.Utilities.Data;
using ALMELIX.Utilities.Business;
using ALMELIX.Utilities.Models;

using CALTETIA.ePEP.Data;
using System.Xml.Linq;
using System.Resources;

namespace CALTETIA.ePEP.Business
{
    /// <summary>
    /// Subclasses must populate Questions before any answer helper here is used, because those
    /// helpers read Questions directly; both subclasses do this in their constructor through
    /// InitQuestions.
    /// </summary>
    public abstract class ScoreCard
    {
        #region Public Abstract Methods
        /// <summary>
        /// Builds the Questions list with possible answers and weights; each subclass calls it once
        /// from its constructor.
        /// </summary>
        protected abstract void InitQuestions();
        /// <summary>
        /// Fills answers from the rows saved for the given case; a question with no saved row keeps
        /// whatever answer it already had.
        /// </summary>
        public abstract void LoadFromServer(int CaseID);
        public abstract string ConvertToXml();
        public abstract DataTable GetNextSteps();
        public abstract DataTable GetNextSteps(int OpportunityScore);
        /// <summary>
        /// Returns the score as a percentage of MaxScore, and 0 when MaxScore is 0.
        /// </summary>
        public abstract double CalculateScore();
        #endregion

        #region Protected methods
        /// <summary>
        /// Reads the recommended actions for this scorecard's ID and the given score into a
        /// DataTable. The three columns are declared before loading, so callers get the same schema
        /// even when no rows come back.
        /// </summary>
        protected DataTable GetActions(double Score)
        {
            IDataReader reader = Scorecard.GetActions(this.ID, Score);

            DataTable recActions = new DataTable();

            recActions.Columns.Add("Action_ID");
            recActions.Columns.Add("Action_Category");
            recActions.Columns.Add("Action_Description");

            try
            {
                recActions.Load(reader);
            }
            catch (Exception)
            {

            }
            finally
            {
                // Closing in finally releases the reader whether or not Load succeeded.
                reader.Close();
            }

            return recActions;
        }
        #endregion

        #region Public Properties
        public int ID { get; set; }
        public List<Question> Questions { get; set; }

        /// <summary>
        /// Maximum raw score is the sum of every question's TotalWeight; for example, questions
        /// weighted 20, 30 and 50 give 100. An unset or empty list gives 0, which CalculateScore
        /// turns into a score of 0 instead of dividing by zero.
        /// </summary>
        public double MaxScore
        {
            get 
            {
                if (Questions == null) return 0;
                if (Questions.Count == 0) return 0;

                return Questions.Sum(q => q.TotalWeight);
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the stored answer object: a List&lt;string&gt; for CheckBoxList questions,
        /// otherwise the raw value from the database, XML or caller. An unknown ID throws
        /// IndexOutOfRangeException, so callers can tell "no such question" from "unanswered".
        /// </summary>
        public object GetAnswerForQuestion(int QuestionID)
        {
            Question matchingQuestion = Questions.Find(q => q.ID.Equals(QuestionID));
            if (matchingQuestion != null) return matchingQuestion.Answer;
            throw new IndexOutOfRangeException(string.Format("An object of type Question was not found with ID \"{0}\"", QuestionID));
        }

        /// <summary>
        /// Stores the answer object unchanged, so CheckBoxList answers must be passed as
        /// List&lt;string&gt;; HasAnswerForQuestion, ConvertToXml and CalculateScore cast them with
        /// "as List&lt;string&gt;".
        /// </summary>
        public void SetAnswerForQuestion(int QuestionID, object Answer)
        {
            Question matchingQuestion = Questions.Find(q => q.ID.Equals(QuestionID));
            if (matchingQuestion != null)
            {
                matchingQuestion.Answer = Answer;
                return;
            }
            throw new IndexOutOfRangeException(string.Format("An object of type Question was not found with ID \"{0}\"", QuestionID));
        }

        /// <summary>
        /// Decides whether a question counts as answered; unlike the getter and setter, an unknown
        /// ID returns false here instead of throwing.
        /// </summary>
        public bool HasAnswerForQuestion(int QuestionID)
        {
            Question matchingQuestion = Questions.Find(q => q.ID.Equals(QuestionID));

            if (matchingQuestion != null)
            {
                switch (matchingQuestion.Type)
                {
                    case Question.AnswerType.CheckBoxList:
                        // Convert.ToString of a null answer is an empty string, so this step
                        // filters out null before the cast. A non-null list converts to its type
                        // name and passes, leaving the Count check to reject an empty selection.
                        if (!string.IsNullOrEmpty(Convert.ToString(matchingQuestion.Answer)))
                        {
                            List<string> answers = matchingQuestion.Answer as List<string>;
                            return (answers.Count > 0);
                        }
                        return false;
                    default:
                        // Any other answer counts when its string form is non-empty, so null and
                        // "" are unanswered while "0" or "No" count as answered.
                        return !string.IsNullOrEmpty(Convert.ToString(matchingQuestion.Answer));
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true as soon as one question is answered, and false for an empty list.
        /// </summary>
        public bool HasAnswers()
        {
            foreach (Question q in Questions)
            {
                if (this.HasAnswerForQuestion(q.ID)) return true;
            }

            return false;
        }

        /// <summary>
        /// Gives the share of questions answered on a 0–100 scale; for example, 3 answered out of
        /// 12 gives 25. Heading and untyped questions are included in the count, and an empty list
        /// returns 0 rather than dividing by zero.
        /// </summary>
        public double PercentComplete()
        {
            if (Questions.Count > 0)
            {
                return ((double)(Questions.Count(q => this.HasAnswerForQuestion(q.ID))) / (double)Questions.Count) * 100;
            }

            return 0;
        }

        /// <summary>
        /// Clears only the answers, keeping the questions, possible answers and weights built by
        /// InitQuestions.
        /// </summary>
        public void ResetAnswers()
        {
            foreach (Question q in Questions)
            {
                q.Answer = null;
            }
        }

        /// <summary>
        /// Applies answers from XML shaped like ConvertToXml output, matching each Question
        /// element's ID attribute to a question by its string form. Elements without an ID
        /// attribute or with an unknown ID are skipped. Questions absent from the XML keep their
        /// current answers, so call ResetAnswers first to replace rather than merge.
        /// </summary>
        public void LoadFromXml(string xml)
        {
            IEnumerable<NodeWrapper> allNodes = XmlHelper.GetNodesFromXml(xml, "Question") as IEnumerable<NodeWrapper>;
            foreach (NodeWrapper node in allNodes)
            {
                XAttribute qIDAttribute = node.Attributes.Find(o => o.Name.LocalName.Equals("ID"));
                if (qIDAttribute != null)
                {
                    Question q = Questions.Find(o => o.ID.ToString().Equals(qIDAttribute.Value));
                    if (q != null)
                    {
                        if (q.Type == Question.AnswerType.CheckBoxList)
                        {
                            string strAnswer = Convert.ToString(node.Value);
                            // Splits the comma-separated selection and drops empty entries, so
                            // "1,,3" becomes two items. An empty value becomes an empty list,
                            // which HasAnswerForQuestion treats as unanswered.
                            List<string> answers = new List<string>(strAnswer.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries));
                            q.Answer = answers;
                        }
                        else
                        {
                            q.Answer = node.Value;
                        }
                    }
                }
            }
        }
        #endregion
    }

    #region Process heating scorecard
    /// <summary>
    /// Scores yes/no, single-select and multi-select answers, with one tagged multi-select question
    /// handled by a fixed rule; numeric and heading questions add nothing to the total.
    /// </summary>
    public class ProcessHeatingScoreCard : ScoreCard
    {
        /// <summary>
        /// Scorecard key used as ID and as the argument to every Scorecard data call, so questions,
        /// saved answers, answer weights and actions all come from the same scorecard.
        /// </summary>
        private const int HeatingID = 16;
        
        #region Constructors
        /// <summary>
        /// Sets ID and then loads the questions, so a new instance is ready to take answers; each
        /// construction queries the database for questions, options and weights.
        /// </summary>
        public ProcessHeatingScoreCard()
        {
            this.ID = ProcessHeatingScoreCard.HeatingID;
            this.InitQuestions();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Saved rows are matched through int.Equals(object), which is true only when Question_ID
        /// comes back boxed as an Int32 with the same value. Rows for unknown questions are
        /// skipped.
        /// </summary>
        public override void LoadFromServer(int CaseID)
        {
            using (SqlDataReader answerReader = Scorecard.GetSavedAnswers(CaseID, CALTETIA.ePEP.Business.ProcessHeatingScoreCard.HeatingID))
            {
                while (answerReader.Read())
                {
                    Question q = Questions.Find(o => (o.ID.Equals(answerReader["Question_ID"])));
                    if (q != null)
                    {
                        // A DBNull answer clears the question, so a saved empty answer overrides
                        // any earlier one.
                        if (Convert.IsDBNull(answerReader["Answer"])) { q.Answer = null; }
                        else
                        {
                            if (q.Type == Question.AnswerType.CheckBoxList)
                            {
                                string strAnswer = Convert.ToString(answerReader["Answer"]);
                                // Multi-select answers are saved as one comma-separated string and
                                // split back into the List<string> the rest of the class expects.
                                q.Answer = new List<string>(strAnswer.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                            }
                            else
                            {
                                // Other answers keep the raw reader value, which
                                // HasAnswerForQuestion and CalculateScore compare through its
                                // string form.
                                q.Answer = answerReader["Answer"];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one Question element per question, including headings and unanswered ones, under
        /// a ProcessHeatingScoreCard root, in the format LoadFromXml reads back.
        /// </summary>
        public override string ConvertToXml()
        {
            List<NodeWrapper> nodes = new List<NodeWrapper>();

            foreach (Question q in this.Questions)
            {
                NodeWrapper node = new NodeWrapper();

                node.Name = "Question";
                node.Attributes = new List<XAttribute>();
                node.Attributes.Add(new XAttribute("ID", q.ID));

                if (q.Type == Question.AnswerType.CheckBoxList)
                {
                    // For an unanswered multi-select, including an empty selection, node.Value is
                    // not assigned.
                    if (this.HasAnswerForQuestion(q.ID))
                    {
                        List<string> answers = q.Answer as List<string>;
                        string[] answersArray = answers.ToArray();
                        // Joins with commas, the separator that LoadFromXml and LoadFromServer
                        // split on.
                        node.Value = string.Join(",", answersArray);
                    }
                }
                else
                {
                    node.Value = q.Answer;
                }

                nodes.Add(node);
            }

            return XmlHelper.GenerateXml("ProcessHeatingScoreCard", nodes.ToArray());
        }

        /// <summary>
        /// Recomputes the score from the current answers, then looks up the matching actions.
        /// </summary>
        public override DataTable GetNextSteps()
        {
            double score = this.CalculateScore();

            return GetActions(score);
        }

        /// <summary>
        /// Uses the caller's score instead of the computed one; the int widens to the double that
        /// GetActions takes.
        /// </summary>
        public override DataTable GetNextSteps(int opportunityScore)
        {
            return GetActions(opportunityScore);
        }

        /// <summary>
        /// Adds option weights for yes/no and single-select answers, a fixed amount for the flue
        /// gas heat recovery question, and capped option weights for other multi-selects. The raw
        /// total is returned as total / MaxScore * 100; for example, 67 against a MaxScore of 200
        /// returns 33.5.
        /// </summary>
        public override double CalculateScore()
        {
            if (this.MaxScore == 0) return 0;

            double total = 0;

            // Copy the list of questions
            Question[] _newQuestions = new Question[this.Questions.Count];

            // The working copy lets the RemoveAll calls below narrow the questions down without
            // changing this.Questions.
            this.Questions.CopyTo(_newQuestions);

            List<Question> newQuestions = new List<Question>(_newQuestions);

            #region Score for single select and yes/no questions
            foreach (Question q in newQuestions.Where(q => q.Type == Question.AnswerType.YesNo || q.Type == Question.AnswerType.RadioButtonList))
            {
                if (this.HasAnswerForQuestion(q.ID))
                {
                    // Matches the answer to a possible answer by string form, ignoring case, and
                    // adds that option's Weight; an answer that matches no option adds nothing.
                    if (q.PossibleAnswers.Exists(a => a.Value.ToString().Equals(q.Answer.ToString(), StringComparison.InvariantCultureIgnoreCase)))
                    {
                        total += q.PossibleAnswers.Find(a => a.Value.ToString().Equals(q.Answer.ToString(), StringComparison.InvariantCultureIgnoreCase)).Weight;
                    }
                }
            }
            #endregion

            #region Score for text questions
            // Drops the questions already scored, so the later passes see only the rest.
            newQuestions.RemoveAll(q => q.Type == Question.AnswerType.YesNo || q.Type == Question.AnswerType.RadioButtonList);

            // This is the section for the one special case that we have in the process heating score card
            string SpecialCase1 = "FlueGasHeatRecoveryTypeID";
            // Recognises the special question by its Tag, which InitQuestions fills from
            // Bound_Column_Name, and only when it is a multi-select.
            if (newQuestions.Exists(q => q.Type == Question.AnswerType.CheckBoxList && q.Tag.Equals(SpecialCase1, StringComparison.InvariantCultureIgnoreCase)))
            {
                Question heatRecoveryQuestion = newQuestions.Find(q => q.Type == Question.AnswerType.CheckBoxList && q.Tag.Equals(SpecialCase1, StringComparison.InvariantCultureIgnoreCase));

                if (this.HasAnswerForQuestion(heatRecoveryQuestion.ID))
                {
                    string requiredA1 = "343";
                    string requiredA2 = "344";
                    string requiredA3 = "345";

                    List<string> answers = heatRecoveryQuestion.Answer as List<string>;

                    // Fixed amounts replace the option weights here. "343" together with "344" or
                    // "345" adds 67. "344" or "345" without "343" adds 25. "343" alone, or any
                    // other selection, adds 0.
                    if (answers.Exists(a => a.Equals(requiredA1, StringComparison.InvariantCultureIgnoreCase))
                        && (answers.Exists(a => a.Equals(requiredA2, StringComparison.InvariantCultureIgnoreCase)) || answers.Exists(a => a.Equals(requiredA3, StringComparison.InvariantCultureIgnoreCase))))
                    {
                        total += 67;
                    }
                    else if (answers.Exists(a => a.Equals(requiredA2, StringComparison.InvariantCultureIgnoreCase)) || answers.Exists(a => a.Equals(requiredA3, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        total += 25;
                    }
                }

                // Removes the special question so the general multi-select pass below does not
                // score it a second time.
                newQuestions.RemoveAll(q => q.Type == Question.AnswerType.CheckBoxList && q.Tag.Equals(SpecialCase1, StringComparison.InvariantCultureIgnoreCase));
            }

            foreach (Question q in newQuestions.Where(q => q.Type == Question.AnswerType.CheckBoxList))
            {
                if (this.HasAnswerForQuestion(q.ID))
                {
                    List<string> answers = q.Answer as List<string>;

                    // Sums the Weight of each possible answer whose value appears among the
                    // selected strings, compared case-insensitively.
                    IEnumerable<double> results = q.PossibleAnswers.Where(pa => answers.Exists(a => a.Equals(Convert.ToString(pa.Value), StringComparison.InvariantCultureIgnoreCase))).Select(pa => pa.Weight);
                    double subtotal = results.Sum();

                    // Caps the question at its TotalWeight; for example, selections weighing 10
                    // and 15 on a question with TotalWeight 20 add 20, not 25.
                    if (subtotal < q.TotalWeight)
                    {
                        total += subtotal;
                    }
                    else
                    {
                        total += q.TotalWeight;
                    }
                }
            }
            #endregion

            newQuestions = null;

            // MaxScore includes every question's TotalWeight, including types this method does not
            // score, so such weights lower the reachable percentage.
            total = (total / this.MaxScore) * 100;
            
            return total;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Rebuilds Questions from three reads: the question rows for this scorecard, the options
        /// from each question's answer domain, and the answer scores that set each option's Weight.
        /// The finished list is then sorted for display.
        /// </summary>
        protected override void InitQuestions()
        {
            this.Questions = new List<Question>();

            using (IDataReader reader = Scorecard.GetScorecardQuestions(ProcessHeatingScoreCard.HeatingID))
            {
                while (reader.Read())
                {
                    Question.AnswerType qType = Question.AnswerType.None;
                    // Maps the database answer-type text to a UI type; any other text leaves the
                    // type as None, and such a question is still added but gets no options.
                    switch (Convert.ToString(reader["Answer_Type"]))
                    {
                        case "Multi Select":
                            qType = Question.AnswerType.CheckBoxList;
                            break;
                        case "Single Select":
                            qType = Question.AnswerType.RadioButtonList;
                            break;
                        case "Yes/No":
                            qType = Question.AnswerType.YesNo;
                            break;
                        case "Numeric":
                            qType = Question.AnswerType.Text;
                            break;
                        case "Heading":
                            qType = Question.AnswerType.Header;
                            break;
                    }

                    Question q = new Question(Convert.ToInt32(reader["Question_ID"]));

                    // Set the question type
                    q.Type = qType;
                    q.QuestionText = Convert.ToString(reader["Question_Text"]);
                    q.Tag = Convert.ToString(reader["Bound_Column_Name"]);

                    double? displayOrder = ALMELIX.Utilities.Business.Util.GetValueOrNull<double>(reader["Question_Number"]);
                    // A missing Question_Number leaves DisplayOrder at the value the Question
                    // constructor gave it.
                    if (displayOrder.HasValue) q.DisplayOrder = (double)displayOrder;

                    double? tempWeight = ALMELIX.Utilities.Business.Util.GetValueOrNull<double>(reader["Possible_Score"]);
                    // A missing Possible_Score gives TotalWeight 0, so the question adds nothing
                    // to MaxScore.
                    q.TotalWeight = tempWeight.HasValue ? tempWeight.Value : 0;

                    if (q.Type != Question.AnswerType.None)
                    {
                        if (q.Type == Question.AnswerType.YesNo)
                        {
                            // Yes/No options are built here, with their texts taken from the
                            // EPEP_Scorecards resources, instead of being read from an answer
                            // domain.
                            q.PossibleAnswers.Add(new Answer(ALMELIX.Utilities.Business.Util.Resource("EPEP_Scorecards", "OptionYes").ToString(), 1, 0));
                            q.PossibleAnswers.Add(new Answer(ALMELIX.Utilities.Business.Util.Resource("EPEP_Scorecards", "OptionNo").ToString(), 0, 0));
                        }
                        else if (q.Type == Question.AnswerType.Header)
                        {
                            // Heading rows move their text into TitleText and blank QuestionText,
                            // so the sort below sees an empty string for them.
                            q.TitleText = q.QuestionText;
                            q.QuestionText = string.Empty;
                        }
                        else
                        {
                            // Every other typed question, numeric ones included, loads its options
                            // from the answer domain named in its row, using AnswerID as each
                            // option's value.
                            using (IDataReader answerReader = Scorecard.GetPossibleAnswers(Convert.ToString(reader["Answer_Domain"])))
                            {
                                while (answerReader.Read())
                                {
                                    q.PossibleAnswers.Add(new Answer(Convert.ToString(answerReader["AnswerText"]), answerReader["AnswerID"]));
                                }
                            }
                        }
                    }

                    this.Questions.Add(q);
                }
            }

            // Applies the per-answer weights; rows with a null score, an unknown question or an
            // answer not among that question's options are ignored.
            using (IDataReader score = Scorecard.GetAnswerScores(ProcessHeatingScoreCard.HeatingID))
            {
                while (score.Read())
                {
                    int tempQuestionID = Convert.ToInt32(score["Scorecard_Question_ID"]);
                    int tempAnswerValue = Convert.ToInt32(score["Answer_ID"]);

                    double? tempAnswerScore = ALMELIX.Utilities.Business.Util.GetValueOrNull<double>(score["Answer_Score"]);
                    if (tempAnswerScore.HasValue)
                    {
                        if (this.Questions.Exists(q => q.ID == tempQuestionID))
                        {
                            Question tempQuestion = this.Questions.First(q => q.ID == tempQuestionID);
                            // Options are matched by converting their value to an int, so every
                            // option value must be convertible to an int.
                            if (tempQuestion.PossibleAnswers.Exists(a => Convert.ToInt32(a.Value) == tempAnswerValue))
                            {
                                tempQuestion.PossibleAnswers.First(a => Convert.ToInt32(a.Value) == tempAnswerValue).Weight = (double)tempAnswerScore;
                            }
                        }
                    }
                }
            }

            // Orders by DisplayOrder, then by QuestionText when orders are equal; for example, 2.1
            // comes before 2.5, and two items at 3 appear in alphabetical order of their text.
            this.Questions.Sort(
                delegate(Question q1, Question q2)
                {
                    if (q1.DisplayOrder.CompareTo(q2.DisplayOrder) == 0)
                    {
                        // When the first text is null, the comparison falls through to
                        // DisplayOrder, which is equal here, so the pair compares as 0.
                        if (q1.QuestionText != null) return q1.QuestionText.CompareTo(q2.QuestionText);
                    }
                    return q1.DisplayOrder.CompareTo(q2.DisplayOrder);
                }
            );
        }
        #endregion
    }
    #endregion

    #region Pumps opportunity scorecard
    /// <summary>
    /// Scores numeric answers as a share of their TotalWeight and yes/no answers by option weight;
    /// single-select, multi-select and heading questions add nothing to the total.
    /// </summary>
    public class PumpsScoreCard : ScoreCard
    {
        /// <summary>
        /// Scorecard key for ID and for every Scorecard data call, so all data comes from this one
        /// scorecard.
        /// </summary>
        private const int PumpID = 17;

        #region Constructors
        public PumpsScoreCard()
        {
            // ID is set before InitQuestions, so GetActions has the right key as soon as the
            // instance exists.
            this.ID = PumpsScoreCard.PumpID;
            this.InitQuestions();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Uses the same matching and conversion rules as the heating scorecard, applied to the
        /// answers saved under PumpID.
        /// </summary>
        public override void LoadFromServer(int CaseID)
        {
            using (SqlDataReader answerReader = Scorecard.GetSavedAnswers(CaseID, PumpsScoreCard.PumpID))
            {
                while (answerReader.Read())
                {
                    Question q = Questions.Find(o => (o.ID.Equals(answerReader["Question_ID"])));
                    if (q != null)
                    {
                        if (Convert.IsDBNull(answerReader["Answer"])) { q.Answer = null; }
                        else
                        {
                            if (q.Type == Question.AnswerType.CheckBoxList)
                            {
                                string strAnswer = Convert.ToString(answerReader["Answer"]);
                                q.Answer = new List<string>(strAnswer.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                            }
                            else
                            {
                                q.Answer = answerReader["Answer"];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same element layout as the heating scorecard, under a PumpsScoreCard root, so
        /// LoadFromXml can read it back.
        /// </summary>
        public override string ConvertToXml()
        {
            List<NodeWrapper> nodes = new List<NodeWrapper>();

            foreach (Question q in this.Questions)
            {
                NodeWrapper node = new NodeWrapper();

                node.Name = "Question";
                node.Attributes = new List<XAttribute>();
                node.Attributes.Add(new XAttribute("ID", q.ID));

                if (q.Type == Question.AnswerType.CheckBoxList)
                {
                    if (this.HasAnswerForQuestion(q.ID))
                    {
                        List<string> answers = q.Answer as List<string>;
                        string[] answersArray = answers.ToArray();
                        node.Value = string.Join(",", answersArray);
                    }
                }
                else
                {
                    node.Value = q.Answer;
                }

                nodes.Add(node);
            }

            return XmlHelper.GenerateXml("PumpsScoreCard", nodes.ToArray());
        }

        public override DataTable GetNextSteps()
        {
            // Recomputes the score from the current answers before looking up actions.
            double score = this.CalculateScore();

            return GetActions(score);
        }

        public override DataTable GetNextSteps(int opportunityScore)
        {
            return GetActions(opportunityScore);
        }

        /// <summary>
        /// Adds a share of TotalWeight for each numeric answer and the option weight for each
        /// yes/no answer, then returns the total as a percentage of MaxScore. For example, 10 from
        /// a numeric answer plus a yes/no weight of 5 against a MaxScore of 60 returns 25.
        /// </summary>
        public override double CalculateScore()
        {
            if (this.MaxScore == 0) return 0;

            double total = 0;

            // Copy the list of questions
            Question[] _newQuestions = new Question[this.Questions.Count];

            // Copies the list so RemoveAll below leaves this.Questions intact.
            this.Questions.CopyTo(_newQuestions);

            List<Question> newQuestions = new List<Question>(_newQuestions);

            #region Score for text questions
            foreach (Question q in newQuestions.Where(q => q.Type == Question.AnswerType.Text))
            {
                if (this.HasAnswerForQuestion(q.ID))
                {
                    string strVal = Convert.ToString(q.Answer);
                    double numVal = 0;

                    // Parses with the current culture, and a value that does not parse adds
                    // nothing. The number is read as a percentage of the question's weight: an
                    // answer of 50 on a question with TotalWeight 20 adds 10. Values above 100 or
                    // below 0 are used as they are.
                    if (double.TryParse(strVal, out numVal))
                    {
                        total += numVal * q.TotalWeight / 100;
                    }
                }
            }
            #endregion

            #region Score for single select and yes/no questions
            // Once numeric questions are removed, only yes/no questions are scored; single-select
            // and multi-select questions stay in the copy but are never counted.
            newQuestions.RemoveAll(q => q.Type == Question.AnswerType.Text);

            foreach (Question q in newQuestions.Where(q => q.Type == Question.AnswerType.YesNo))
            {
                if (this.HasAnswerForQuestion(q.ID))
                {
                    // Matches the answer to an option by string form, ignoring case, exactly as in
                    // the heating scorecard.
                    if (q.PossibleAnswers.Exists(a => a.Value.ToString().Equals(q.Answer.ToString(), StringComparison.InvariantCultureIgnoreCase)))
                    {
                        total += q.PossibleAnswers.Find(a => a.Value.ToString().Equals(q.Answer.ToString(), StringComparison.InvariantCultureIgnoreCase)).Weight;
                    }
                }
            }
            #endregion

            newQuestions = null;

            // Divides by MaxScore, which CalculateScore has already checked is not 0.
            total = (total / this.MaxScore) * 100;

            return total;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Loads questions, options and answer weights the same way as the heating scorecard, but
        /// for PumpID.
        /// </summary>
        protected override void InitQuestions()
        {
            this.Questions = new List<Question>();

            using (IDataReader reader = Scorecard.GetScorecardQuestions(PumpsScoreCard.PumpID))
            {
                while (reader.Read())
                {
                    Question.AnswerType qType = Question.AnswerType.None;
                    switch (Convert.ToString(reader["Answer_Type"]))
                    {
                        case "Multi Select":
                            qType = Question.AnswerType.CheckBoxList;
                            break;
                        case "Single Select":
                            qType = Question.AnswerType.RadioButtonList;
                            break;
                        case "Yes/No":
                            qType = Question.AnswerType.YesNo;
                            break;
                        case "Numeric":
                            qType = Question.AnswerType.Text;
                            break;
                        case "Heading":
                            qType = Question.AnswerType.Header;
                            break;
                    }

                    Question q = new Question(Convert.ToInt32(reader["Question_ID"]));

                    // Set the question type
                    q.Type = qType;
                    q.QuestionText = Convert.ToString(reader["Question_Text"]);
                    q.Tag = Convert.ToString(reader["Bound_Column_Name"]);

                    double? displayOrder = ALMELIX.Utilities.Business.Util.GetValueOrNull<double>(reader["Question_Number"]);
                    if (displayOrder.HasValue) q.DisplayOrder = (double)displayOrder;

                    double? tempWeight = ALMELIX.Utilities.Business.Util.GetValueOrNull<double>(reader["Possible_Score"]);
                    q.TotalWeight = tempWeight.HasValue ? tempWeight.Value : 0;

                    if (q.Type != Question.AnswerType.None)
                    {
                        if (q.Type == Question.AnswerType.YesNo)
                        {
                            q.PossibleAnswers.Add(new Answer(ALMELIX.Utilities.Business.Util.Resource("EPEP_Scorecards", "OptionYes").ToString(), 1, 0));
                            q.PossibleAnswers.Add(new Answer(ALMELIX.Utilities.Business.Util.Resource("EPEP_Scorecards", "OptionNo").ToString(), 0, 0));
                        }
                        else if (q.Type == Question.AnswerType.Header)
                        {
                            q.TitleText = q.QuestionText;
                            q.QuestionText = string.Empty;
                        }
                        else
                        {
                            using (IDataReader answerReader = Scorecard.GetPossibleAnswers(Convert.ToString(reader["Answer_Domain"])))
                            {
                                while (answerReader.Read())
                                {
                                    q.PossibleAnswers.Add(new Answer(Convert.ToString(answerReader["AnswerText"]), answerReader["AnswerID"]));
                                }
                            }
                        }
                    }

                    this.Questions.Add(q);
                }
            }

            // Sets option weights from the scores saved for this scorecard; unmatched rows are
            // ignored.
            using (IDataReader score = Scorecard.GetAnswerScores(PumpsScoreCard.PumpID))
            {
                while (score.Read())
                {
                    int tempQuestionID = Convert.ToInt32(score["Scorecard_Question_ID"]);
                    int tempAnswerValue = Convert.ToInt32(score["Answer_ID"]);

                    double? tempAnswerScore = ALMELIX.Utilities.Business.Util.GetValueOrNull<double>(score["Answer_Score"]);
                    if (tempAnswerScore.HasValue)
                    {
                        if (this.Questions.Exists(q => q.ID == tempQuestionID))
                        {
                            Question tempQuestion = this.Questions.First(q => q.ID == tempQuestionID);
                            if (tempQuestion.PossibleAnswers.Exists(a => Convert.ToInt32(a.Value) == tempAnswerValue))
                            {
                                tempQuestion.PossibleAnswers.First(a => Convert.ToInt32(a.Value) == tempAnswerValue).Weight = (double)tempAnswerScore;
                            }
                        }
                    }
                }
            }

            // Sorts by DisplayOrder, then by QuestionText for ties, so the list order matches the
            // display order.
            this.Questions.Sort(
                delegate(Question q1, Question q2)
                {
                    if (q1.DisplayOrder.CompareTo(q2.DisplayOrder) == 0)
                    {
                        if (q1.QuestionText != null) return q1.QuestionText.CompareTo(q2.QuestionText);
                    }
                    return q1.DisplayOrder.CompareTo(q2.DisplayOrder);
                }
            );
        }
        #endregion
    }
    #endregion
}
