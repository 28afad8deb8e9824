using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using System.Web.UI.WebControls;

using CALTETIA.ePEP.Business;
using static CALTETIA.ePEP.Business.Question;
using DevExpress.Web.ASPxEditors;

namespace CALTETIA.ePEP.Controls
{
	#region Classes QnA.ascx

	[ParseChildren(true), PersistChildren(false)]
	public class QnA : System.Web.UI.UserControl
	{
		#region Variables

		protected HtmlGenericControl title;
		protected ASPxLabel lblTitle;
		protected HtmlGenericControl divQA;
		protected ASPxLabel lblQuestion;
		protected PlaceHolder plTooltip;
		protected ASPxListBox chkAnswer;
		protected ASPxRadioButtonList rdAnswer;
		protected ASPxTextBox txtAnswer;

		#endregion

		#region Events

		#endregion

		#region Methods

		#endregion

		#region Properties

		#region Protected Properties

		#endregion

		#region Public Properties

		public AnswerType Type
		{
			get 
			{
				// RadioButtonList is the default when no type has been set.
				if (this.ViewState["QnA_Type"] == null)
					return AnswerType.RadioButtonList;
				else
					return (AnswerType)this.ViewState["QnA_Type"];
			}
			set { this.ViewState["QnA_Type"] = value; }
		}

		public object Answer
		{
			get 
			{
				return this.ViewState["QnA_Answer"];
			}
			set { this.ViewState["QnA_Answer"] = value; }
			
		}

		public List<Answer> PossibleAnswers
		{
			get
			{
				// When nothing is stored, a new empty list is returned. Adding to that list is not
				// kept; assign the whole list through the setter.
				if (this.ViewState["QnA_PossibleAnswers"] == null)
					return new List<Answer>(); 
				else
					return (List<Answer>)this.ViewState["QnA_PossibleAnswers"];
			}
			set { this.ViewState["QnA_PossibleAnswers"] = value; }
		}

		public int QuestionID
		{
			get
			{
				if (this.ViewState["QnA_QuestionID"] == null)
					return 0;
				else
					return (int) this.ViewState["QnA_QuestionID"];
			}
			set { this.ViewState["QnA_QuestionID"] = value; }
		}

		public string Tag
		{
			get { return Convert.ToString(this.ViewState["QnA_QuestionTag"]); }
			set { this.ViewState["QnA_QuestionTag"] = value; }
		}

		#region MetaData

		[Category("Text")]
		public string TitleText
		{
			get { return lblTitle.Text; }
			set { lblTitle.Text = value; }
		}

		[Category("Text")]
		public string QuestionText
		{
			get { return lblQuestion.Text; }
			set { lblQuestion.Text = value; }
		}

		[Category("Appearance")]
		public bool IsChild
		{
			get 
			{
				if (this.ViewState["QnA_IsChild"] == null)
					return false;
				else
					return Convert.ToBoolean(this.ViewState["QnA_IsChild"]);
			}
			set { this.ViewState["QnA_IsChild"] = value; }
		}

		[Category("Appearance")]
		public Unit? Height
		{
			get
			{
				if (this.ViewState["QnA_Height"] == null)
					return null;
				else
					return (Unit)this.ViewState["QnA_Height"];
			}
			set { this.ViewState["QnA_Height"] = value; }
		}

		[Category("Appearance")]
		public bool HasTooltip
		{
			get 
			{
				if (this.ViewState["QnA_HasTooltip"] == null)
					return false;
				else
					return Convert.ToBoolean(this.ViewState["QnA_HasTooltip"]);
			}
			set {this.ViewState["QnA_HasTooltip"] = value; }
		}

		[Category("Appearance")]
		public RepeatDirection RadioRepeatDirection
		{
			get
			{
				if (this.ViewState["QnA_RadioRepeatDirection"] == null)
					return RepeatDirection.Horizontal; 
				else
					return (RepeatDirection)this.ViewState["QnA_RadioRepeatDirection"];
			}
			set { this.ViewState["QnA_RadioRepeatDirection"] = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Always),
				DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
				PersistenceMode(PersistenceMode.InnerProperty)]
		public ClientSideEventList ClientSideEvents
		{
			get
			{
				// A new empty instance is stored when nothing is, so what callers set on it is kept.
				if (this.ViewState["QnA_ClientSideEvents"] == null)
					this.ViewState["QnA_ClientSideEvents"] = new ClientSideEventList();
				return (ClientSideEventList)this.ViewState["QnA_ClientSideEvents"];
			}
			set { this.ViewState["QnA_ClientSideEvents"] = value; }
		}

		[PersistenceMode(PersistenceMode.InnerProperty),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
			EditorBrowsable(EditorBrowsableState.Always)]
		public ValidationSettings ValidationSettings
		{
			get
			{
				// A new instance with default settings is stored when nothing is, so what callers
				// set on it is kept.
				if (this.ViewState["QnA_ValidationSettings"] == null)
					this.ViewState["QnA_ValidationSettings"] = new ValidationSettings();
				return (ValidationSettings)this.ViewState["QnA_ValidationSettings"];
			}
			set { this.ViewState["QnA_ValidationSettings"] = value; }
		}

		#endregion

		#endregion

		#endregion


		#region Event Handlers
		protected void Page_Load(object sender, EventArgs e)
		{
			// On postback the posted editor value is copied into Answer so it survives in
			// ViewState. None leaves the stored Answer untouched, and Header clears it.
			if (IsPostBack)
			{
				switch (this.Type)
				{
					case AnswerType.CheckBoxList:
						// This stores a List<string>, which is the shape BindAnswer expects for
						// CheckBoxList.
						Answer = chkAnswer.SelectedValues.Cast<string>().ToList();
						break;
					case AnswerType.None:
						break;
					case AnswerType.Header:
						Answer = null;
						break;
					case AnswerType.YesNo:
						Answer = rdAnswer.Value;
						break;
					case AnswerType.RadioButtonList:
						Answer = rdAnswer.Value;
						break;
					case AnswerType.Text:
						Answer = txtAnswer.Text;
						break;
				}
			}
		}
		#endregion

		#region DataBind

		/// <summary>
		/// The order matters: items must exist before BindAnswer selects them by value, and the
		/// non-child Header class set in BindPossibleAnswers has to override the class chosen in
		/// SetControlState.
		/// </summary>
		public override void DataBind()
		{
			base.DataBind();
			// Mono hooks a tag's data-binding expressions and its OnDataBinding handler in the
			// order of its attribute table, so the page's handler may have read Tag, Type and
			// PossibleAnswers before they were bound. Raised again, it sees them all.
			OnDataBinding(EventArgs.Empty);
			SetControlState();
			BindPossibleAnswers();
			BindAnswer();
			ClientEventWireup();
			ValidationWireup();
		}

		/// <summary>
		/// Displays the possible answers for the selected answer type.
		/// </summary>
		public void SetControlState()
		{
			// Reset visibility in case of DataBind doesn't get called
			this.rdAnswer.Visible = this.Type == AnswerType.RadioButtonList || this.Type == AnswerType.YesNo;
			this.chkAnswer.Visible = this.Type == AnswerType.CheckBoxList;
			this.txtAnswer.Visible = this.Type == AnswerType.Text;

			// Set radio button orientation
			this.rdAnswer.RepeatDirection = this.RadioRepeatDirection;

			// This only ever turns the title on; it is never hidden again here.
			if (!String.IsNullOrEmpty(this.TitleText))
				this.title.Visible = true;

			// Adjust the Q/A div class for a "Child" answer
			if (this.IsChild)
				this.divQA.Attributes["class"] = "ScoreCardChildQA";

			// Display the tool tip image if a tooltips are defined.
			if (HasTooltip)
			{
				HtmlGenericControl link = new HtmlGenericControl("a");
				// The link points at the fragment named by Tag, so Tag must match the id of the
				// tooltip target on the page.
				link.Attributes.Add("href", String.Format("#{0}", Tag));
				link.Attributes.Add("class", "tooltip");
				link.InnerHtml = "<img src=\"Images/i_tooltip.png\" height=\"16px\" width=\"16px\" />";

				// Clearing first keeps a repeated DataBind from adding a second tooltip link.
				this.plTooltip.Controls.Clear();
				this.plTooltip.Controls.Add(link);
				this.plTooltip.Visible = true;
			}

			// Display the div only if there is a question or there are possible answers
			this.divQA.Visible = !String.IsNullOrEmpty(this.QuestionText) || this.PossibleAnswers.Count > 0;
		}

		/// <summary>
		/// Binds each set of possible answers to their containers based on the AnswerType.
		/// </summary>
		private void BindPossibleAnswers()
		{
			// A text box has no list of options to fill.
			if (this.Type == AnswerType.Text)
				return;

			switch (this.Type)
			{
				case AnswerType.Header:
					if (!IsChild)
					{
						// Adjust the Q/A div class for a "Parent" answer
						this.divQA.Attributes["class"] = "ScoreCardParentQA";

						// A top-level Header keeps the parent style and needs no items. A child
						// Header falls through with its class left as SetControlState set it.
						return;
					}
					break;
				case AnswerType.CheckBoxList:
					chkAnswer.Items.Clear();

					foreach (Answer option in PossibleAnswers)
						chkAnswer.Items.Add(option.Text, option.Value);

					// Without an explicit Height, the list is sized at 21 px per item, so 4
					// answers give 84 px and an empty list gives 0 px.
					chkAnswer.Height = (Height != null) ? Height.Value : Unit.Pixel(21 * chkAnswer.Items.Count);
					
					break;
				// YesNo and RadioButtonList share the same rdAnswer editor and fill it the
				// same way.
				case AnswerType.YesNo:
					rdAnswer.Items.Clear();

					foreach (Answer option in PossibleAnswers)
						rdAnswer.Items.Add(option.Text, option.Value);

					break;
				case AnswerType.RadioButtonList:
					rdAnswer.Items.Clear();

					foreach (Answer option in PossibleAnswers)
						rdAnswer.Items.Add(option.Text, option.Value);

					break;
			}
			
		}

		/// <summary>
		/// Sets the answer based off it's specific type.
		/// </summary>
		private void BindAnswer()
		{
			if (this.Answer != null)
			{
				switch (this.Type)
				{
					case AnswerType.None:
						break;
					case AnswerType.CheckBoxList:
						// For CheckBoxList, Answer must hold a List<string>. Values with no
						// matching item are skipped rather than raising an error.
						List<string> answers = Answer as List<string>;

						foreach (string answer in answers)
							if (chkAnswer.Items.FindByValue(answer) != null)
								chkAnswer.Items.FindByValue(answer).Selected = true;

						break;
					case AnswerType.YesNo:
						// An Answer that matches no item leaves every radio button unselected.
						if (rdAnswer.Items.FindByValue(this.Answer) != null)
							rdAnswer.Items.FindByValue(this.Answer).Selected = true;

						break;
					case AnswerType.RadioButtonList:
						if (rdAnswer.Items.FindByValue(this.Answer) != null)
							rdAnswer.Items.FindByValue(this.Answer).Selected = true;

						break;
					case AnswerType.Text:
						txtAnswer.Text = Convert.ToString(this.Answer);

						break;
				}
			}
		}

		private void ClientEventWireup()
		{
			if (this.ClientSideEvents == null)
				return;

			if (this.Type == AnswerType.CheckBoxList)
				chkAnswer.ClientSideEvents.SelectedIndexChanged = ClientSideEvents.SelectedIndexChanged;
			else if (this.Type == AnswerType.YesNo || this.Type == AnswerType.RadioButtonList)
				rdAnswer.ClientSideEvents.SelectedIndexChanged = ClientSideEvents.SelectedIndexChanged;
			else if (this.Type == AnswerType.Text)
				txtAnswer.ClientSideEvents.TextChanged = ClientSideEvents.TextChanged;

			// The validation handler goes to all three editors whatever the Type, while the change
			// handlers above go only to the visible one.
			chkAnswer.ClientSideEvents.Validation = ClientSideEvents.Validation;
			rdAnswer.ClientSideEvents.Validation = ClientSideEvents.Validation;
			txtAnswer.ClientSideEvents.Validation = ClientSideEvents.Validation;
		}

		private void ValidationWireup()
		{
			if (this.ValidationSettings == null)
				return;

			if (this.Type == AnswerType.Text)
			{
				this.txtAnswer.ValidationSettings.RequiredField.IsRequired = this.ValidationSettings.IsRequired;
				this.txtAnswer.ValidationSettings.RequiredField.ErrorText = this.ValidationSettings.RequiredErrorMessage;
				
				// Only the text box gets a regular expression, since list editors have nothing to
				// match against.
				this.txtAnswer.ValidationSettings.RegularExpression.ValidationExpression = this.ValidationSettings.RegularExpression;
				this.txtAnswer.ValidationSettings.RegularExpression.ErrorText = this.ValidationSettings.RegularExpressionErrorMessage;

				this.txtAnswer.ValidationSettings.ValidationGroup = this.ValidationSettings.ValidationGroup;
			}
			else if (this.Type == AnswerType.CheckBoxList)
			{
				this.chkAnswer.ValidationSettings.RequiredField.IsRequired = this.ValidationSettings.IsRequired;
				this.chkAnswer.ValidationSettings.RequiredField.ErrorText = this.ValidationSettings.RequiredErrorMessage;

				this.chkAnswer.ValidationSettings.ValidationGroup = this.ValidationSettings.ValidationGroup;
			}
			else if (this.Type == AnswerType.YesNo || this.Type == AnswerType.RadioButtonList)
			{
				this.rdAnswer.ValidationSettings.RequiredField.IsRequired = this.ValidationSettings.IsRequired;
				this.rdAnswer.ValidationSettings.RequiredField.ErrorText = this.ValidationSettings.RequiredErrorMessage;

				this.rdAnswer.ValidationSettings.ValidationGroup = this.ValidationSettings.ValidationGroup;
			}
		}
		#endregion
	}

#region ClientSideEvents Properties Series
	[Serializable]
	public class ClientSideEventList : INamingContainer
	{
		[PersistenceMode(PersistenceMode.Attribute), NotifyParentProperty(true)]
		public string SelectedIndexChanged { get; set; }

		[PersistenceMode(PersistenceMode.Attribute), NotifyParentProperty(true)]
		public string TextChanged { get; set; }

		[PersistenceMode(PersistenceMode.Attribute), NotifyParentProperty(true)]
		public string Validation { get; set; }
	}

	[Serializable]
	public class ValidationSettings
	{
		[PersistenceMode(PersistenceMode.Attribute), NotifyParentProperty(true)]
		public bool IsRequired { get; set; }

		[PersistenceMode(PersistenceMode.Attribute), NotifyParentProperty(true)]
		public string RequiredErrorMessage { get; set; }

		[PersistenceMode(PersistenceMode.Attribute), NotifyParentProperty(true)]
		public string RegularExpression { get; set; }

		[PersistenceMode(PersistenceMode.Attribute), NotifyParentProperty(true)]
		public string RegularExpressionErrorMessage { get; set; }

		[PersistenceMode(PersistenceMode.Attribute), NotifyParentProperty(true)]
		public string ValidationGroup { get; set; }
	}
	#endregion

	#endregion
}
