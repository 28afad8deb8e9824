/*
 * Implements the steam generation scorecard on top of the ScoreCard base type. Construction loads
 * the question set, the possible answers for each question and their score weights from the
 * database, then sorts the questions. LoadFromServer fills in a case's saved answers, and
 * ConvertToXml writes them back out using the same comma format for multi-select answers.
 * CalculateScore turns the answers into a percentage of MaxScore, which GetNextSteps passes to
 * GetActions. Every database call is keyed by the same scorecard ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALTETIA.ePEP.Data;
using System.Data.SqlClient;
using ALMELIX.Utilities.Data;
using System.Data;
using System.Xml.Linq;
using ALMELIX.Utilities.Business;
using ALMELIX.Utilities.Models;
using ePepScorecard = CALTETIA.ePEP.Data.Scorecard;

namespace CALTETIA.ePEP.Business
{
    public class SteamGenerationScoreCard : ScoreCard
    {
        /// <summary>
        /// Identifies this scorecard in every query and is assigned to ID in the constructor.
        /// </summary>
        private const int SteamGenerationID = 19;


        /// <summary>
        /// Constructor
        /// </summary>
        public SteamGenerationScoreCard()
        {
            this.ID = SteamGenerationID;
            // The questions must exist before LoadFromServer or CalculateScore runs, because both
            // look answers up in this list.
            InitQuestions();
        }

        /// <summary>
        /// Copies saved answers onto matching questions; rows whose Question_ID matches no loaded
        /// question are ignored.
        /// </summary>
        public override void LoadFromServer(int CaseID)
        {
            using (SqlDataReader answerReader = Scorecard.GetSavedAnswers(CaseID, SteamGenerationID))
            {
                while(answerReader.Read())
                {
                    Question q = Questions.Find(delegate(Question ques)
                    {
                        return ques.ID.Equals(answerReader["Question_ID"]);
                    });
                    
                    if(q != null)
                    {
                        // A database NULL clears the answer.
                        if (Convert.IsDBNull(answerReader["Answer"]))
                        {
                            q.Answer = null;
                        }
                        else if (q.Type == Question.AnswerType.CheckBoxList)
                        {
                            string answers = Convert.ToString(answerReader["Answer"]);
                            // Multi-select answers are stored comma-separated. Empty entries are
                            // dropped, so a,,b becomes a list of a and b.
                            q.Answer = new List<string>(answers.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                        }
                        else
                        {
                            q.Answer = answerReader["Answer"];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Emits one Question element per question, carrying its ID attribute and its answer value.
        /// </summary>
        public override string ConvertToXml()
        {
            List<NodeWrapper> nodes = new List<NodeWrapper>();

            foreach(Question q in Questions)
            {
                NodeWrapper node = new NodeWrapper();
                node.Name = "Question";
                node.Attributes = new List<XAttribute>();
                node.Attributes.Add(new XAttribute("ID", q.ID));
                if (q.Type == Question.AnswerType.CheckBoxList)
                {
                    // Unanswered multi-select questions get no value. Answered ones are joined
                    // with commas, the inverse of the split in LoadFromServer.
                    if (HasAnswerForQuestion(q.ID))
                    {
                        List<string> checks = q.Answer as List<string>;
                        string[] strchecks = checks.ToArray();
                        node.Value = string.Join(",", strchecks);
                    }
                }
                else
                {
                    node.Value = q.Answer;
                }
                nodes.Add(node);
            }


            return XmlHelper.GenerateXml("SteamGenerationScoreCard", nodes.ToArray());
        }

        public override DataTable GetNextSteps()
        {
            double score = CalculateScore();
            return GetActions(score);
        }

        /// <summary>
        /// Uses a score supplied by the caller instead of computing one from the answers.
        /// </summary>
        public override DataTable GetNextSteps(int opportunityScore)
        {
            return GetActions(opportunityScore);
        }

        /// <summary>
        /// The score is the sum of earned weights as a percentage of MaxScore. Text, header and
        /// untyped questions earn nothing.
        /// </summary>
        public override double CalculateScore()
        {
            // Guards the division below; with no scoreable weight the score is 0.
            if (MaxScore == 0)
            {
                return 0;
            }

            double current_score = 0;

            // Works on a copy so that the RemoveAll below does not touch the scorecard's own
            // Questions list.
            Question[] tempQuestions = new Question[this.Questions.Count];
            this.Questions.CopyTo(tempQuestions);
            List<Question> questions = new List<Question>(tempQuestions);

            foreach (Question q in questions.Where(q => q.Type == Question.AnswerType.YesNo || q.Type == Question.AnswerType.RadioButtonList))
            {
                // A single-choice answer matches a possible answer by its string form, ignoring
                // case, and earns that answer's weight. An answer with no match earns nothing.
                if (HasAnswerForQuestion(q.ID) && q.PossibleAnswers.Exists(a => a.Value.ToString().Equals(q.Answer.ToString(), StringComparison.InvariantCultureIgnoreCase)))
                {
                    current_score += q.PossibleAnswers.Find(a => a.Value.ToString().Equals(q.Answer.ToString(), StringComparison.InvariantCultureIgnoreCase)).Weight;
                }
            }

            // remove from question list for remaining questions to save lookups
            questions.RemoveAll(q => q.Type == Question.AnswerType.YesNo || q.Type == Question.AnswerType.RadioButtonList);

            foreach (Question q in questions.Where(q => q.Type == Question.AnswerType.CheckBoxList))
            {
                if (HasAnswerForQuestion(q.ID))
                {
                    List<string> answers = q.Answer as List<string>;
                    // Sums the weights of every possible answer whose value appears among the
                    // checked entries.
                    IEnumerable<double> selections = q.PossibleAnswers
                        .Where(pa => answers.Exists(a => a.Equals(Convert.ToString(pa.Value), StringComparison.InvariantCultureIgnoreCase)))
                        .Select(pa => pa.Weight);
                    
                    double answer_score = selections.Sum();
                    
                    // Caps a multi-select question at its TotalWeight: checked weights 3 and 4
                    // with a TotalWeight of 5 add 5, not 7.
                    if (answer_score < q.TotalWeight)
                    {
                        current_score += answer_score;
                    }
                    else
                    {
                        current_score += q.TotalWeight;
                    }
                }
            }
            
            tempQuestions = null;

            // Example: 12 earned against a MaxScore of 40 gives 30.
            current_score = (current_score / this.MaxScore) * 100;

            return current_score;
        }

        /// <summary>
        /// Builds the question list in two passes, first the questions with their possible answers
        /// and then the answer weights, and finally sorts it.
        /// </summary>
        protected override void InitQuestions()
        {
            this.Questions = new List<Question>();

            using (IDataReader reader = ePepScorecard.GetScorecardQuestions(SteamGenerationID))
            {
                while (reader.Read())
                {

                    Question.AnswerType currentType;

                    // Unrecognised Answer_Type values map to None; such questions are kept but get
                    // no possible answers. Numeric questions become Text and are not scored.
                    switch (Convert.ToString(reader["Answer_Type"]))
                    {
                        case "Multi Select":
                            currentType = Question.AnswerType.CheckBoxList;
                            break;

                        case "Single Select":
                            currentType = Question.AnswerType.RadioButtonList;
                            break;

                        case "Yes/No":
                            currentType = Question.AnswerType.YesNo;
                            break;

                        case "Numeric":
                            currentType = Question.AnswerType.Text;
                            break;

                        case "Heading":
                            currentType = Question.AnswerType.Header;
                            break;

                        default:
                            currentType = Question.AnswerType.None;
                            break;

                    }

                  
                    Question question = new Question(Convert.ToInt32(reader["Question_ID"]));
                    question.Type = currentType;
                    question.QuestionText = Convert.ToString(reader["Question_Text"]);
                    question.Tag = Convert.ToString(reader["Bound_Column_Name"]);
                    Double? displayOrder = Util.GetValueOrNull<double>(reader["Question_Number"]);
                    if (displayOrder != null)
                        question.DisplayOrder = displayOrder.Value;
                    Double? totalWeight = Util.GetValueOrNull<double>(reader["Possible_Score"]);
                    // A NULL Possible_Score gives a TotalWeight of 0, which the multi-select cap
                    // in CalculateScore then uses.
                    question.TotalWeight = totalWeight != null ? totalWeight.Value : 0;

                    if (question.Type != Question.AnswerType.None)
                    {
                        // Yes and No carry the values 1 and 0. Their weights are set by the
                        // answer-score pass below, which matches Answer_ID against each answer's
                        // Value.
                        if (question.Type == Question.AnswerType.YesNo)
                        {
                            // Get possible answers for Yes and No..
                            question.PossibleAnswers.Add(new Answer(Util.Resource("EPEP_Scorecards", "OptionYes").ToString(), 1, 0.0));
                            question.PossibleAnswers.Add(new Answer(Util.Resource("EPEP_Scorecards", "OptionNo").ToString(), 0, 0.0));
                        }
                        else if(question.Type == Question.AnswerType.Header)
                        {
                            // Header text moves to TitleText and QuestionText is emptied, so when
                            // headers tie on DisplayOrder they sort by empty text.
                            question.TitleText = question.QuestionText;
                            question.QuestionText = string.Empty;
                        }
                        else
                        {
                            // Other types read their options from the list named by Answer_Domain.
                            using (IDataReader possibleAnswers = ePepScorecard.GetPossibleAnswers(Convert.ToString(reader["Answer_Domain"])))
                            {
                                while (possibleAnswers.Read())
                                {
                                    question.PossibleAnswers.Add(new Answer(Convert.ToString(possibleAnswers["AnswerText"]), possibleAnswers["AnswerID"]));
                                }
                            }
                        }
                    }
                    this.Questions.Add(question);
                }
            }

            using (IDataReader reader = ePepScorecard.GetAnswerScores(SteamGenerationID))
            {
                while (reader.Read())
                {
                    // A score row is applied only when its score is not NULL and both the question
                    // and an answer whose Value equals Answer_ID exist; other rows are skipped.
                    int tempQuestionID = Convert.ToInt32(reader["Scorecard_Question_ID"]);
                    int tempAnswerValue = Convert.ToInt32(reader["Answer_ID"]);
                    Double? tempAnswerScore = Util.GetValueOrNull<double>(reader["Answer_Score"]);
                    if (tempAnswerScore != null)
                    {
                        if (this.Questions.Exists(q => q.ID == tempQuestionID))
                        {
                            // If question IDs repeat, only the first question with that ID
                            // receives the weight.
                            Question q = this.Questions.First(q1 => q1.ID == tempQuestionID);
                            if (q.PossibleAnswers.Exists(a => Convert.ToInt32(a.Value) == tempAnswerValue))
                            {
                                q.PossibleAnswers.First(a => Convert.ToInt32(a.Value) == tempAnswerValue).Weight = tempAnswerScore.Value;
                            }
                        }
                    }
                }
            }
            // Orders by DisplayOrder and breaks ties by QuestionText. When q1's text is null, a
            // tie returns 0 and the order of the pair is left to List.Sort, which is not stable.
            Questions.Sort((q1, q2) =>
                {
                    if (q1.DisplayOrder.CompareTo(q2.DisplayOrder) == 0 && q1.QuestionText != null)
                    {
                        return q1.QuestionText.CompareTo(q2.QuestionText);
                    }
                    return q1.DisplayOrder.CompareTo(q2.DisplayOrder);
                });  
        }
    }
}
