using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALTETIA.ePEP.Business
{
    /// <summary>
    /// Serialized through GetObjectData, which writes every property except PossibleAnswers, so a
    /// deserialized question carries no answer options and its score weights are lost.
    /// </summary>
    [Serializable]
    public class Question: ISerializable
    {
        /// <summary>
        /// Defines the types of answers 
        /// </summary>
        public enum AnswerType
        {
            /// <summary>
            /// A <b>yes or no</b> question
            /// </summary>
            YesNo = 0,
            
            /// <summary>
            /// A <b>check-box</b> question
            /// </summary>
            CheckBoxList = 1,

            /// <summary>
            ///  A <b>radio button</b> question
            /// </summary>
            RadioButtonList = 2,

            /// <summary>
            ///  A <b>text</b> question
            /// </summary>
            Text = 3,

            /// <summary>
            /// A <b>header</b> 
            /// </summary>
            Header = 4,

            /// <summary>
            /// An unspecified type
            /// </summary>
            None = 5,

        };

        /// <summary>
        /// ID of the question
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Title text of the question (used for header questions only
        /// </summary>
        public string TitleText { get; set; }

        /// <summary>
        /// Text of the question
        /// </summary>
        public string QuestionText { get; set; }

        /// <summary>
        /// Tag that identifies the bound column
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// Answer type
        /// </summary>
        public AnswerType Type { get; set; }

        ///<summary>
        ///Answer to this question
        ///</summary>
        public object Answer { get; set; }

        ///<summary>
        ///List of possible answers (an <b>Answer</b> consists of a <i>Text</i> and <i>Value</i>)
        ///</summary>
        public List<Answer> PossibleAnswers { get; set; }

        ///<summary>
        ///Question order. Increment values by an integer.
        ///</summary>
        public double DisplayOrder { get; set; }

        /// <summary>
        /// Total weight of all the answers for this question
        /// </summary>
        public double TotalWeight { get; set; }

        /// <summary>
        /// Indicates whether this question has a parent
        /// </summary>
        public bool IsChild { get; set; }

        /// <summary>
        /// Every constructor defaults to a radio button list with DisplayOrder 0, an empty
        /// PossibleAnswers list and IsChild false; callers that load a different kind must set Type
        /// afterwards.
        /// </summary>
        public Question(int id)
        {
            this.ID = id;
            this.Type = AnswerType.RadioButtonList;
            this.DisplayOrder = 0;
            this.PossibleAnswers = new List<Answer>();
            this.IsChild = false;
        }

        public Question(int id, string Text)
        {
            this.ID = id;
            this.Type = AnswerType.RadioButtonList;
            // Only this overload seeds Answer with an empty Answer object; the others leave it
            // null unless a value is passed in.
            this.Answer = new Answer();
            this.QuestionText = Text;
            this.DisplayOrder = 0;
            this.PossibleAnswers = new List<Answer>();
            this.IsChild = false;
        }

        public Question(int id, string Text, int Order)
        {
            this.ID = id;
            this.Type = AnswerType.RadioButtonList;
            this.QuestionText = Text;
            this.DisplayOrder = Order;
            this.PossibleAnswers = new List<Answer>();
            this.IsChild = false;
        }

        public Question(int id, string Text, AnswerType AnswerType)
        {
            this.ID = id;
            this.Type = AnswerType;
            this.QuestionText = Text;
            this.DisplayOrder = 0;
            this.PossibleAnswers = new List<Answer>();
            this.IsChild = false;
        }

        public Question(int id, string Text, int Order, AnswerType AnswerType)
        {
            this.ID = id;
            this.Type = AnswerType;
            this.QuestionText = Text;
            this.DisplayOrder = Order;
            this.PossibleAnswers = new List<Answer>();
            this.IsChild = false;
        }

        public Question(int id, string Text, int Order, AnswerType AnswerType, object AnswerValue)
        {
            this.ID = id;
            this.Type = AnswerType;
            this.Answer = AnswerValue;
            this.QuestionText = Text;
            this.DisplayOrder = Order;
            this.PossibleAnswers = new List<Answer>();
            this.IsChild = false;
        }

        #region ISerializable Members

        /// <summary>
        /// Reads back what GetObjectData wrote; PossibleAnswers starts empty, as in the other
        /// constructors.
        /// </summary>
        protected Question(SerializationInfo info, StreamingContext context)
        {
            this.ID = info.GetInt32("ID");
            this.TitleText = info.GetString("TitleText");
            this.QuestionText = info.GetString("QuestionText");
            this.Tag = info.GetString("Tag");
            this.Answer = info.GetValue("Answer", typeof(object));
            this.DisplayOrder = info.GetDouble("DisplayOrder");
            this.Type = (AnswerType)info.GetValue("Type", typeof(AnswerType));
            this.TotalWeight = info.GetDouble("TotalWeight");
            this.IsChild = info.GetBoolean("IsChild");
            this.PossibleAnswers = new List<Answer>();
        }

        /// <summary>
        /// Answer is written as a plain object, so whatever it holds (a List&lt;string&gt; for
        /// check boxes, a database value otherwise) must itself be serializable or this call fails.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ID", this.ID);
            info.AddValue("TitleText", this.TitleText);
            info.AddValue("QuestionText", this.QuestionText);
            info.AddValue("Tag", this.Tag);
            info.AddValue("Answer", this.Answer);
            info.AddValue("DisplayOrder", this.DisplayOrder);
            info.AddValue("Type", this.Type);
            info.AddValue("TotalWeight", this.TotalWeight);
            info.AddValue("IsChild", this.IsChild);
        }

        #endregion
    }

    /// <summary>
    /// Container class for answers to questions (multiple choice only)
    /// <para> An <b>Answer</b> consists of a <i>Text</i> visible to the user and a hidden <i>Value</i></para>
    /// </summary>
    [Serializable]
    public class Answer
    {
        public string Text { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// Weight starts at 0 and is set later from the stored answer scores; an option with no
        /// stored score adds nothing to the score.
        /// </summary>
        public double Weight { get; set; }

        public Answer()
        {
            Value = null;
            Weight = 0;
        }

        /// <summary>
        /// Value is compared by its string form when scoring and converted to an int when weights
        /// are assigned, so it should be an integer or an integer string.
        /// </summary>
        public Answer(string text, object value)
        {
            this.Text = text;
            this.Value = value;
            this.Weight = 0;
        }

        public Answer(string text, object value, double weight)
        {
            this.Text = text;
            this.Value = value;
            this.Weight = weight;
        }
    }
}
