/*
 * Shows a saving-opportunity score for each energy-use system of a case, chosen in a combo box on
 * each grid row, and writes the chosen scores back into the case. On the first request Page_Init
 * fills SavingsOpportunities if it is empty, calls SetSavingsOpportunityRows, binds the grid and
 * preselects each combo box from the stored score. Next and Save rebuild the case from
 * CurrentCaseXML and replace SavingsOpportunities with a table built from the grid's visible rows.
 * Next then stores the XML and saves to the server when online, logged in and the case is not
 * read-only; Save streams the XML as a file.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using CALTETIA.ePEP.Business;
using CALTETIA.ePEP.Data;
using CALTETIA.ePEP.Controls;
using ALMELIX.Utilities.Business;
using System.Data;

namespace CALTETIA.ePEP
{
    public partial class SavingOps : BasePage
    {
        private CaseFile _currentCase;
        
        protected void Page_Init(object sender, EventArgs e)
        {
            SessionExpiredRedirect();

            // Needs a case id: CurrentCaseID.Value is read directly.
            _currentCase = new CaseFile(CurrentCaseID.Value, Username);
            _currentCase.LoadFromXml(CurrentCaseXML);
            // The grid is bound only on the first request; on postbacks UpdateOpportunities relies
            // on the grid keeping its rows and combo boxes across the round trip.
            if (!IsPostBack)
            {
                if (_currentCase.SavingsOpportunities.Rows.Count == 0)
                    _currentCase.PopulateSavingOpportunity();
                
                _currentCase.SetSavingsOpportunityRows();

                gvOpportunities.DataSource = _currentCase.SavingsOpportunities;
                gvOpportunities.DataBind();

                SetSelectedOpportunities();

            }
            
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {          
                ScriptManager.RegisterStartupScript(Page, typeof(string), "ScrollUp", ScriptScrollToTop(),true);
            }

            caseInfo.CaseStatus = (ApplicationOnline && LoggedIn && !CurrentCaseReadOnly)
                                      ? CaseInfoDisplay.Status.Online
                                      : CaseInfoDisplay.Status.Offline;
            caseInfo.CaseName = CurrentCaseName;
            caseInfo.ShowOfflineTooltip = true;

            ScriptManager.RegisterStartupScript(Page, typeof(string), "FancyBox", ScriptFancyBox(), true);
           }


        /// <summary>
        /// Clone copies only the schema, so the result holds exactly one row per visible grid row
        /// and replaces the old table entirely. Each row takes its score from the selected combo
        /// item, so every combo box needs a selection, and ToolID is fixed at 4.
        /// </summary>
        private void UpdateOpportunities()
        {
            DataTable opportunities = _currentCase.SavingsOpportunities.Clone();
           
            for (int i = 0; i < gvOpportunities.VisibleRowCount; i++)
            {
                DataRow row = opportunities.NewRow();
                int systemID = (int)gvOpportunities.GetRowValues(i, "EnergyUseSystemID");
                row["CaseID"] = CurrentCaseID;
                row["ToolID"] = 4;
                row["EnergyUseSystemID"] = systemID;
                row["EnergyUseSystem"] = (string)gvOpportunities.GetRowValues(i, "EnergyUseSystem");
                row["SavingOpportunityScore"] = (int)((ASPxComboBox)gvOpportunities.FindRowCellTemplateControl(i, (GridViewDataColumn)gvOpportunities.Columns["SavingOpportunityScore"], "cbOpportunity")).SelectedItem.Value;
                opportunities.Rows.Add(row);
            }
            _currentCase.SavingsOpportunities = opportunities;
        }

        /// <summary>
        /// Preselects each row's combo box from the stored score. If the score is null, or its
        /// value is not among the items (for example 5 when no item has value 5), the item with
        /// text "High" is selected instead.
        /// </summary>
        private void SetSelectedOpportunities()
        {
            for (int i = 0; i < gvOpportunities.VisibleRowCount; i++)
            {
                int? selValue = null;
                if (gvOpportunities.GetRowValues(i, "SavingOpportunityScore") != null)
                {
                    selValue = Util.GetValueOrNull<int>(gvOpportunities.GetRowValues(i, "SavingOpportunityScore"));
                    ASPxComboBox box = (ASPxComboBox)gvOpportunities.FindRowCellTemplateControl(i, (GridViewDataColumn)gvOpportunities.Columns["SavingOpportunityScore"], "cbOpportunity");
                    if(box.Items.FindByValue(selValue) != null)
                        box.SelectedItem = box.Items.FindByValue(selValue);
                    else
                        box.SelectedItem = box.Items.FindByText("High");
                }
                else 
                {
                    ASPxComboBox box = (ASPxComboBox)gvOpportunities.FindRowCellTemplateControl(i, (GridViewDataColumn)gvOpportunities.Columns["SavingOpportunityScore"], "cbOpportunity");
                    box.SelectedItem = box.Items.FindByText("High");
                }
            }

        }

        protected void btnNext_Click(object sender, EventArgs e)
        {
            //in case the user has another page of the app open after working with this page
            _currentCase = new CaseFile(CurrentCaseID.Value, Username);
            _currentCase.LoadFromXml(CurrentCaseXML);
            UpdateOpportunities();
            // The XML is stored before the server save, so the session copy holds the new scores
            // even when offline.
            CurrentCaseXML = _currentCase.ConvertToXml();
            if (ApplicationOnline && LoggedIn && !CurrentCaseReadOnly)
                _currentCase.SaveToServer();
            stepNav.ChangeStep(StepNavigator.Step.Eight);
        }

        protected void btnPrev_Click(object sender, EventArgs e)
        {
            //no saving requried here
            stepNav.ChangeStep(StepNavigator.Step.Six);
        }

        /// <summary>
        /// Unlike Next, loads the XML only when it is non-empty, and does not write the scores back
        /// to CurrentCaseXML or to the server.
        /// </summary>
        protected void btnSaveXML_Click(object sender, EventArgs e)
        {
            //in case the user has another page of the app open after working with this page
            _currentCase = new CaseFile(CurrentCaseID.Value, Username);
            if (!string.IsNullOrEmpty(CurrentCaseXML))
                _currentCase.LoadFromXml(CurrentCaseXML);
            UpdateOpportunities();
            Util.StreamFileToClient(_currentCase.ConvertToXml(), "OfflineCase.EPEP");
        }
    }
}
