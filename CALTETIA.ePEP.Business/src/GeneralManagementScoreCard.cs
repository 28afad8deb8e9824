/*
 * Builds the general management scorecard, number 13, from the database, loads a case's saved
 * answers into it, turns those answers into XML and scores them as a percentage that picks the
 * next-step actions. The constructor runs InitQuestions, which reads the questions, their possible
 * answers and the per-answer scores into the shared Questions list, then sorts that list.
 * LoadFromServer and ConvertToXml both work on that list afterwards, so questions must be loaded
 * first. Check-box answers are held as a List<string> in memory but stored and written as
 * comma-separated text. CalculateScore sums answer weights and divides by MaxScore, and
 * GetNextSteps passes the result to GetActions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CALTETIA.ePEP.Data;
using ALMELIX.Utilities.Business;
using ALMELIX.Utilities.Data;
using ALMELIX.Utilities.Models;

namespace CALTETIA.ePEP.Business
{
    public class GeneralManagementScoreCard : ScoreCard
    {
        /// <summary>
        /// Used both as this scorecard's ID and as the key for every Scorecard data call below.
        /// </summary>
        private const int GMID = 13;

        #region ScoreCard Members

        public GeneralManagementScoreCard()
        {
            this.ID = GMID;
            // Questions must exist before LoadFromServer runs, because that method only fills in
            // questions already in the list.
            InitQuestions();
        }

        public override void LoadFromServer(int CaseID)
        {
            Question result;
            // Each row carries a Question_ID and an Answer; matching uses int.Equals(object),
            // which only succeeds when the column value is a boxed Int32.
            using (System.Data.SqlClient.SqlDataReader answerReader = Scorecard.GetSavedAnswers(CaseID, GMID))
            {
                while (answerReader.Read())
                {
                    //Finding the question that matches the returned record
                    result = Questions.Find(q => q.ID.Equals(answerReader["Question_ID"]));

                    // A saved row whose question is not in the loaded list is ignored.
                    if (result != null)
                    {
                        if (Convert.IsDBNull(answerReader["Answer"]))
                        {
                            result.Answer = null;
                        }
                        else if (result.Type == Question.AnswerType.CheckBoxList)
                        {
                            string savedAnswer = Convert.ToString(answerReader["Answer"]);
                            // Reverses the join in ConvertToXml: "a,b,,c" becomes ["a","b","c"],
                            // and an empty string becomes an empty list.
                            result.Answer = new List<string>(savedAnswer.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                        }
                        else
                        {
                            // Every other type keeps the raw database value, which CalculateScore
                            // later compares as a string.
                            result.Answer = answerReader["Answer"];
                        }
                    }
                }
            }
        }

        public override string ConvertToXml()
        {
            List<NodeWrapper> Nodes = new List<NodeWrapper>();

            //This converts all the questions 
            foreach (Question q in this.Questions)
            {
                NodeWrapper n = new NodeWrapper();
                n.Name = "Question";
                n.Attributes = new List<System.Xml.Linq.XAttribute>();
                n.Attributes.Add(new System.Xml.Linq.XAttribute("ID", q.ID));

                //The check boxes return a List<string>, convert it to a string
                if (q.Type == Question.AnswerType.CheckBoxList)
                {
                    // An unanswered check-box question leaves n.Value unset, so its node still
                    // carries the ID attribute.
                    if (HasAnswerForQuestion(q.ID))
                    {
                        List<string> answerValue = q.Answer as List<string>;
                        string[] answersArray = answerValue.ToArray();

                        // ["a","b"] becomes "a,b", the form LoadFromServer splits back apart.
                        n.Value = string.Join(",", answersArray);
                    }
                }
                else
                {
                    n.Value = q.Answer;
                }

                Nodes.Add(n);
            }

            return XmlHelper.GenerateXml("GeneralManagementScoreCard", Nodes.ToArray());
        }

        public override DataTable GetNextSteps()
        {
            //Performing a quick calculation to come up with a the ratio
            double OppScore = CalculateScore();

            //Giving the opportunity score to the get actions action
            return GetActions(OppScore);
        }

        /// <summary>
        /// Skips CalculateScore and uses the caller's score as given.
        /// </summary>
        public override DataTable GetNextSteps(int OpportunityScore)
        {
            //Overload to set the score manually
            return GetActions(OpportunityScore);
        }

        /// <summary>
        /// Calculates the score based on the questions and the answers
        /// </summary>
        public override double CalculateScore()
        {
            // Guards the division by MaxScore in the final step.
            if (this.MaxScore == 0)
                return 0;

            double sum = 0;
            // The work is done on a copy so that the RemoveAll below leaves this.Questions
            // untouched.
            Question[] questionArray = new Question[this.Questions.Count];
            this.Questions.CopyTo(questionArray);
            List<Question> listCopy = new List<Question>(questionArray);

            //Finding out our score for the YesNo and RadioButtonList questions
            foreach (Question question in listCopy.Where(q => q.Type == Question.AnswerType.YesNo || q.Type == Question.AnswerType.RadioButtonList))
            {
                // An answer counts only if its text matches a possible answer's Value, ignoring
                // case; for Yes/No that Value is 1 or 0, so a stored "1" matches Yes.
                if (HasAnswerForQuestion(question.ID) && question.PossibleAnswers.Exists(a => a.Value.ToString().Equals(question.Answer.ToString(), StringComparison.InvariantCultureIgnoreCase)))
                {
                    sum += question.PossibleAnswers.Find(a => a.Value.ToString().Equals(question.Answer.ToString(), StringComparison.InvariantCultureIgnoreCase)).Weight;
                }
            }

            //Removing the ones that we just factored into our score (incase multiple instances of these questions exist), we can splice them out or remove them once counted
            listCopy.RemoveAll(q => q.Type == Question.AnswerType.YesNo || q.Type == Question.AnswerType.RadioButtonList);

            //Calculating score for checkboxes
            foreach (Question question in listCopy.Where(q => q.Type == Question.AnswerType.CheckBoxList))
            {
                if (HasAnswerForQuestion(question.ID))
                {
                    List<string> answers = question.Answer as List<string>;
                    // Adds the weights of every possible answer whose Value appears among the
                    // ticked entries.
                    var subSum = question.PossibleAnswers.Where(pa => answers.Exists(a => a.Equals(Convert.ToString(pa.Value), StringComparison.InvariantCultureIgnoreCase))).Select(pa => pa.Weight);

                    double subSumValue = subSum.Sum();
                    // The sum is capped at TotalWeight: ticks weighing 3 and 4 on a question with
                    // TotalWeight 5 add 5, not 7.
                    if (subSumValue < question.TotalWeight)
                    {
                        sum += subSumValue;
                    }
                    else
                    {
                        sum += question.TotalWeight;
                    }
                }
            }

            listCopy = null;
            // Text, Header and None questions add nothing. With a sum of 12 and a MaxScore of 40,
            // the result is 30.
            sum = (sum / MaxScore) * 100;

            return sum;
        }

        protected override void InitQuestions()
        {
            this.Questions = new List<Question>();
            using (System.Data.IDataReader QuestionReader = Scorecard.GetScorecardQuestions(GMID))
            {
                while (QuestionReader.Read())
                {
                    Question.AnswerType answerType;
                    // Database answer types map onto the display types; "Numeric" becomes Text,
                    // and any unknown label becomes None, which gets no possible answers but is
                    // still added.
                    switch (Convert.ToString(QuestionReader["Answer_Type"]))
                    {
                        case "Multi Select":
                            answerType = Question.AnswerType.CheckBoxList;
                            break;

                        case "Single Select":
                            answerType = Question.AnswerType.RadioButtonList;
                            break;

                        case "Yes/No":
                            answerType = Question.AnswerType.YesNo;
                            break;

                        case "Numeric":
                            answerType = Question.AnswerType.Text;
                            break;

                        case "Heading":
                            answerType = Question.AnswerType.Header;
                            break;

                        default:
                            answerType = Question.AnswerType.None;
                            break;
                    }

                    Question q = new Question(Convert.ToInt32(QuestionReader["Question_ID"]));
                    q.Type = answerType;
                    q.QuestionText = Convert.ToString(QuestionReader["Question_Text"]);
                    q.Tag = Convert.ToString(QuestionReader["Bound_Column_Name"]);

                    // A missing Question_Number leaves the constructor's DisplayOrder of 0.
                    double? displayOrder = Util.GetValueOrNull<double>(QuestionReader["Question_Number"]);

                    if (displayOrder != null)
                        q.DisplayOrder = displayOrder.Value;

                    double? totalWeight = Util.GetValueOrNull<double>(QuestionReader["Possible_Score"]);
                    // A null Possible_Score becomes 0, which caps every check-box sum for that
                    // question at 0.
                    q.TotalWeight = totalWeight != null ? totalWeight.Value : 0;

                    if (q.Type != Question.AnswerType.None)
                    {
                        //yes/no questions logic
                        if (q.Type == Question.AnswerType.YesNo)
                        {
                            // Yes gets Value 1 and No gets Value 0, both with weight 0 until the
                            // score pass below matches answer IDs 1 and 0.
                            q.PossibleAnswers.Add(new Answer(Util.Resource("EPEP_Scorecards", "OptionYes").ToString(), 1, 0));
                            q.PossibleAnswers.Add(new Answer(Util.Resource("EPEP_Scorecards", "OptionNo").ToString(), 0, 0));
                        }
                        else if (q.Type == Question.AnswerType.Header)
                        {
                            // Header text moves into TitleText, leaving QuestionText empty.
                            q.TitleText = q.QuestionText;
                            q.QuestionText = string.Empty;
                        }
                        else //check boxes and radio button lists logic
                        {
                            // Possible answers come from the question's Answer_Domain, and each
                            // keeps its AnswerID as its Value.
                            using (System.Data.IDataReader answerReader = Scorecard.GetPossibleAnswers(Convert.ToString(QuestionReader["Answer_Domain"])))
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


            // A second pass sets answer weights. Rows with a null score, an unknown question or an
            // unmatched answer ID are skipped.
            IDataReader reader = Scorecard.GetAnswerScores(GMID);
            try
            {
                while (reader.Read())
                {
                    int tempQuestionID = Convert.ToInt32(reader["Scorecard_Question_ID"]);
                    int tempAnswerValue = Convert.ToInt32(reader["Answer_ID"]);
                    double? score = Util.GetValueOrNull<double>(reader["Answer_Score"]);
                    if (score != null)
                    {
                        if (this.Questions.Exists(q => q.ID == tempQuestionID))
                        {
                            Question tempQuestion = Questions.First(q => q.ID == tempQuestionID);
                            if (tempQuestion.PossibleAnswers.Exists(a => Convert.ToInt32(a.Value) == tempAnswerValue))
                            {
                                // Only the first possible answer whose Value converts to the
                                // Answer_ID receives the score.
                                tempQuestion.PossibleAnswers.First(a => Convert.ToInt32(a.Value) == tempAnswerValue).Weight = score.Value;
                            }
                        }
                    }
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Dispose();
                }
            }
            //Sort the list by DisplayOrder
            Questions.Sort(delegate(Question q1, Question q2)
            {
                // Equal DisplayOrder values fall back to QuestionText order. For two questions at
                // 2.0, "Alpha" sorts before "Budget", and an empty header text sorts before both.
                if (q1.DisplayOrder.CompareTo(q2.DisplayOrder) == 0 && q1.QuestionText != null)
                {
                    return q1.QuestionText.CompareTo(q2.QuestionText);
                }
                else
                {
                    return q1.DisplayOrder.CompareTo(q2.DisplayOrder);
                }
            });
        }

        #endregion
    }
}
