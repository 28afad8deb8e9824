/*
 * Builds the compressed-air questionnaire for scorecard 14 from the data layer, restores a case's
 * saved answers, writes the answers out as XML, and turns them into a percentage score that
 * selects next-step actions. The constructor fills Questions through InitQuestions, which reads
 * question definitions, each question's possible answers and then per-answer weights, and finally
 * sorts the list for display. LoadFromServer only sets answers on questions already in that list,
 * so it relies on the constructor having run. CalculateScore adds matched weights for yes/no and
 * single-select questions, a special all-or-nothing multi-select rule, and capped multi-select
 * sums, then divides by MaxScore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALTETIA.ePEP.Data;
using System.Data;
using ALMELIX.Utilities;
using ALMELIX.Utilities.Data;
using ALMELIX.Utilities.Business;
using ALMELIX.Utilities.Models;

namespace CALTETIA.ePEP.Business
{
    public class CompressedAirScoreCard : ScoreCard
    {
        /// <summary>
        /// Scorecard ID passed to every data-layer query here and assigned to the base ID.
        /// </summary>
        private const int AirID = 14;

        public CompressedAirScoreCard()
            : base()
        {
            ID = AirID;
            InitQuestions();
        }

        #region Load

        public override void LoadFromServer(int CaseID)
        {
            Question q;

            using (System.Data.SqlClient.SqlDataReader answerReader = CALTETIA.ePEP.Data.Scorecard.GetSavedAnswers(CaseID, AirID))
            {
                while (answerReader.Read())
                {
                    // A saved row whose Question_ID matches no loaded question is ignored.
                    q = Questions.Find(q1 => q1.ID.Equals(answerReader["Question_ID"]));

                    if (q != null)
                    {
                        if (Convert.IsDBNull(answerReader["Answer"]))
                        {
                            q.Answer = null;
                        }
                        else if (q.Type == Question.AnswerType.CheckBoxList)
                        {
                            string listvalue = Convert.ToString(answerReader["Answer"]);
                            // Multi-select answers are stored as one comma-separated string;
                            // "341,342," becomes ["341","342"] because empty entries are dropped,
                            // the inverse of the join in ConvertToXml.
                            q.Answer = new List<string>(listvalue.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                        }
                        else
                        {
                            // Other answer types keep the raw database value, which CalculateScore
                            // later compares as a string.
                            q.Answer = answerReader["Answer"];
                        }
                    }
                }
            }
        }

        #endregion

        #region Save

        public override string ConvertToXml()
        {
            List<NodeWrapper> ndWrapper = new List<NodeWrapper>();
            NodeWrapper answerNode;
            List<string> list;
            string[] values;

            foreach (Question q in Questions)
            {
                answerNode = new NodeWrapper();
                answerNode.Name = "Question";
                answerNode.Attributes = new List<System.Xml.Linq.XAttribute>();
                answerNode.Attributes.Add(new System.Xml.Linq.XAttribute("ID", q.ID));

                if (q.Type == Question.AnswerType.CheckBoxList)
                {
                    // An unanswered multi-select question gets a Question node with an ID but no
                    // value set.
                    if (this.HasAnswerForQuestion(q.ID))
                    {
                        list = q.Answer as List<string>;
                        values = list.ToArray();
                        // ["341","342"] is written as "341,342", the format LoadFromServer splits
                        // back into a list.
                        answerNode.Value = String.Join(",", values);
                    }
                }
                else
                {
                    answerNode.Value = q.Answer;
                }

                ndWrapper.Add(answerNode);
            }

            return XmlHelper.GenerateXml("CompressedAirScoreCard", ndWrapper.ToArray());
        }

        #endregion

        #region ActionSteps

        /// <summary>
        /// Scores the current answers and passes that percentage to GetActions; the overload below
        /// skips scoring and uses a caller-supplied whole-number score.
        /// </summary>
        public override DataTable GetNextSteps()
        {
            double opportunityScore = this.CalculateScore();
            return this.GetActions(opportunityScore);
        }

        public override DataTable GetNextSteps(int opportunityScore)
        {
            return this.GetActions(opportunityScore);
        }

        #endregion

        #region Calculations

        public override double CalculateScore()
        {
            // Guards the division by MaxScore further down.
            if (MaxScore == 0.0)
                return 0.0;

            double score = 0.0;
            // Scoring works on a copy so the RemoveAll calls below leave Questions itself
            // untouched.
            Question[] questionCopy = new Question[this.Questions.Count];
            this.Questions.CopyTo(questionCopy);
            List<Question> fullQuestionList = new List<Question>(questionCopy);

            foreach (Question q in
                fullQuestionList.Where(q => q.Type == Question.AnswerType.YesNo || q.Type == Question.AnswerType.RadioButtonList))
            {
                // The answer matches a possible answer when their string forms are equal ignoring
                // case, and the first match's weight is added; a yes/no answer of 1 matches the
                // Yes option built in InitQuestions.
                if (this.HasAnswerForQuestion(q.ID) && q.PossibleAnswers.Exists(a => a.Value.ToString().Equals(q.Answer.ToString(),
                    StringComparison.InvariantCultureIgnoreCase)))
                    score += q.PossibleAnswers.Find(a => a.Value.ToString().Equals(q.Answer.ToString(),
                        StringComparison.InvariantCultureIgnoreCase)).Weight;
            }

            //Remove all that have already been scored based off YesNo or Single Responses
            fullQuestionList.RemoveAll(q => q.Type == Question.AnswerType.YesNo || q.Type == Question.AnswerType.RadioButtonList);

            #region Special Cases

            // The multi-select question tagged AirIntermittentSupply (tag read from
            // Bound_Column_Name) earns its whole TotalWeight only when both answer values 341 and
            // 342 are chosen, and nothing otherwise; its per-answer weights are not used.
            string SpecialCase1 = "AirIntermittentSupply";

            if (fullQuestionList.Exists(q => q.Type == Question.AnswerType.CheckBoxList && q.Tag.Equals(SpecialCase1,
                StringComparison.InvariantCultureIgnoreCase)))
            {
                Question q = fullQuestionList.Find(q1 => q1.Type == Question.AnswerType.CheckBoxList && q1.Tag.Equals(SpecialCase1,
                    StringComparison.InvariantCultureIgnoreCase));

                if (this.HasAnswerForQuestion(q.ID))
                {
                    string requiredA1 = "341";
                    string requiredA2 = "342";
                    List<string> answers = q.Answer as List<string>;

                    if (answers.Exists(a => a.Equals(requiredA1, StringComparison.InvariantCultureIgnoreCase)) &&
                        answers.Exists(a => a.Equals(requiredA2, StringComparison.InvariantCultureIgnoreCase)))
                        score += q.TotalWeight;
                }

                // Removed so the general multi-select loop does not score this question a second
                // time.
                fullQuestionList.RemoveAll(q1 => q1.Type == Question.AnswerType.CheckBoxList && q1.Tag.Equals(SpecialCase1, 
                    StringComparison.InvariantCultureIgnoreCase));
            }

            #endregion Special Cases

            foreach (Question q in fullQuestionList.Where(q => q.Type == Question.AnswerType.CheckBoxList))
            {
                if (this.HasAnswerForQuestion(q.ID))
                {
                    List<string> answers = q.Answer as List<string>;
                    // Sums the weights of every possible answer whose value is among the chosen
                    // strings.
                    var weights = q.PossibleAnswers.Where(pa => answers.Exists(a => a.Equals(Convert.ToString(pa.Value), StringComparison.InvariantCultureIgnoreCase))).Select(pa => pa.Weight);
                    double questionScore = weights.Sum();
                    // Each multi-select question contributes at most its TotalWeight: chosen
                    // weights 2 and 3 with TotalWeight 4 add 4, while choosing only the 2 adds 2.
                    if (questionScore < q.TotalWeight)
                        score += questionScore;
                    else
                        score += q.TotalWeight;                     
                }                
            }

            fullQuestionList = null;
            // Converts to a percentage: a raw score of 30 with MaxScore 60 gives 50.
            score /= MaxScore;
            score *= 100;

            // Negative answer weights can push the total below zero, so it is clamped at 0; there
            // is no upper clamp.
            if (score < 0)
                return 0.0;

            return score;
        }

        #endregion

        #region Init

        protected override void InitQuestions()
        {
            // Rebuilds the question list from scratch on each call.
            Questions = new List<Question>();

            using (IDataReader reader = CALTETIA.ePEP.Data.Scorecard.GetScorecardQuestions(AirID))
            {
                while (reader.Read())
                {
                    //Convert returned datatype to Enum
                    Question.AnswerType qType;
                    // Unrecognised type text becomes None, which gets no possible answers and is
                    // never scored.
                    switch (Convert.ToString(reader["Answer_Type"]))
                    {
                        case "Multi Select": qType = Question.AnswerType.CheckBoxList;
                            break;
                        case "Single Select": qType = Question.AnswerType.RadioButtonList;
                            break;
                        case "Yes/No": qType = Question.AnswerType.YesNo;
                            break;
                        // Numeric questions become Text; CalculateScore ignores them, but
                        // ConvertToXml still writes their answers.
                        case "Numeric": qType = Question.AnswerType.Text;
                            break;
                        case "Heading": qType = Question.AnswerType.Header;
                            break;
                        default: qType = Question.AnswerType.None;
                            break;
                    }

                    Question q = new Question(Convert.ToInt32(reader["Question_ID"]));
                    q.Type = qType;
                    q.QuestionText = Convert.ToString(reader["Question_Text"]);
                    q.Tag = Convert.ToString(reader["Bound_Column_Name"]);

                    double? displayOrder = Util.GetValueOrNull<double>(reader["Question_Number"]);
                    if (displayOrder.HasValue)
                        q.DisplayOrder = displayOrder.Value;

                    double? totalWeight = Util.GetValueOrNull<double>(reader["Possible_Score"]);
                    // A missing Possible_Score leaves the question's cap at 0.
                    q.TotalWeight = totalWeight.HasValue ? totalWeight.Value : 0.0;

                    //Handle special cases
                    if (q.Type != Question.AnswerType.None)
                    {
                        if (q.Type == Question.AnswerType.YesNo)
                        {
                            // Yes/No options are built here rather than read from an answer
                            // domain: Yes has value 1 and No value 0, so answer-score rows with
                            // Answer_ID 1 or 0 weight them below.
                            q.PossibleAnswers.Add(new Answer(Util.Resource("EPEP_Scorecards", "OptionYes").ToString(), 1, 0.0));
                            q.PossibleAnswers.Add(new Answer(Util.Resource("EPEP_Scorecards", "OptionNo").ToString(), 0, 0.0));
                        }
                        else if (q.Type == Question.AnswerType.Header)
                        {
                            // Headings show their text as a title and carry no question text,
                            // which also puts them first among questions sharing their display
                            // number when sorted.
                            q.TitleText = q.QuestionText;
                            q.QuestionText = String.Empty;
                        }
                        else
                        {
                            // Each scored question of another type runs its own answer-domain
                            // query while the outer question reader is still open.
                            using (IDataReader answerReader = CALTETIA.ePEP.Data.Scorecard.GetPossibleAnswers(Convert.ToString(reader["Answer_Domain"])))
                            {
                                while (answerReader.Read())
                                {
                                    q.PossibleAnswers.Add(new Answer(Convert.ToString(answerReader["AnswerText"]), answerReader["AnswerID"]));
                                }
                            }
                        }
                    }

                    Questions.Add(q);
                }
            }

            #region Apply Weights

            // Weights are applied only after all questions and possible answers exist; rows with a
            // null score, an unknown question or an unknown answer value are skipped, and a
            // repeated row overwrites the earlier weight.
            using (IDataReader reader = CALTETIA.ePEP.Data.Scorecard.GetAnswerScores(AirID))
            {
                while (reader.Read())
                {
                    //Clone these just so we can uses them in the lambda expressions
                    int tempQuestionID = Convert.ToInt32(reader["Scorecard_Question_ID"]);
                    int tempAnswerValue = Convert.ToInt32(reader["Answer_ID"]);

                    double? answerScore = Util.GetValueOrNull<double>(reader["Answer_Score"]);
                    if (answerScore.HasValue)
                    {
                        if (Questions.Exists(q => q.ID == tempQuestionID))
                        {
                            Question q = Questions.First(q1 => q1.ID == tempQuestionID);
                            // Possible answer values are compared as integers, so this match
                            // depends on each value converting with Convert.ToInt32.
                            if (q.PossibleAnswers.Exists(a => Convert.ToInt32(a.Value) == tempAnswerValue))
                                q.PossibleAnswers.First(a => Convert.ToInt32(a.Value) == tempAnswerValue).Weight =
                                    answerScore.Value;
                        }
                    }
                }
            }

            // Orders by DisplayOrder ascending, breaking ties by QuestionText.
            Questions.Sort(delegate(Question q1, Question q2)
            {
                if (q1.DisplayOrder.CompareTo(q2.DisplayOrder) == 0 && q1.QuestionText != null)
                    return q1.QuestionText.CompareTo(q2.QuestionText);

                return q1.DisplayOrder.CompareTo(q2.DisplayOrder);
            }
            );

            #endregion
        }

        #endregion
    }
}
