/*
 * Scorecard 15 loads its questions, answer lists and answer weights from the database when it is
 * built, then works on the shared Questions list. LoadFromServer writes a case's saved answers
 * onto those questions. ConvertToXml writes the answers out, and CalculateScore turns answers and
 * weights into a percentage. The parameterless GetNextSteps passes that score to GetActions.
 */
namespace CALTETIA.ePEP.Business {
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.SqlClient;
	using System.Linq;
	using ALMELIX.Utilities.Business;
	using ALMELIX.Utilities.Data;
	using ALMELIX.Utilities.Models;
	using CALTETIA.ePEP.Data;

	/// <summary>
	/// The ProcessCoolingScoreCard object .
	/// </summary>
	public class ProcessCoolingScoreCard : ScoreCard {
		#region Private Constants

		/// <summary>
		/// Scorecard key passed to every Scorecard query in this class and assigned to ID.
		/// </summary>
		private const int CoolingID = 15;

		#endregion

		#region Constructors

		/// <summary>Constructor.</summary>
		public ProcessCoolingScoreCard() {
			ID = CoolingID;
			// Questions are built here, so each new instance queries the database.
			InitQuestions();
		}
		#endregion

		#region Public Methods

		/// <summary>Load form the server.</summary>
		/// <param name="CaseID">Identificator.</param>
		public override void LoadFromServer(int CaseID) {
			using (SqlDataReader answerReader = Scorecard.GetSavedAnswers(CaseID, CoolingID)) {
				while (answerReader.Read()) {
					// int.Equals(object) matches only when the column value is a boxed Int32. Rows
					// whose question ID matches no question are skipped.
					var question = Questions.Find(q => q.ID.Equals(answerReader["Question_ID"]));
					if (question != null) {
						if (System.Convert.IsDBNull(answerReader["Answer"])) {
							question.Answer = null;
						} else if (question.Type == Question.AnswerType.CheckBoxList) {
							string savedAnswer = System.Convert.ToString(answerReader["Answer"]);
							// Multi-select answers are stored comma-joined, which ConvertToXml
							// produces. Empty entries are dropped, so "a,,b" becomes two items.
							question.Answer = new List<string>(savedAnswer.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
						} else {
							// Other answer types keep the raw database value as an object.
							question.Answer = answerReader["Answer"];
						}
					}
				}
			}
		}

		/// <summary>Convert to xml.</summary>
		/// <returns>Xml string.</returns>
		public override string ConvertToXml() {
			List<NodeWrapper> wrappers = new List<NodeWrapper>();
			foreach (Question q in Questions) {
				NodeWrapper wrapper = new NodeWrapper();
				wrapper.Name = "Question";
				wrapper.Attributes = new List<System.Xml.Linq.XAttribute>();
				wrapper.Attributes.Add(new System.Xml.Linq.XAttribute("ID", q.ID));
				if (q.Type == Question.AnswerType.CheckBoxList) {
					// An unanswered multi-select question still emits a Question element with its
					// ID but no value.
					if (HasAnswerForQuestion(q.ID)) {
						var answers = q.Answer as List<string>;
						var strings = answers.ToArray();
						wrapper.Value = string.Join(",", strings);
					}
				} else {
					wrapper.Value = q.Answer;
				}
				wrappers.Add(wrapper);
			}

			return XmlHelper.GenerateXml("ProcessCoolingScoreCard", wrappers.ToArray());
		}

		/// <summary>Get next steps.</summary>
		/// <returns>Result of id's.</returns>
		public override DataTable GetNextSteps() {
			var score = this.CalculateScore();
			return GetActions(score);
		}

		/// <summary>Get next steps.</summary>
		/// <param name="opportunityScore">Opportunity score.</param>
		/// <returns>Result of id's.</returns>
		public override DataTable GetNextSteps(int opportunityScore) {
			return GetActions(opportunityScore);
		}
		/// <summary>Calculate score.</summary>
		/// <returns>Percent.</returns>
		public override double CalculateScore() {
			// Guards the division by MaxScore at the end.
			if (this.MaxScore == 0) {
				return 0;
			}

			double result = 0;

			// Works on a copy so the RemoveAll calls below leave Questions untouched. Each answer
			// type is scored once and then dropped.
			Question[] questionCopy = new Question[Questions.Count];
			Questions.CopyTo(questionCopy);

			var questions = new List<Question>(questionCopy);
			foreach (Question question in
				questions.Where(q => q.Type == Question.AnswerType.YesNo || q.Type == Question.AnswerType.RadioButtonList)) {
				// The answer is compared as a string, ignoring case, with each possible answer's
				// value. The weight of the first match is added, and an answer with no match adds
				// nothing.
				if (HasAnswerForQuestion(question.ID)
					&& question.PossibleAnswers.Exists(a => a.Value.ToString().Equals(question.Answer.ToString(), StringComparison.InvariantCultureIgnoreCase))) {
					result += question.PossibleAnswers.Find(a => a.Value.ToString().Equals(question.Answer.ToString(), StringComparison.InvariantCultureIgnoreCase)).Weight;
				}
			}
			questions.RemoveAll(q => q.Type == Question.AnswerType.YesNo || q.Type == Question.AnswerType.RadioButtonList);

			foreach (Question question in questions.Where(q => q.Type == Question.AnswerType.Text)) {
				if (HasAnswerForQuestion(question.ID)) {
					string questionAnswer = Convert.ToString(question.Answer);
					double numAnswer = 0;

					if (double.TryParse(questionAnswer, out numAnswer)) {
						// A numeric answer is a percentage of the question's TotalWeight. For
						// example, an answer of 50 with TotalWeight 20 adds 10. Text that does not
						// parse adds nothing.
						result += (numAnswer * question.TotalWeight) / 100;
					}
				}
			}
			questions.RemoveAll(q => q.Type == Question.AnswerType.Text);

			foreach (Question question in questions.Where(q => q.Type == Question.AnswerType.CheckBoxList)) {
				if (HasAnswerForQuestion(question.ID)) {
					var answers = question.Answer as List<string>;
					var items = question.PossibleAnswers.Where(pa => answers.Exists(a => a.Equals(Convert.ToString(pa.Value), StringComparison.InvariantCultureIgnoreCase))).Select(pa => pa.Weight);
					double sum = items.Sum();
					// Checked weights are capped at TotalWeight. For example, weights 5 and 8 with
					// TotalWeight 10 add 10, not 13.
					if (sum < question.TotalWeight) {
						result += sum;
					} else {
						result += question.TotalWeight;
					}
				}
			}
			questions = null;
			// Converts the points to a percentage of MaxScore. For example, 30 points out of 60
			// gives 50.
			result = (result / MaxScore) * 100;
			return result;
		}

		#endregion

		#region Protected Methods

		/// <summary>Init questions.</summary>
		protected override void InitQuestions() {
			Questions = new List<Question>();

			// Initialize from the database
			using (IDataReader dataReader = Scorecard.GetScorecardQuestions(CoolingID)) {
				while (dataReader.Read()) {
					Question.AnswerType answerType;
					// Maps the database's answer type labels onto AnswerType. Unknown labels
					// become None, and those questions get no possible answers.
					switch (Convert.ToString(dataReader["Answer_Type"])) {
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
					var newQ = new Question(Convert.ToInt32(dataReader["Question_ID"]));
					newQ.Type = answerType;
					newQ.QuestionText = Convert.ToString(dataReader["Question_Text"]);
					newQ.Tag = Convert.ToString(dataReader["Bound_Column_Name"]);

					var questionNumber = Util.GetValueOrNull<double>(dataReader["Question_Number"]);
					if (questionNumber.HasValue) {
						newQ.DisplayOrder = questionNumber.Value;
					}

					var possibleScore = Util.GetValueOrNull<double>(dataReader["Possible_Score"]);
					// A missing Possible_Score gives the question a TotalWeight of 0.
					newQ.TotalWeight = possibleScore.HasValue ? possibleScore.Value : 0;

					if (newQ.Type != Question.AnswerType.None) {
						if (newQ.Type == Question.AnswerType.YesNo) {
							newQ.PossibleAnswers.Add(new Answer(Util.Resource("EPEP_Scorecards", "OptionYes").ToString(), 1, 0));
							newQ.PossibleAnswers.Add(new Answer(Util.Resource("EPEP_Scorecards", "OptionNo").ToString(), 0, 0));
						} else if (newQ.Type == Question.AnswerType.Header) {
							newQ.TitleText = newQ.QuestionText;
							// Header rows move their text to TitleText, leaving QuestionText empty
							// for the sort below.
							newQ.QuestionText = string.Empty;
						} else {
							// Answer_Domain selects the answer list. AnswerID becomes each
							// answer's value, which the answer-score pass matches by integer.
							using (IDataReader ansDR = Scorecard.GetPossibleAnswers(Convert.ToString(dataReader["Answer_Domain"]))) {
								while (ansDR.Read()) {
									newQ.PossibleAnswers.Add(new Answer(Convert.ToString(ansDR["AnswerText"]), ansDR["AnswerID"]));
								}
							}
						}
					}

					Questions.Add(newQ);
				}
			}

			// Init answer scores
			using (var drAnswerScores = Scorecard.GetAnswerScores(CoolingID)) {
				// Fill in request values
				while (drAnswerScores.Read()) {
					var tempQuestionID = Convert.ToInt32(drAnswerScores["Scorecard_Question_ID"]);
					var tempAnswerValue = Convert.ToInt32(drAnswerScores["Answer_ID"]);
					var tempAnswerScore = Util.GetValueOrNull<double>(drAnswerScores["Answer_Score"]);
					// A null score leaves the answer's weight unchanged. Rows naming an unknown
					// question or answer are ignored.
					if (tempAnswerScore != null) {
						if (Questions.Exists(q => q.ID == tempQuestionID)) {
							var theQuestion = Questions.First(q => q.ID == tempQuestionID);
							if (theQuestion.PossibleAnswers.Exists(a => Convert.ToInt32(a.Value) == tempAnswerValue)) {
								theQuestion.PossibleAnswers.First(a => Convert.ToInt32(a.Value) == tempAnswerValue).Weight = tempAnswerScore.Value;
							}
						}
					}
				}
			}
			// Sorts by DisplayOrder, breaking ties by QuestionText when the first question's text
			// is non-null. A header's empty text therefore sorts ahead of non-empty text that
			// shares its number.
			Questions.Sort((q1, q2) => {
				if (q1.DisplayOrder.CompareTo(q2.DisplayOrder) == 0) {
					if (q1.QuestionText != null) {
						return q1.QuestionText.CompareTo(q2.QuestionText);
					}
				}
				return q1.DisplayOrder.CompareTo(q2.DisplayOrder);
			});
		}

		#endregion
	}
}
