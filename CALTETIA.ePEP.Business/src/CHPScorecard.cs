#region Directives
using ALMELIX.Utilities.Business;
using CALTETIA.ePEP.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using ALMELIX.Utilities.Data;
using ALMELIX.Utilities.Models;
using System.Xml.Linq;
using System.Web;
#endregion

namespace CALTETIA.ePEP.Business
{
    /// <summary>
    /// Editing this ScoreCard may require other changes as well.
    /// For example, every ScoreCard type must be added to the list
    /// in ScoreCard.ScoreCardTypes and ScoreCard.CreateScoreCard should
    /// return the new ScoreCard type for the appropriate ID
    /// </summary>
    public class CHPScoreCard : ScoreCard
    {
        /// <summary>
        /// The CHP ScoreCard is specified by ID 18.
        /// </summary>
        private const int CHPID = 18;

        /// <summary>
        /// Default CTOR used for initializing the ID and Questions
        /// so the LoadFromServer and ConvertToXml can work.
        /// </summary>
        public CHPScoreCard()
        {
            // The ID must be set before InitQuestions, which loads questions by CHPID.
            ID = CHPID;

            InitQuestions();
        }

        /// <summary>
        /// Given a valid EPEP case number, LoadFromServer retrieves
        /// the saved questions from the database and inflates the current
        /// ScoreCard instance with the data.
        /// </summary>
        /// <param name="CaseID">
        /// A valid ePEP case number of type int.
        /// </param>
        public override void LoadFromServer(int CaseID)
        {
            Question currentQuestion;

            using (SqlDataReader answerReader = Scorecard.GetSavedAnswers(CaseID, CHPID))
			{
                while (answerReader.Read())
                {
                    // The question ID is compared with the boxed column value using Equals, so a
                    // match needs the column's runtime type to equal the ID's type. A row whose
                    // value type differs is skipped silently.
                    currentQuestion = Questions.Find(q => q.ID.Equals(answerReader["Question_ID"]));

                    if (currentQuestion != null)
                    {
                        if (Convert.IsDBNull(answerReader["Answer"]))
                        {
                            currentQuestion.Answer = null;
                        }
                        else if (currentQuestion.Type == Question.AnswerType.CheckBoxList)
                        {
                            string savedAnswer = Convert.ToString(answerReader["Answer"]);
                            // Stored multi-select answers are comma-joined. Empty entries are
                            // dropped, so an empty string loads as an empty list, not as null.
                            currentQuestion.Answer = new List<string>(savedAnswer.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                        }
                        else
                        {
                            // The raw database value is kept as it is; scoring later compares it
                            // through ToString.
                            currentQuestion.Answer = answerReader["Answer"];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts a ScoreCard instance to XML.  The generated XML string
        /// will be in the form:
        /// &lt;CHPScoreCard&gt;
        ///     &lt;Question ID="questionID"&gt;Answer value&lt;/Question&gt;
        ///     &lt;etc /&gt;
        /// &lt;/CHPScoreCard&gt;
        /// </summary>
        /// <returns>
        /// A string containing valid XML.  This string is used to save
        /// the ScoreCard instance in the database.
        /// </returns>
        public override string ConvertToXml()
        {
            List<NodeWrapper> nodes = new List<NodeWrapper>();
            NodeWrapper nw;

            foreach (Question q in Questions)
            {
                nw = new NodeWrapper();
                
                nw.Name = "Question";
                nw.Attributes = new List<XAttribute>();
                nw.Attributes.Add(new XAttribute("ID", q.ID));
                if (q.Type == Question.AnswerType.CheckBoxList)
                {
                    // An unanswered checkbox question is still written out as a Question element,
                    // but with no value.
                    if (HasAnswerForQuestion(q.ID))
                    {
                        List<string> answers = q.Answer as List<string>;
                        string[] valuesList = answers.ToArray();
                        // Joined with commas to match the split in LoadFromServer, so option
                        // values must not contain commas.
                        nw.Value = string.Join(",", valuesList);
                    }
                }
                else
                {
                    nw.Value = q.Answer;
                }

                nodes.Add(nw);
            }

            return XmlHelper.GenerateXml("CHPScoreCard", nodes.ToArray());
        }

        /// <summary>
        /// Calculates the appropriate list of next steps from the score
        /// computed from the previously saved answers to this ScoreCard's questions.
        /// </summary>
        /// <returns>
        /// A valid instance of DataTable containing ScoreCard recommendations.
        /// </returns>
        public override DataTable GetNextSteps()
        {
            double score = CalculateScore();

            return GetActions(score);
        }

        /// <summary>
        /// Skips CalculateScore and ranks the actions by the score the caller passes in.
        /// </summary>
        public override DataTable GetNextSteps(int opportunityScore)
        {
            return GetActions(opportunityScore);
        }

        /// <summary>
        /// Calculates the weighted score of this ScoreCard given the previously
        /// saved answers to this ScoreCard's questions.  The score is returned
        /// as a percentage of MaxScore.
        /// </summary>
        /// <returns>
        /// A valid double value.
        /// </returns>
        public override double CalculateScore()
        {
            // Create a local double variable to hold the computed score.
            double calculatedScore = 0.0;

            // Create a temp array of questions, and initialize
            // it with the ScoreCard's questions.
            Question[] tempQuestions = new Question[this.Questions.Count];
            // Scoring works on a copy of the list, so the RemoveAll calls below never change the
            // card's own Questions.
            Questions.CopyTo(tempQuestions);

            // Make a strongly typed list of questions from the
            // question array for easier manipulation later.
            List<Question> compScoreQuestions = new List<Question>(tempQuestions);

            // Handle the yes/no and radio button list questions.
            foreach (Question question in compScoreQuestions.Where(q => (q.Type == Question.AnswerType.RadioButtonList) || (q.Type == Question.AnswerType.YesNo)))
            {
                // Answers are matched to options by their text form, ignoring case. An answer that
                // matches no option scores nothing rather than throwing.
                if (HasAnswerForQuestion(question.ID) && question.PossibleAnswers.Exists(a => a.Value.ToString().Equals(question.Answer.ToString(), StringComparison.InvariantCultureIgnoreCase)))
                {
                    calculatedScore += question.PossibleAnswers.Find(a => a.Value.ToString().Equals(question.Answer.ToString(), StringComparison.InvariantCultureIgnoreCase)).Weight;
                }
            }

            // Remove the Yes/No and radio button questions, as
            // we handled them in the foreach above.
            compScoreQuestions.RemoveAll(q => (q.Type == Question.AnswerType.RadioButtonList) || (q.Type == Question.AnswerType.YesNo));

            // Handle the numeric questions, that don't require special treatment.
            // Numeric questions subject to SpecialCase1 and SpecialCase2 are all
            // percentage computations of the form:  percent * weight that are
            // handled here in the foreach.  Two other cases (SpecialCase3 and
            // SpecialCase4) are handled separately.
            string SpecialCase1 = "CogenLoadFactor";
            string SpecialCase2 = "PercentImportedPowerCost";
            string SpecialCase3 = "CogenOperatingStreamFactor";
            string SpecialCase4 = "UnplannedTripsperYear";
            foreach (Question question in compScoreQuestions.Where(q => q.Type == Question.AnswerType.Text && (q.Tag.Equals(SpecialCase1, StringComparison.InvariantCultureIgnoreCase) || q.Tag.Equals(SpecialCase2, StringComparison.InvariantCultureIgnoreCase))))
            {
                if (HasAnswerForQuestion(question.ID))
                {
                    // double.Parse uses the current thread culture, which BasePage may set from
                    // the session, so the same saved text can parse differently in another
                    // culture.
                    double questionAnswer = double.Parse(question.Answer.ToString());
                    // The answer is read as a percent of the weight: weight 20 with answer 75 adds
                    // 15. Values above 100 are not capped, so they add more than the weight.
                    calculatedScore += question.TotalWeight * questionAnswer / 100.0;
                }
            }

            // Handle special case 3, which is weight / (weight - value),
            // or the weight itself when the value equals the weight.
            if (compScoreQuestions.Exists(q => q.Type == Question.AnswerType.Text && q.Tag.Equals(SpecialCase3, StringComparison.InvariantCultureIgnoreCase)))
            {
                Question SpecialCase3Question = compScoreQuestions.Find(q => q.Type == Question.AnswerType.Text && q.Tag.Equals(SpecialCase3, StringComparison.InvariantCultureIgnoreCase));

                if (HasAnswerForQuestion(SpecialCase3Question.ID))
                {
                    double specialCase3Value = double.Parse(SpecialCase3Question.Answer.ToString());

                    // When the value equals the weight the formula would divide by zero, so the
                    // weight itself is added instead.
                    if (specialCase3Value != SpecialCase3Question.TotalWeight)
                    {
                        // Adds weight / (weight - value). With weight 10 and value 8 this adds 5;
                        // with value 12 it adds -5, so an answer above the weight lowers the
                        // score.
                        calculatedScore += SpecialCase3Question.TotalWeight / (SpecialCase3Question.TotalWeight - specialCase3Value);
                    }
                    else
                    {
                        calculatedScore += SpecialCase3Question.TotalWeight;
                    }
                }
            }

                // Handle special case 4.  Fewer than 7 unplanned trips per year
                // adds 6 points for each trip below 7.
                if (compScoreQuestions.Exists(q => (q.Type == Question.AnswerType.Text) && (q.Tag.Equals(SpecialCase4, StringComparison.InvariantCultureIgnoreCase))))
                {
                    Question SpecialCase4Question = compScoreQuestions.Find(q => (q.Type == Question.AnswerType.Text) && (q.Tag.Equals(SpecialCase4, StringComparison.InvariantCultureIgnoreCase)));
                    if (HasAnswerForQuestion(SpecialCase4Question.ID))
                    {
                        double specialCase4Value = double.Parse(SpecialCase4Question.Answer.ToString());
                        if (specialCase4Value < 7)
                        {
                            // Each trip below 7 is worth 6 points: 4 trips adds 18, 0 trips adds
                            // 42, and 7 or more adds nothing. A negative answer adds more than 42.
                            calculatedScore += 6 * (7 - specialCase4Value);
                        }
                    }
                }

            // Remove the Numeric questions left over, as
            // we handled them in the foreach and if statement above.
            compScoreQuestions.RemoveAll(q => q.Type == Question.AnswerType.Text);

            // Handle the three special check list cases.  The remaining checklists are
            // covered in the foreach below.

            // Handle the CHPComponentsID CheckList
            string SpecialCase5 = "CHPComponentsID";
            if (compScoreQuestions.Exists(q => (q.Type == Question.AnswerType.CheckBoxList) && (q.Tag.Equals(SpecialCase5, StringComparison.InvariantCultureIgnoreCase))))
            {
                Question SpecialCase5Question = compScoreQuestions.Find(q => (q.Type == Question.AnswerType.CheckBoxList) && (q.Tag.Equals(SpecialCase5, StringComparison.InvariantCultureIgnoreCase)));

                if (HasAnswerForQuestion(SpecialCase5Question.ID))
                {
                    string requiredA1 = "293";
                    string requiredA2 = "296";

                    List<string> answers = SpecialCase5Question.Answer as List<string>;
                    // Full weight is added only when both listed options are selected. Any other
                    // selection, including one of the two alone, adds zero.
                    if (answers.Exists(a => a.Equals(requiredA1, StringComparison.InvariantCultureIgnoreCase)) && answers.Exists(a => a.Equals(requiredA2, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        calculatedScore += SpecialCase5Question.TotalWeight;
                    }
                }

                // Remove the question now that we are done with it.
                compScoreQuestions.RemoveAll(q => (q.Type == Question.AnswerType.CheckBoxList) && (q.Tag.Equals(SpecialCase5, StringComparison.InvariantCultureIgnoreCase)));
            }

            // Handle the ExhaustGasApplicationID CheckList
            string SpecialCase6 = "ExhaustGasApplicationID";
            if (compScoreQuestions.Exists(q => (q.Type == Question.AnswerType.CheckBoxList) && (q.Tag.Equals(SpecialCase6, StringComparison.InvariantCultureIgnoreCase))))
            {
                Question SpecialCase6Question = compScoreQuestions.Find(q => (q.Type == Question.AnswerType.CheckBoxList) && (q.Tag.Equals(SpecialCase6, StringComparison.InvariantCultureIgnoreCase)));

                if (HasAnswerForQuestion(SpecialCase6Question.ID))
                {
                    string requiredA1 = "299";
                    string requiredA2 = "300";

                    List<string> answers = SpecialCase6Question.Answer as List<string>;
                    // Either listed option is enough for the full weight, unlike the components
                    // check above, which needs both.
                    if (answers.Exists(a => a.Equals(requiredA1, StringComparison.InvariantCultureIgnoreCase)) || answers.Exists(a => a.Equals(requiredA2, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        calculatedScore += SpecialCase6Question.TotalWeight;
                    }
                }

                // Remove the question now that we are done with it.
                compScoreQuestions.RemoveAll(q => (q.Type == Question.AnswerType.CheckBoxList) && (q.Tag.Equals(SpecialCase6, StringComparison.InvariantCultureIgnoreCase)));
            }

            // Handle the NOxLevelControlID CheckList
            string SpecialCase7 = "NOxLevelControlID";
            if (compScoreQuestions.Exists(q => (q.Type == Question.AnswerType.CheckBoxList) && (q.Tag.Equals(SpecialCase7, StringComparison.InvariantCultureIgnoreCase))))
            {
                Question SpecialCase7Question = compScoreQuestions.Find(q => (q.Type == Question.AnswerType.CheckBoxList) && (q.Tag.Equals(SpecialCase7, StringComparison.InvariantCultureIgnoreCase)));

                if (HasAnswerForQuestion(SpecialCase7Question.ID))
                {
                    string requiredA1 = "324";
                    string requiredA2 = "325";
                    string requiredA3 = "326";

                    List<string> answers = SpecialCase7Question.Answer as List<string>;
                    // All three listed options must be selected for the full weight.
                    if (answers.Exists(a => a.Equals(requiredA1, StringComparison.InvariantCultureIgnoreCase)) && answers.Exists(a => a.Equals(requiredA2, StringComparison.InvariantCultureIgnoreCase)) && answers.Exists(a => a.Equals(requiredA3, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        calculatedScore += SpecialCase7Question.TotalWeight;
                    }
                }

                // Remove the question now that we are done with it.
                compScoreQuestions.RemoveAll(q => (q.Type == Question.AnswerType.CheckBoxList) && (q.Tag.Equals(SpecialCase7, StringComparison.InvariantCultureIgnoreCase)));
            }

            // By this point, we have explicitly handled some special cases
            // described above.  This foreach will calculate all non-special
            // check list score totals and add them to calculatedScore.

            // Handle the checkbox list questions, which are all
            // based on summing the weighted scores in each question.
            foreach (Question question in compScoreQuestions.Where(q => q.Type == Question.AnswerType.CheckBoxList ))
            {
                if (HasAnswerForQuestion(question.ID))
                {
                    List<string> answers = question.Answer as List<string>;
                    // Sums the weights of the selected options that exist on the question.
                    // Selected IDs with no matching option add nothing.
                    var scores = from pa in question.PossibleAnswers where answers.Exists(a => a.Equals(Convert.ToString(pa.Value), StringComparison.InvariantCultureIgnoreCase)) select pa.Weight;

                    double questionScore = scores.Sum();

                    // The sum is capped at the question's TotalWeight: options weighted 5 and 8
                    // with a total of 10 add 10, not 13.
                    if (questionScore < question.TotalWeight)
                        calculatedScore += questionScore;
                    else
                        calculatedScore += question.TotalWeight;
                }
            }

            // Cleanup the questions that we used before leaving.
            compScoreQuestions = null;

            // MaxScore is zero, so no percentage can be computed.
            if (MaxScore == 0)
            {
                // Avoids dividing by zero. An unscored card reads as 0 percent.
                return 0;
            }

            // MaxScore > 0 so return the score as a percentage of it.
            calculatedScore = (calculatedScore / MaxScore) * 100;
            return calculatedScore;
        }

        /// <summary>
        /// InitQuestions is called from the constructor. It
        /// creates the questions collection, gets the possible answers for each
        /// question and sets the score for each possible answer.
        /// </summary>
        protected override void InitQuestions()
        {
            Questions = new List<Question>();
            Question.AnswerType answerType;
            
            // Initialize the possible questions
            using (IDataReader dataReader = Scorecard.GetScorecardQuestions(CHPID))
            {
                while (dataReader.Read())
                {
                    // Any unrecognised Answer_Type becomes None; those questions get no possible
                    // answers and are never scored.
                    switch (Convert.ToString(dataReader["Answer_Type"]))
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
                    Question q = new Question(Convert.ToInt32(dataReader["Question_ID"]));
                    q.Type = answerType;
                    q.QuestionText = Convert.ToString(dataReader["Question_Text"]);
                    q.Tag = Convert.ToString(dataReader["Bound_Column_Name"]);
                    double? number = Util.GetValueOrNull<double>(dataReader["Question_Number"]);
                    if (number.HasValue)
                    {
                        q.DisplayOrder = number.Value;
                    }
                    double? weight = Util.GetValueOrNull<double>(dataReader["Possible_Score"]);
                    // A null Possible_Score becomes weight 0, so capped or percentage rules on
                    // that question add nothing.
                    q.TotalWeight = weight.HasValue ? weight.Value : 0.0;
                    // Get the possible answers
                    
                    if (q.Type != Question.AnswerType.None)
                    {
                        // Handle special cases
                        if (q.Type == Question.AnswerType.YesNo)
                        {
                            // handle Y\N questions
                            q.PossibleAnswers.Add(new Answer(Util.Resource("EPEP_Scorecards", "OptionYes").ToString(), 1, 0));
                            q.PossibleAnswers.Add(new Answer(Util.Resource("EPEP_Scorecards", "OptionNo").ToString(), 0, 0));

                        }
                        else if (q.Type == Question.AnswerType.Header)
                        {
                            // Headings show their text as a title and keep no question text. The
                            // sort below skips its text tie-break when QuestionText is null, but a
                            // heading's text is empty rather than null, so headings still take
                            // part in it.
                            q.TitleText = q.QuestionText;
                            q.QuestionText = string.Empty;
                        }
                        else
                        {
                            using (IDataReader possibleAnswerReader = Scorecard.GetPossibleAnswers(Convert.ToString(dataReader["Answer_Domain"])))
                            {
                                while (possibleAnswerReader.Read())
                                {
                                    q.PossibleAnswers.Add(new Answer(Convert.ToString(possibleAnswerReader["AnswerText"]), possibleAnswerReader["AnswerID"]));
                                }
                            }
                        }
                    }
                    Questions.Add(q);
                }
            }

             // Load the answer scores
            using (IDataReader dr = Scorecard.GetAnswerScores(CHPID))
            {
                while (dr.Read())
                {
                    int tempQuestionID = Convert.ToInt32(dr["Scorecard_Question_ID"]);
                    int tempAnswerValue = Convert.ToInt32(dr["Answer_ID"]);
                    double? answerScore = Util.GetValueOrNull<double>(dr["Answer_Score"]);

                    if (answerScore.HasValue)
                    {
                        if (Questions.Exists(q => q.ID == tempQuestionID))
                        {
                            Question question = Questions.First(q => q.ID == tempQuestionID);

                            if (question.PossibleAnswers.Exists(a => Convert.ToInt32(a.Value) == tempAnswerValue))
                            {
                                question.PossibleAnswers.First(a => Convert.ToInt32(a.Value) == tempAnswerValue).Weight = answerScore.Value;
                            }
                        }
                    }
                }
            }

            // Sort the questions collection according to the specific order
            // the questions should appear on the form
            Questions.Sort(delegate(Question q1, Question q2)
            {
                // Questions with equal DisplayOrder are ordered by their text. A question with no
                // Question_Number keeps the default DisplayOrder.
                if ((q1.DisplayOrder.CompareTo(q2.DisplayOrder) == 0) && (q1.QuestionText != null))
                    return q1.QuestionText.CompareTo(q2.QuestionText);
                else
                    return q1.DisplayOrder.CompareTo(q2.DisplayOrder);
            });
        }
    }
}
