/*
 * Lets the user tick which energy-use systems a case covers, and keeps those choices as 0/1 flags
 * in the first row of the case's EnergySystems table. Each request that needs the case rebuilds a
 * CaseFile from CurrentCaseXML. The first load copies the flags into the checkboxes, and Next and
 * Save copy them back through SetCaseInfo. SetCaseInfo also clears scorecard answers and
 * energy-distribution amounts for unticked systems, and recomputes each distribution row's Other
 * as the remainder. Next writes the XML back and saves to the server when the user is online,
 * logged in and the case is not read-only, while Save streams the XML to the client.
 */
using System;
using System.Data;
using System.Web.UI;
using DevExpress.Web.ASPxEditors;
using CALTETIA.ePEP.Business;
using CALTETIA.ePEP.Controls;
using ALMELIX.Utilities.Business;


namespace CALTETIA.ePEP
{
    public partial class EnergyUse : BasePage
    {
        /// <summary>
        /// Not kept between requests: Page_Load sets it only on the first load, and each click
        /// handler builds it again from CurrentCaseXML before using it.
        /// </summary>
        private CaseFile _currentCase;
        
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs before CurrentCaseID is cast to int below.
            SessionExpiredRedirect();
            
            // Checkboxes keep their posted state on postbacks, so the stored flags are bound only
            // on the first load; binding them again would overwrite the user's ticks before the
            // click handlers read them.
            if (!IsPostBack)
            {
                _currentCase = new CaseFile((int) CurrentCaseID, Username);
                _currentCase.LoadFromXml(CurrentCaseXML);
                BindCaseInfo();
                ScriptManager.RegisterStartupScript(Page, typeof(string), "ScrollUp", ScriptScrollToTop(),true);
            }

            // Recomputed on every request, postbacks included; Online needs all three conditions,
            // otherwise Offline.
            caseInfo.CaseStatus = (ApplicationOnline && LoggedIn && !CurrentCaseReadOnly)
                                      ? CaseInfoDisplay.Status.Online
                                      : CaseInfoDisplay.Status.Offline;
            caseInfo.CaseName = CurrentCaseName;
            caseInfo.ShowOfflineTooltip = true;

            // These two scripts are registered on every request, while ScrollUp is registered only
            // on the first load.
            ScriptManager.RegisterStartupScript(Page, typeof(string), "FancyBox", ScriptFancyBox(), true);
            ScriptManager.RegisterStartupScript(Page, typeof(string), "CollapsePanel", ScriptCollapsiblePanel(), true);
        }

        protected void btnPrev_Click(object sender, EventArgs e)
        {
            stepNav.ChangeStep(StepNavigator.Step.One);
        }

        /// <summary>
        /// Applies the current ticks to a fresh copy of the case for the download only:
        /// CurrentCaseXML is not written back and nothing is saved to the server.
        /// </summary>
        protected void btnSaveXML_Click(object sender, EventArgs e)
        {
            _currentCase = new CaseFile((int)CurrentCaseID, Username);
            _currentCase.LoadFromXml(CurrentCaseXML);

            SetCaseInfo();
            Util.StreamFileToClient(_currentCase.ConvertToXml(), "OfflineCase.EPEP");
        }

        /// <summary>
        /// SetCaseInfo must run before ConvertToXml so the stored XML carries the new flags and the
        /// cleared scorecards and distribution amounts; the server save then sends that same state.
        /// </summary>
        protected void btnNext_Click(object sender, EventArgs e)
        {
            _currentCase = new CaseFile((int)CurrentCaseID, Username);
            _currentCase.LoadFromXml(CurrentCaseXML);

            SetCaseInfo();
            CurrentCaseXML = _currentCase.ConvertToXml();

            if (ApplicationOnline && LoggedIn && !CurrentCaseReadOnly)
                _currentCase.SaveToServer();

            stepNav.ChangeStep(StepNavigator.Step.Three);
        }


        /// <summary>
        /// Reads only row 0 of EnergySystems and expects each flag column to hold an int; 1 ticks
        /// the box and any other value leaves it unticked.
        /// </summary>
        private void BindCaseInfo()
        {
            if (_currentCase.EnergySystems.Rows.Count > 0)
            {
                DataRow thisRow = _currentCase.EnergySystems.Rows[0];

                chkCHP.Checked = (int)thisRow["CombinedHeatAndPower"] == 1;
                chkCA.Checked = (int)thisRow["CompressedAir"] == 1;
                chkECP.Checked = (int)thisRow["ElectrochemicalProcesses"] == 1;
                chkFans.Checked = (int)thisRow["FansAndBlowers"] == 1;
                chkIF.Checked = (int)thisRow["IndustrialFacilities"] == 1;
                chkMH.Checked = (int)thisRow["MaterialsHandling"] == 1;
                chkMP.Checked = (int)thisRow["MaterialsProcessing"] == 1;
                chkPC.Checked = (int)thisRow["ProcessCooling"] == 1;
                chkPH.Checked = (int)thisRow["ProcessHeating"] == 1;
                chkPumps.Checked = (int)thisRow["Pumps"] == 1;
                chkSGE.Checked = (int)thisRow["SteamGenerationEquipment"] == 1;
            }
            else
            {
                // A case with no EnergySystems row yet gets Industrial Facilities ticked by
                // default, and that default is written into CurrentCaseXML (and to the server when
                // online) straight away. The other boxes keep their markup state.
                chkIF.Checked = true;
                SetCaseInfo();
                CurrentCaseXML = _currentCase.ConvertToXml();
                if (ApplicationOnline && LoggedIn && !CurrentCaseReadOnly)
                    _currentCase.SaveToServer();
            }
        }

        /// <summary>
        /// Creates row 0 if the table is empty, then overwrites every flag from the checkboxes;
        /// Other is always set to 1, and ToolID is fixed at 4.
        /// </summary>
        private void SetCaseInfo()
        {
            if (_currentCase.EnergySystems.Rows.Count == 0)
                _currentCase.EnergySystems.Rows.Add(_currentCase.EnergySystems.NewRow());

            _currentCase.EnergySystems.Rows[0]["CaseID"] = CurrentCaseID;
            _currentCase.EnergySystems.Rows[0]["ToolID"] = 4; //hard-coded to ePEP tool id for now.
            _currentCase.EnergySystems.Rows[0]["CombinedHeatAndPower"] = chkCHP.Checked ? 1 : 0;
            _currentCase.EnergySystems.Rows[0]["CompressedAir"] = chkCA.Checked ? 1 : 0;
            _currentCase.EnergySystems.Rows[0]["ElectrochemicalProcesses"] = chkECP.Checked ? 1 : 0;
            _currentCase.EnergySystems.Rows[0]["FansAndBlowers"] = chkFans.Checked ? 1 : 0;
            _currentCase.EnergySystems.Rows[0]["IndustrialFacilities"] = chkIF.Checked ? 1 : 0;
            _currentCase.EnergySystems.Rows[0]["MaterialsHandling"] = chkMH.Checked ? 1 : 0;
            _currentCase.EnergySystems.Rows[0]["MaterialsProcessing"] = chkMP.Checked ? 1 : 0;
            _currentCase.EnergySystems.Rows[0]["ProcessCooling"] = chkPC.Checked ? 1 : 0;
            _currentCase.EnergySystems.Rows[0]["ProcessHeating"] = chkPH.Checked ? 1 : 0;
            _currentCase.EnergySystems.Rows[0]["Pumps"] = chkPumps.Checked ? 1 : 0;
            _currentCase.EnergySystems.Rows[0]["SteamGenerationEquipment"] = chkSGE.Checked ? 1 : 0;
            _currentCase.EnergySystems.Rows[0]["Other"] = 1;

            // Only these six systems have scorecards here; unticking Electrochemical Processes,
            // Fans, Industrial Facilities, Materials Handling or Materials Processing resets none.
            if (!chkCHP.Checked)
                _currentCase.CHPScorecard.ResetAnswers();

            if (!chkCA.Checked)
                _currentCase.CompressedAirScorecard.ResetAnswers();

            if (!chkPC.Checked)
                _currentCase.ProcessCoolingScorecard.ResetAnswers();

            if (!chkPH.Checked)
                _currentCase.ProcessHeatingScorecard.ResetAnswers();

            if (!chkPumps.Checked)
                _currentCase.PumpsScorecard.ResetAnswers();

            if (!chkSGE.Checked)
                _currentCase.SteamGenerationScorecard.ResetAnswers();


            //clear out data from the energy distribution table as well
            foreach(DataRow rw in _currentCase.EnergyDistribution.Rows)
            {
                // Each unticked system's amount is zeroed in every distribution row before Other
                // is recomputed below, so the removed amount moves into Other.
                if (!chkCHP.Checked)
                    rw["CombinedHeatAndPower"] = 0;
                if (!chkCA.Checked)
                    rw["CompressedAir"] = 0;
                if (!chkECP.Checked)
                    rw["ElectrochemicalProcesses"] = 0;
                if (!chkFans.Checked)
                    rw["FansAndBlowers"] = 0;
                if (!chkIF.Checked)
                    rw["IndustrialFacilities"] = 0;
                if (!chkMH.Checked)
                    rw["MaterialsHandling"] = 0;
                if (!chkMP.Checked)
                    rw["MaterialsProcessing"] = 0;
                if (!chkPC.Checked)
                    rw["ProcessCooling"] = 0;
                if (!chkPH.Checked)
                    rw["ProcessHeating"] = 0;
                if (!chkPumps.Checked)
                    rw["Pumps"] = 0;
                if (!chkSGE.Checked)
                    rw["SteamGeneration"] = 0;

                // Other is TotalAnnualQuantity minus the sum of the eleven system columns.
                // Example: total 100, Compressed Air 30, Pumps 20, the rest 0 gives Other 50; if
                // Compressed Air was just unticked, its 30 was zeroed above and Other becomes 80.
                rw["Other"] = Util.GetValueOrNull<double>(rw["TotalAnnualQuantity"]) - (Util.GetValueOrNull<double>(rw["CombinedHeatAndPower"]) + Util.GetValueOrNull<double>(rw["CompressedAir"]) + Util.GetValueOrNull<double>(rw["ElectrochemicalProcesses"]) + Util.GetValueOrNull<double>(rw["FansAndBlowers"]) + Util.GetValueOrNull<double>(rw["IndustrialFacilities"]) + Util.GetValueOrNull<double>(rw["MaterialsHandling"]) + Util.GetValueOrNull<double>(rw["MaterialsProcessing"]) + Util.GetValueOrNull<double>(rw["ProcessCooling"]) + Util.GetValueOrNull<double>(rw["ProcessHeating"]) + Util.GetValueOrNull<double>(rw["Pumps"]) + Util.GetValueOrNull<double>(rw["SteamGeneration"]));
            }
        }
    }
}
