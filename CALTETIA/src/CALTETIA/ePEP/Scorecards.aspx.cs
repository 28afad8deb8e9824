/*
 * Runs the scorecard step of a case: it rebuilds the case from CurrentCaseXML on every request,
 * shows one collapsible question panel per energy system the case has selected, and binds each
 * panel's repeater to the questions of the matching scorecard. Per-panel DataBinding handlers
 * attach validation, layout and client scripts to each QnA control. In the CHP panel, changing
 * certain answers triggers a pnlCHP2 callback, and SetControlState then re-decides which dependent
 * questions are visible. Next and Save first copy the answers from the repeaters into the case
 * with UpdateScoreCards and only then serialize it. Reset buttons clear one scorecard and rebind
 * its panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Data;
using System.Web.UI.HtmlControls;
using CALTETIA.ePEP.Business;
using CALTETIA.ePEP.Controls;
using DevExpress.Web.ASPxEditors;
using System.Web.Services;
using ALMELIX.Utilities.Business;
using ALMELIX.Utilities.Models;

namespace CALTETIA.ePEP
{
    public partial class Scorecards : BasePage
    {
        /// <summary>
        /// Case for the current request only; Page_Load recreates it from CurrentCaseXML each time,
        /// so changes survive a postback only if written back to CurrentCaseXML or held in the page
        /// controls.
        /// </summary>
        CaseFile _currentCase;

        #region Events

        /// <summary>
        /// Handles the initial GET and every postback or callback. Binding, visibility and
        /// auto-expansion happen only on the first request; the case-info header and the FancyBox
        /// and collapsible-panel scripts are applied on every request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs before the case is loaded, so an expired session is redirected before
            // CurrentCaseID or CurrentCaseXML is read.
            SessionExpiredRedirect();

            _currentCase = new CaseFile(CurrentCaseID.Value, Username);
            // Loading from the XML string replaces whatever the constructor set, so this XML is
            // what the page works from.
            _currentCase.LoadFromXml(CurrentCaseXML);

            // On postbacks and callbacks the repeaters are not re-bound here, so their items and
            // the answers typed into them come from the restored page state and are read later by
            // UpdateScoreCards.
            if (!IsPostBack && !IsCallback)
            {
                // Must run before the divX.Visible checks below, since those checks decide which
                // repeaters are bound at all; a hidden panel's repeater stays empty.
                SetVisibility();

                //Bind our questions in each panel
                rptGMQuestions.DataSource = _currentCase.GeneralManagementScorecard.Questions;
                rptGMQuestions.DataBind();

                // A scorecard with no answers yet has its panel opened on load; each panel uses
                // its own script key so ScriptManager registers all of them instead of dropping
                // ones with a repeated key.
                if (!_currentCase.GeneralManagementScorecard.HasAnswers())
                {
                    System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "expandPanelGM", ScriptExpandPanel(divGM.ClientID), true);
                }

                if (divCHP.Visible)
                {
                    rptCHPQuestions.DataSource = _currentCase.CHPScorecard.Questions;
                    rptCHPQuestions.DataBind();

                    if (!_currentCase.CHPScorecard.HasAnswers())
                    {
                        System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "expandPanelCHP", ScriptExpandPanel(divCHP.ClientID), true);
                    }

                    // Re-runs the FancyBox script after each pnlCHP2 callback, because the
                    // callback re-renders the panel's content and the earlier setup no longer
                    // applies to it.
                    pnlCHP2.ClientSideEvents.EndCallback = "function(s,e){" + ScriptFancyBox() + "}";
                }

                if (divCA.Visible)
                {
                    rptCAQuestions.DataSource = _currentCase.CompressedAirScorecard.Questions;
                    rptCAQuestions.DataBind();
                    if (!_currentCase.CompressedAirScorecard.HasAnswers())
                    {
                        System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "expandPanelCA", ScriptExpandPanel(divCA.ClientID), true);
                    }
                }

                if (divPC.Visible)
                {
                    rptPCQuestions.DataSource = _currentCase.ProcessCoolingScorecard.Questions;
                    rptPCQuestions.DataBind();
                    if (!_currentCase.ProcessCoolingScorecard.HasAnswers())
                    {
                        System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "expandPanelPC", ScriptExpandPanel(divPC.ClientID), true);
                    }
                }

                if (divPH.Visible)
                {
                    rptPHQuestions.DataSource = _currentCase.ProcessHeatingScorecard.Questions;
                    rptPHQuestions.DataBind();
                    if (!_currentCase.ProcessHeatingScorecard.HasAnswers())
                    {
                        System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "expandPanelPH", ScriptExpandPanel(divPH.ClientID), true);
                    }
                }

                if (divPumps.Visible)
                {
                    rptPumpsQuestions.DataSource = _currentCase.PumpsScorecard.Questions;
                    rptPumpsQuestions.DataBind();
                    if (!_currentCase.PumpsScorecard.HasAnswers())
                    {
                        System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "expandPanelPumps", ScriptExpandPanel(divPumps.ClientID), true);
                    }
                }

                if (divSGE.Visible)
                {
                    rptSGEQuestions.DataSource = _currentCase.SteamGenerationScorecard.Questions;
                    rptSGEQuestions.DataBind();
                    if (!_currentCase.SteamGenerationScorecard.HasAnswers())
                    {
                        System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "expandPanelSGE", ScriptExpandPanel(divSGE.ClientID), true);
                    }
                }

                // Runs after the CHP repeater is bound, so the dependent CHP questions start with
                // the visibility that their saved answers call for.
                SetControlState();
                System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "ScrollUp", ScriptScrollToTop(), true);
            }

            // Case Info section
            caseInfo.CaseStatus = (ApplicationOnline && LoggedIn && !CurrentCaseReadOnly) 
                ? CaseInfoDisplay.Status.Online 
                : CaseInfoDisplay.Status.Offline;
            // Set on every request, so the header stays filled after postbacks. The status is
            // Online only when the application is online, the user is logged in and the case is
            // not read-only, the same test btnNext_Click uses before saving to the server.
            caseInfo.CaseName = CurrentCaseName;
            caseInfo.ShowOfflineTooltip = true;

            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "FancyBox", ScriptFancyBox(), true);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "CollapsePanel", ScriptCollapsiblePanel(), true);
        }

        /// <summary>
        /// Called once for each QnA in the CHP repeater as it binds; it picks behaviour by the
        /// question's Tag, compared case-insensitively. The cast throws if the sender is not a QnA.
        /// </summary>
        protected void ucQnA_CHP_DataBinding(object sender, EventArgs e)
        {
            QnA ucQnA = (QnA)sender;

            if (ucQnA.Tag.Equals("CHPComponentsID", StringComparison.InvariantCultureIgnoreCase))
            {
                // Changing the components answer calls back pnlCHP2, whose handler runs
                // SetControlState, so the dependent questions show or hide without a full
                // postback.
                ucQnA.ClientSideEvents.SelectedIndexChanged = "function(s,e){ pnlCHP2.PerformCallback(); }";
                ucQnA.HasTooltip = true;
            }

            if (ucQnA.Tag.Equals("ExportPowertoGrid", StringComparison.InvariantCultureIgnoreCase))
            {
                // This answer decides whether PercentImportedPowerCost is visible, so it also
                // triggers the panel callback.
                ucQnA.ClientSideEvents.SelectedIndexChanged = "function(s,e){ pnlCHP2.PerformCallback(); }";
            }

            if (ucQnA.Tag.Equals("UnplannedTripsperYear", StringComparison.InvariantCultureIgnoreCase))
            {
                // Pairs a digits-only pattern with the whole-number error message; on a failed
                // check the client handler below opens the CHP panel if it is collapsed.
                ucQnA.ValidationSettings.RegularExpression = "^((\\d)?)+$";
                ucQnA.ValidationSettings.RegularExpressionErrorMessage = Resources.EPEP_Err.Err_WholeNumber;
                ucQnA.ClientSideEvents.Validation = ScriptExpandErrorPanel(divCHP.ClientID);
                ucQnA.HasTooltip = true;
            }

            if (ucQnA.Tag.Equals("CogenOperatingStreamFactor", StringComparison.InvariantCultureIgnoreCase))
            {
                // Pairs the percent pattern with the percent error message; the same pattern and
                // handler are used for the next two tags.
                ucQnA.ValidationSettings.RegularExpression = "^(100)|((\\d{1,2})?(\\.\\d+)?)$";
                ucQnA.ValidationSettings.RegularExpressionErrorMessage = Resources.EPEP_Err.Err_Percent;
                ucQnA.ClientSideEvents.Validation = ScriptExpandErrorPanel(divCHP.ClientID);
            }

            if (ucQnA.Tag.Equals("CogenLoadFactor", StringComparison.InvariantCultureIgnoreCase))
            {
                ucQnA.ValidationSettings.RegularExpression = "^(100)|((\\d{1,2})?(\\.\\d+)?)$";
                ucQnA.ValidationSettings.RegularExpressionErrorMessage = Resources.EPEP_Err.Err_Percent;
                ucQnA.ClientSideEvents.Validation = ScriptExpandErrorPanel(divCHP.ClientID);
            }

            if (ucQnA.Tag.Equals("PercentImportedPowerCost", StringComparison.InvariantCultureIgnoreCase))
            {
                ucQnA.ValidationSettings.RegularExpression = "^(100)|((\\d{1,2})?(\\.\\d+)?)$";
                ucQnA.ValidationSettings.RegularExpressionErrorMessage = Resources.EPEP_Err.Err_Percent;
                ucQnA.ClientSideEvents.Validation = ScriptExpandErrorPanel(divCHP.ClientID);
            }

            if (ucQnA.Tag.Equals("BoilersorHRSGID", StringComparison.InvariantCultureIgnoreCase))
            {
                ucQnA.HasTooltip = true;
            }
        }

        /// <summary>
        /// Applies to each Process Cooling question. Radio lists with more than two choices stack
        /// vertically, so a three-option list is vertical and a two-option list keeps the default
        /// direction. Text answers get a numeric pattern with the cooling-specific error message.
        /// </summary>
        protected void ucQnA_PC_DataBinding(object sender, EventArgs e)
        {
            QnA ucQnA = sender as QnA;
            if (ucQnA != null)
            {
                if (ucQnA.Type == Question.AnswerType.RadioButtonList)
                {
                    if (ucQnA.PossibleAnswers.Count > 2)
                    {
                        ucQnA.RadioRepeatDirection = RepeatDirection.Vertical;
                    }
                }
                else if (ucQnA.Type == Question.AnswerType.Text)
                {
                    ucQnA.ValidationSettings.RegularExpression = "^(100)|((\\d{1,2})?(\\.\\d+)?)$";
                    ucQnA.ValidationSettings.RegularExpressionErrorMessage = Resources.EPEP_Scorecards.PC_Number_Error;
                    ucQnA.ClientSideEvents.Validation = ScriptExpandErrorPanel(divPC.ClientID);
                }

                if (ucQnA.Tag.Equals("CoolingParametersID", StringComparison.InvariantCultureIgnoreCase))
                {
                    ucQnA.HasTooltip = true;
                }
            }
        }

        /// <summary>
        /// Sizes the flue-gas recovery question at 37 pixels per possible answer, so four answers
        /// give a height of 148 pixels.
        /// </summary>
        protected void ucQnA_PH_DataBinding(object sender, EventArgs e)
        {
            QnA ucQnA = sender as QnA;
            if (ucQnA != null)
            {
                if (ucQnA.Tag.Equals("FlueGasHeatRecoveryTypeID", StringComparison.InvariantCultureIgnoreCase))
                {
                    ucQnA.Height = Unit.Pixel(ucQnA.PossibleAnswers.Count * 37);
                }
            }
        }

        /// <summary>
        /// Every radio-list question in the Steam Generation panel is laid out vertically, whatever
        /// its number of choices.
        /// </summary>
        protected void ucQnA_SGE_DataBinding(object sender, EventArgs e)
        {
            QnA ucQnA = sender as QnA;
            if (ucQnA != null && ucQnA.Type == Question.AnswerType.RadioButtonList)
            {
                ucQnA.RadioRepeatDirection = RepeatDirection.Vertical;
            }
        }

        /// <summary>
        /// Every Pumps question, whatever its type, gets a client validation handler that opens the
        /// Pumps panel when an entry fails validation.
        /// </summary>
        protected void ucQnA_Pumps_DataBinding(object sender, EventArgs e)
        {
            QnA ucQnA = sender as QnA;
            if (ucQnA != null)
            {
                ucQnA.ClientSideEvents.Validation = ScriptExpandErrorPanel(divPumps.ClientID);
            }
        }

        /// <summary>
        /// Raised by the client PerformCallback calls set up in ucQnA_CHP_DataBinding; it only
        /// re-applies CHP visibility from the answers currently in the controls.
        /// </summary>
        protected void pnlCHP2_Callback(object sender, DevExpress.Web.ASPxClasses.CallbackEventArgsBase e)
        {
            SetControlState();
        }
        #endregion

        #region ResetButtons

        /// <summary>
        /// Each reset handler follows the same pattern: clear one scorecard's answers, rebind its
        /// repeater so the cleared values show, then collapse every panel and open only this one.
        /// The reset is not written to CurrentCaseXML here; the cleared controls carry it until
        /// Next or Save reads them through UpdateScoreCards.
        /// </summary>
        protected void btnResetGM_Click(object sender, EventArgs e)
        {
            _currentCase.GeneralManagementScorecard.ResetAnswers();
            rptGMQuestions.DataSource = _currentCase.GeneralManagementScorecard.Questions;
            rptGMQuestions.DataBind();

            // Registered before the expand script, so the page first closes all panels and then
            // opens this one.
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "collapseAllPanels", ScriptCollapsePanels(), true);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "expandThisPanel", ScriptExpandPanel(divGM.ClientID), true);            
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "CollapsiblePanels", ScriptCollapsiblePanel(), true);
        }

        protected void btnResetCHP_Click(object sender, EventArgs e)
        {
            _currentCase.CHPScorecard.ResetAnswers();
            rptCHPQuestions.DataSource = _currentCase.CHPScorecard.Questions;
            rptCHPQuestions.DataBind();
            // Rebinding recreates the CHP controls, so the dependent questions must be shown or
            // hidden again to match the now-empty answers.
            SetControlState();

            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "collapseAllPanels", ScriptCollapsePanels(), true);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "expandThisPanel", ScriptExpandPanel(divCHP.ClientID), true);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "CollapsiblePanels", ScriptCollapsiblePanel(), true);
        }

        protected void btnResetCA_Click(object sender, EventArgs e)
        {
            _currentCase.CompressedAirScorecard.ResetAnswers();
            rptCAQuestions.DataSource = _currentCase.CompressedAirScorecard.Questions;
            rptCAQuestions.DataBind();

            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "collapseAllPanels", ScriptCollapsePanels(), true);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "expandThisPanel", ScriptExpandPanel(divCA.ClientID), true);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "CollapsiblePanels", ScriptCollapsiblePanel(), true);
        }

        protected void btnResetPC_Click(object sender, EventArgs e)
        {
            _currentCase.ProcessCoolingScorecard.ResetAnswers();
            rptPCQuestions.DataSource = _currentCase.ProcessCoolingScorecard.Questions;
            rptPCQuestions.DataBind();

            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "collapseAllPanels", ScriptCollapsePanels(), true);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "expandThisPanel", ScriptExpandPanel(divPC.ClientID), true);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "CollapsiblePanels", ScriptCollapsiblePanel(), true);
        }

        protected void btnResetPH_Click(object sender, EventArgs e)
        {
            _currentCase.ProcessHeatingScorecard.ResetAnswers();
            rptPHQuestions.DataSource = _currentCase.ProcessHeatingScorecard.Questions;
            rptPHQuestions.DataBind();

            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "collapseAllPanels", ScriptCollapsePanels(), true);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "expandThisPanel", ScriptExpandPanel(divPH.ClientID), true);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "CollapsiblePanels", ScriptCollapsiblePanel(), true);
        }

        protected void btnResetPumps_Click(object sender, EventArgs e)
        {
            _currentCase.PumpsScorecard.ResetAnswers();
            rptPumpsQuestions.DataSource = _currentCase.PumpsScorecard.Questions;
            rptPumpsQuestions.DataBind();

            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "collapseAllPanels", ScriptCollapsePanels(), true);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "expandThisPanel", ScriptExpandPanel(divPumps.ClientID), true);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "CollapsiblePanels", ScriptCollapsiblePanel(), true);
        }

        protected void btnResetSGE_Click(object sender, EventArgs e)
        {
            _currentCase.SteamGenerationScorecard.ResetAnswers();
            rptSGEQuestions.DataSource = _currentCase.SteamGenerationScorecard.Questions;
            rptSGEQuestions.DataBind();

            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "collapseAllPanels", ScriptCollapsePanels(), true);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "expandThisPanel", ScriptExpandPanel(divSGE.ClientID), true);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, typeof(String), "CollapsiblePanels", ScriptCollapsiblePanel(), true);
        }

        #endregion

        #region StepNav

        /// <summary>
        /// Goes back to step two without calling UpdateScoreCards, so edits made on this page are
        /// not copied into the case.
        /// </summary>
        protected void btnPrev_Click(object sender, EventArgs e)
        {
            stepNav.ChangeStep(StepNavigator.Step.Two);
        }

        /// <summary>
        /// Builds the offline file from the current answers but does not update CurrentCaseXML or
        /// save to the server.
        /// </summary>
        protected void btnSaveXML_Click(object sender, EventArgs e)
        {
            // save user input
            UpdateScoreCards();

            // save file for offline download
            Util.StreamFileToClient(_currentCase.ConvertToXml(), "OfflineCase.EPEP");
        }

        protected void btnNext_Click(object sender, EventArgs e)
        {
            // Must run before ConvertToXml, otherwise the stored XML would hold the answers from
            // before this page's edits.
            UpdateScoreCards();

            //Save to CurrentCaseXML
            CurrentCaseXML = _currentCase.ConvertToXml();

            // save user input to server
            if (ApplicationOnline && LoggedIn && !CurrentCaseReadOnly)
            {
                // Saved only under the same conditions that show the case as Online in the header;
                // otherwise the answers live only in CurrentCaseXML.
                _currentCase.SaveToServer();
            }

            //Move to the next page
            stepNav.ChangeStep(StepNavigator.Step.Four);
        }
        #endregion

        #region PrivateMembers

        /// <summary>
        /// Reads only the first EnergySystems row. A column value of exactly 1 shows that system's
        /// panel, and null or any other value hides it, so CompressedAir = 0 hides divCA. With no
        /// rows, every panel keeps the visibility set in the markup. The General Management panel
        /// is never hidden here.
        /// </summary>
        private void SetVisibility()
        {
            if (_currentCase.EnergySystems.Rows.Count > 0)
            {
                DataRow row = _currentCase.EnergySystems.Rows[0];
                
                int? chp = Util.GetValueOrNull<int>(row["CombinedHeatAndPower"]);
                divCHP.Visible = (chp != null && chp == 1);

                int? ca = Util.GetValueOrNull<int>(row["CompressedAir"]);
                divCA.Visible = (ca != null && ca == 1);

                int? pc = Util.GetValueOrNull<int>(row["ProcessCooling"]);
                divPC.Visible = (pc != null && pc == 1);

                int? ph = Util.GetValueOrNull<int>(row["ProcessHeating"]);
                divPH.Visible = (ph != null && ph == 1);

                int? pumps = Util.GetValueOrNull<int>(row["Pumps"]);
                divPumps.Visible = (pumps != null && pumps == 1);

                int? sge = Util.GetValueOrNull<int>(row["SteamGenerationEquipment"]);
                divSGE.Visible = (sge != null && sge == 1);
            }
        }

        /// <summary>
        /// Works in two passes over the CHP repeater. The first pass collects flags from the
        /// CHPComponentsID and ExportPowertoGrid answers, and the second applies them to the
        /// dependent questions and refreshes each control. The passes are separate because a
        /// dependent question can come before its controlling question in the repeater.
        /// </summary>
        private void SetControlState()
        {
            bool steamGenerationChoices = false;
            bool hrsgOrBoilerSectionsChoices = false;
            bool hrsgStackTempsChoices = false;
            bool hrsgFiredTempsChoices = false;
            // Starts true, unlike the other flags: the condensing-pressure questions are shown
            // unless a component answer hides them.
            bool cogenCondensingPressure = true;
            bool tempVariationsChoices = false;
            bool exportPowerToGridSelected = false;

            for (int i = 0, cItems = rptCHPQuestions.Items.Count; i < cItems; i++)
            {
                QnA ucQnA = (QnA)rptCHPQuestions.Items[i].FindControl("ucQnA");
                if (ucQnA.Tag.Equals("CHPComponentsID"))
                {
                    if (ucQnA.Answer != null)
                    {
                        // The components answer is a list of selected option values. For example,
                        // the list {"293"} turns on steamGenerationChoices and
                        // hrsgStackTempsChoices, so the steam-generation, deaerator and
                        // stack-temperature questions show while the HRSG/boiler and
                        // fired-temperature ones stay hidden.
                        List<string> answerList = ucQnA.Answer as List<string>;
                        if (answerList.Contains("291"))
                        {
                            tempVariationsChoices = true;
                        }
                        if (answerList.Contains("293"))
                        {
                            steamGenerationChoices = true;
                            hrsgStackTempsChoices = true;
                        }
                        // Option "294" turns on every HRSG-related flag, including the ones "293"
                        // leaves off.
                        if (answerList.Contains("294"))
                        {
                            steamGenerationChoices = true;
                            hrsgOrBoilerSectionsChoices = true;
                            hrsgStackTempsChoices = true;
                            hrsgFiredTempsChoices = true;
                        }
                        // Selecting "297" hides TurbineAtLowLoad and CogenCondensingPressureID;
                        // selecting nothing leaves them visible.
                        if (answerList.Contains("297"))
                        {
                            cogenCondensingPressure = false;
                        }
                    }
                }

                if (ucQnA.Tag.Equals("ExportPowertoGrid"))
                {
                    // The percent-of-imported-power question shows only when the export answer
                    // converts to the string "1".
                    exportPowerToGridSelected = (Convert.ToString(ucQnA.Answer) == "1");
                }
            }

            for (int i = 0, cItems = rptCHPQuestions.Items.Count; i < cItems; i++)
            {
                QnA ucQnA = (QnA)rptCHPQuestions.Items[i].FindControl("ucQnA");

                // hide/show controls
                if (ucQnA != null)
                {
                    if (ucQnA.Tag.Equals("SteamGenerationLevelsID", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ucQnA.Visible = steamGenerationChoices;
                    }
                    else if (ucQnA.Tag.Equals("DearatorTypeID", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ucQnA.Visible = steamGenerationChoices;
                    }
                    else if (ucQnA.Tag.Equals("HRSGatMaximum", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ucQnA.Visible = hrsgOrBoilerSectionsChoices;
                    }
                    else if (ucQnA.Tag.Equals("BoilersorHRSGID", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ucQnA.Visible = hrsgOrBoilerSectionsChoices;
                    }
                    else if (ucQnA.Tag.Equals("HRSGStackTemperatureID", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ucQnA.Visible = hrsgStackTempsChoices;
                    }
                    else if (ucQnA.Tag.Equals("HRSGFiredTemperatureID", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ucQnA.Visible = hrsgFiredTempsChoices;
                    }
                    else if (ucQnA.Tag.Equals("TurbineAtLowLoad", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ucQnA.Visible = cogenCondensingPressure;
                    }
                    else if (ucQnA.Tag.Equals("CogenCondensingPressureID", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ucQnA.Visible = cogenCondensingPressure;
                    }
                    else if (ucQnA.Tag.Equals("HRSGSuppliesCooling", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ucQnA.Visible = tempVariationsChoices;
                    }
                    else if (ucQnA.Tag.Equals("EvaporativeCoolingUsed", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ucQnA.Visible = tempVariationsChoices;
                    }
                    else if (ucQnA.Tag.Equals("SeasonalTempVariations", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ucQnA.Visible = tempVariationsChoices;
                    }
                    else if (ucQnA.Tag.Equals("PercentImportedPowerCost", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ucQnA.Visible = exportPowerToGridSelected;
                    }

                    // Runs for every CHP question, including those whose Tag matches none of the
                    // cases above.
                    ucQnA.SetControlState();
                }
            }
        }
        #endregion

        #region javascript methods

        /// <summary>
        /// Returns bare jQuery statements, not a function, for use as startup scripts: it shows the
        /// panel's content, hides its spacer and swaps the header arrow class from ArrowExpand to
        /// ArrowClose.
        /// </summary>
        private string ScriptExpandPanel(string panelID)
        {
            StringBuilder script = new StringBuilder();
            script.AppendFormat("$('#{0}').children('DIV.CollapsibleContent').show();\n", panelID);
            script.AppendFormat("$('#{0}').children('DIV.Spacer').hide();\n", panelID);
            script.AppendFormat("$('#{0}').children('DIV.CollapsibleHeader').children('DIV.ArrowExpand').attr('class', 'ArrowClose');\n", panelID);

            return script.ToString();
        }

        /// <summary>
        /// Wraps the expand steps in a function(s,e) client validation handler. It acts only when
        /// e.isValid is false and the panel content is hidden, so valid input or an already open
        /// panel leaves the page unchanged.
        /// </summary>
        private string ScriptExpandErrorPanel(string panelID)
        {
            StringBuilder script = new StringBuilder();
            script.Append("function(s,e){ \n");
            script.Append("if(!e.isValid) {\n");
            script.AppendFormat("if(!$('#{0} > DIV.CollapsibleContent').is(':visible')) ", panelID);
            script.Append("{ \n");
            script.AppendFormat("$('#{0}').children('DIV.CollapsibleContent').show();\n", panelID);
            script.AppendFormat("$('#{0}').children('DIV.Spacer').hide();\n", panelID);
            script.AppendFormat("$('#{0}').children('DIV.CollapsibleHeader').children('DIV.ArrowExpand').attr('class', 'ArrowClose');\n", panelID);
            script.Append("}");
            script.Append("}");
            script.Append("}");

            return script.ToString();
        }

        /// <summary>
        /// Reverses ScriptExpandPanel for every CollapsibleContainer on the page: hides all
        /// contents, shows the spacers and turns every ArrowClose back to ArrowExpand.
        /// </summary>
        private string ScriptCollapsePanels()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine("$('DIV.CollapsibleContainer').children('DIV.CollapsibleContent').hide();");
            script.AppendLine("$('DIV.CollapsibleContainer').children('DIV.Spacer').show();\n");
            script.AppendLine("$('DIV.CollapsibleContainer').children('DIV.CollapsibleHeader').children('DIV.ArrowClose').attr('class', 'ArrowExpand');");

            return script.ToString();
        }
        #endregion

        #region ValidateAnswers_and_UpdateObject

        /// <summary>
        /// Copies each repeater row's current answer into the scorecard by QuestionID; rows without
        /// a ucQnA control are skipped.
        /// </summary>
        private void SetAnswers(ref ScoreCard myScoreCard, ref Repeater rpt)
        {
            foreach (RepeaterItem item in rpt.Items)
            {
                QnA ucQnA = item.FindControl("ucQnA") as QnA;

                if (ucQnA != null)
                {
                    myScoreCard.SetAnswerForQuestion(ucQnA.QuestionID, ucQnA.Answer);
                }
            }
        }

        /// <summary>
        /// The General Management answers are always copied. Every other scorecard takes answers
        /// from its repeater only while its panel is visible, and is cleared when hidden, so a
        /// system the case does not use leaves no answers in the saved case. This relies on the
        /// divX visibility set by SetVisibility on the first request and restored on postbacks.
        /// </summary>
        private void UpdateScoreCards()
        {
            ScoreCard GM = _currentCase.GeneralManagementScorecard;
            SetAnswers(ref GM, ref rptGMQuestions);
            
            ScoreCard CHP = _currentCase.CHPScorecard;
            if (divCHP.Visible)
            {
                SetAnswers(ref CHP, ref rptCHPQuestions);
            }
            else
            {
                CHP.ResetAnswers();
            }

            ScoreCard CA = _currentCase.CompressedAirScorecard;
            if (divCA.Visible)
            {
                SetAnswers(ref CA, ref rptCAQuestions);
            }
            else
            {
                CA.ResetAnswers();
            }

            ScoreCard PC = _currentCase.ProcessCoolingScorecard;
            if (divPC.Visible)
            {
                SetAnswers(ref PC, ref rptPCQuestions);
            }
            else
            {
                PC.ResetAnswers();
            }

            ScoreCard PH = _currentCase.ProcessHeatingScorecard;
            if (divPH.Visible)
            {
                SetAnswers(ref PH, ref rptPHQuestions);
            }
            else
            {
                PH.ResetAnswers();
            }

            ScoreCard Pump = _currentCase.PumpsScorecard;
            if (divPumps.Visible)
            {
                SetAnswers(ref Pump, ref rptPumpsQuestions);
            }
            else
            {
                Pump.ResetAnswers();
            }

            ScoreCard SGE = _currentCase.SteamGenerationScorecard;
            if (divSGE.Visible)
            {
                SetAnswers(ref SGE, ref rptSGEQuestions);
            }
            else
            {
                SGE.ResetAnswers();
            }

            //Update Current Case Object
            _currentCase.GeneralManagementScorecard = GM as GeneralManagementScoreCard;
            // Assigns each scorecard back to the case through its specific type; the objects are
            // the ones read from the case above, now holding the updated answers.
            _currentCase.CHPScorecard = CHP as CHPScoreCard;
            _currentCase.CompressedAirScorecard = CA as CompressedAirScoreCard;
            _currentCase.ProcessCoolingScorecard = PC as ProcessCoolingScoreCard;
            _currentCase.ProcessHeatingScorecard = PH as ProcessHeatingScoreCard;
            _currentCase.PumpsScorecard = Pump as PumpsScoreCard;
            _currentCase.SteamGenerationScorecard = SGE as SteamGenerationScoreCard;
        }

        #endregion
    }
}
