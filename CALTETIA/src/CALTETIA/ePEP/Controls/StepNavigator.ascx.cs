using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CALTETIA.ePEP.Business;

namespace CALTETIA.ePEP.Controls
{
	/// <summary>
	/// Renders the eight step buttons, marks the current step from the requested page name and
	/// redirects to the page of a chosen step.
	/// </summary>
	public class StepNavigator : UserControl
	{
		#region Controls

		protected Label lblStepTitle;
		protected ImageButton lnkStep01;
		protected ImageButton lnkStep02;
		protected ImageButton lnkStep03;
		protected ImageButton lnkStep04;
		protected ImageButton lnkStep05;
		protected ImageButton lnkStep06;
		protected ImageButton lnkStep07;
		protected ImageButton lnkStep08;

		#endregion

		#region Public Members

		/// <summary>
		/// Define and organize the ePEP steps
		/// </summary>
		public enum Step
		{
			/// <summary>
			/// Step 1 - Case Information
			/// </summary>
			One = 1,
			/// <summary>
			/// Step 2 - Energy Use &amp; System Resource
			/// </summary>
			Two = 2,
			/// <summary>
			/// Step 3 Scorecards - Management &amp; Operations
			/// </summary>
			Three = 3,
			/// <summary>
			/// Step 4 - Product Information
			/// </summary>
			Four = 4,
			/// <summary>
			/// Step 5 - Supplied Energy Resource
			/// </summary>
			Five = 5,
			/// <summary>
			/// Step 6 - Energy Use &amp; Distribution Resource
			/// </summary>
			Six = 6,
			/// <summary>
			///  Step 7 - System Scorecard &amp; Substeps &amp; Savings &amp; Operations
			/// </summary>
			Seven = 7,
			/// <summary>
			/// Step 8 - Report
			/// </summary>
			Eight = 8
		}


		/// <summary>
		/// Get the ePEP current step via the Page Name
		/// </summary>
		public Step CurrentStep
		{
			get
			{
				// The match is on the lower-cased file name only, so "/App/Report.ASPX?x=1" and
				// "Report.aspx" both map to step eight.
				switch (GetLowerCasePageName())
				{
					case "caseinformation.aspx": return Step.One;
					case "energyuse.aspx": return Step.Two;
					case "scorecards.aspx": return Step.Three;
					case "productioninfo.aspx": return Step.Four;
					case "suppliedenergy.aspx": return Step.Five;
					case "energydistribution.aspx": return Step.Six;
					case "savingops.aspx": return Step.Seven;
					case "report.aspx": return Step.Eight;
					// Any page not listed, including pages hosting this control that are not
					// wizard steps, is treated as step one.
					default: return StepNavigator.Step.One;
				}
			}
		}

		/// <summary>
		/// Enable / Disable step navigation ImageButtons
		/// </summary>
		public bool Enabled
		{
			get {
				// When nothing has been stored yet, the buttons default to enabled.
				return ViewState["StepNavEnabled"] == null ? true : Convert.ToBoolean(ViewState["StepNavEnabled"]);
			}
			set {
				ViewState["StepNavEnabled"] = value;
			}
		}


		/// <summary>
		/// Step changed event handler
		/// </summary>
		public event CommandEventHandler StepChanged;


		#endregion

		#region Private Methods

		/// <summary>
		/// get the lower case page name with extension
		/// </summary>
		/// <returns>nam of the current page</returns>
		private string GetLowerCasePageName()
		{
			// AbsolutePath carries no query string, so the file name taken from it is the bare
			// page name.
			string pageName = HttpContext.Current.Request.Url.AbsolutePath;
			return Path.GetFileName(pageName).ToLower();
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Initialize the LinkButton images
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void Page_Load(object sender, EventArgs e) {
			// Every button is reset to its plain image first, so that only the current step's
			// button shows the selected image below.
			lnkStep01.ImageUrl = "../Images/nav_step1.gif";
			lnkStep02.ImageUrl = "../Images/nav_step2.gif";
			lnkStep03.ImageUrl = "../Images/nav_step3.gif";
			lnkStep04.ImageUrl = "../Images/nav_step4.gif";
			lnkStep05.ImageUrl = "../Images/nav_step5.gif";
			lnkStep06.ImageUrl = "../Images/nav_step6.gif";
			lnkStep07.ImageUrl = "../Images/nav_step7.gif";
			lnkStep08.ImageUrl = "../Images/nav_step8.gif";

			// find text for current step
			switch (CurrentStep) {
				case Step.One:
					lblStepTitle.Text = Resources.EPEP_CaseInformation.Step;
					// show selected image
					lnkStep01.ImageUrl = "../Images/nav_step1_selected.gif";
					break;
				case Step.Two:
					lblStepTitle.Text = Resources.EPEP_EnergyUseSysResource.Step;
					// show selected image
					lnkStep02.ImageUrl = "../Images/nav_step2_selected.gif";
					break;
				case Step.Three:
					lblStepTitle.Text = Resources.EPEP_Scorecards.Step;
					// show selected image
					lnkStep03.ImageUrl = "../Images/nav_step3_selected.gif";
					break;
				case Step.Four:
					lblStepTitle.Text = Resources.EPEP_ProductInformation.Step;
					// show selected image
					lnkStep04.ImageUrl = "../Images/nav_step4_selected.gif";
					break;
				case Step.Five:
					lblStepTitle.Text = Resources.EPEP_SuppliedEnergyResource.Step;
					// show selected image
					lnkStep05.ImageUrl = "../Images/nav_step5_selected.gif";
					break;
				case Step.Six:
					lblStepTitle.Text = Resources.EPEP_EnergyUseDistributionResource.Step;
					// show selected image
					lnkStep06.ImageUrl = "../Images/nav_step6_selected.gif";
					break;
				case Step.Seven:
					lblStepTitle.Text = Resources.EPEP_SavingOps.Step;
					// show selected image
					lnkStep07.ImageUrl = "../Images/nav_step7_selected.gif";
					break;
				case Step.Eight:
					lblStepTitle.Text = Resources.ePEPReportResource.Result;
					// show selected image
					lnkStep08.ImageUrl = "../Images/nav_step8_selected.gif";
					break;
			}

		}


		/// <summary>
		/// Data bind this control to the current step
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDataBinding(EventArgs e) {
			base.OnDataBinding(e);

			// This takes effect only when the control is data bound; setting Enabled alone does
			// not change the buttons until DataBind runs.
			lnkStep01.Enabled = Enabled;
			lnkStep02.Enabled = Enabled;
			lnkStep03.Enabled = Enabled;
			lnkStep04.Enabled = Enabled;
			lnkStep05.Enabled = Enabled;
			lnkStep06.Enabled = Enabled;
			lnkStep07.Enabled = Enabled;
			lnkStep08.Enabled = Enabled;
		}


		/// <summary>
		/// Handle the ImageButton click event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void lnkStep_Click(object sender, CommandEventArgs e) {
			if (e != null) {
				// CommandArgument must be the step number as text ("1" to "8"). A value outside
				// that range casts to an undefined Step and ends up on the first page.
				Step newStep = (Step)(Convert.ToInt32(e.CommandArgument));
				ChangeStep(newStep, sender, e);
			}
		}


		/// <summary>
		/// Go to a specified step
		/// </summary>
		/// <param name="newStep"></param>
		public void ChangeStep(Step newStep) {
			// This is for code-triggered navigation, so handlers of StepChanged receive null for
			// both sender and arguments.
			ChangeStep(newStep, null, null);
		}

		/// <summary>
		/// Go to a specified step
		/// </summary>
		/// <param name="newStep"></param>
		private void ChangeStep(Step newStep, object sender, CommandEventArgs e) {

			// trigger the changed event
			if (StepChanged != null) {
				// Handlers run before the redirect, so they can save the current page's state.
				// Response.Redirect ends the request afterwards, and code after the call to
				// ChangeStep does not run.
				StepChanged(sender, e);
			}

			// This default covers any Step value not matched below, so an unknown step goes to the
			// first page.
			string pageName = "CaseInformation.aspx";

			// go to the target page
			switch (newStep) {
				case Step.One:
					pageName = "CaseInformation.aspx";
					break;
				case Step.Two:
					pageName = "EnergyUse.aspx";
					break;
				case Step.Three:
					pageName = "Scorecards.aspx";
					break;
				case Step.Four:
					pageName = "ProductionInfo.aspx";
					break;
				case Step.Five:
					pageName = "SuppliedEnergy.aspx";
					break;
				case Step.Six:
					pageName = "EnergyDistribution.aspx";
					break;
				case Step.Seven:
					pageName = "SavingOps.aspx";
					break;
				case Step.Eight:
					pageName = "Report.aspx";
					break;
			}

			// The page name is relative, so the target pages must sit in the same folder as the
			// page hosting this control.
			Response.Redirect(pageName);			
		}

		#endregion

	}
}
