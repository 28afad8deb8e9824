/*
 * Lets the user split each energy stream's annual quantity across the energy systems selected for
 * the case, with whatever is not assigned shown as "Other". Every request rebuilds the case from a
 * working XML copy kept in session, then binds the master grid to its distribution table; each
 * expanded master row feeds a detail grid with that stream's single row. Callbacks from the editor
 * panel keep each usage/percent pair and the remainder labels in step while the user types. A row
 * update writes the boxes back into the case table, stores the XML as both the working and the
 * current copy, and saves to the server only when online, logged in and not read-only.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxCallbackPanel;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.Data;
using ALMELIX.Utilities.Business;
using CALTETIA.ePEP.Business;
using CALTETIA.ePEP.Controls;

namespace CALTETIA.ePEP
{
    public partial class EnergyDistribution : BasePage
    {
        #region Fields
        /// <summary>
        /// Rebuilt on every request in Page_Init from TempCaseXML, and read or changed by all
        /// handlers; between requests it survives only as XML in session.
        /// </summary>
        private CaseFile _currentCase;
        /// <summary>
        /// Set only by gridEnergyDist_DataSelect; holds the table most recently bound to a detail
        /// grid.
        /// </summary>
        private DataTable _currentDistribution;
        #endregion

        #region Properties
        /// <summary>
        /// Working copy of the case XML, kept under its own session key so edits can be held apart
        /// from CurrentCaseXML.
        /// </summary>
        private string TempCaseXML
        {
            get
            {
                // A missing session entry gives Convert.ToString an empty string too, so both an
                // absent and an empty working copy fall back to CurrentCaseXML.
                return Convert.ToString(Session["TempePEPCaseXML"]) == string.Empty ? CurrentCaseXML : Session["TempePEPCaseXML"].ToString();
            }
            set
            {
                Session["TempePEPCaseXML"] = value;
            }
        }
        #endregion

        #region Page Event Handlers
        /// <summary>
        /// The order matters: the session check runs first, the working copy is seeded, the case is
        /// loaded from it, and only then is the grid bound, because BindGrid reads
        /// _currentCase.EnergyDistribution.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            SessionExpiredRedirect();
            if (!IsPostBack)
            {
                // On a first GET the working copy restarts from the saved case; postbacks keep
                // whatever earlier requests wrote into it.
                TempCaseXML = CurrentCaseXML;
            }

            _currentCase = new CaseFile(CurrentCaseID.Value, Username);
            _currentCase.LoadFromXml(TempCaseXML);

            // Runs on every request, postbacks and callbacks included, so gridMaster always holds
            // the table just loaded from the working XML.
            BindGrid();

            // Both flags must be false, so the first stream's detail row is opened only on the
            // very first render and the user's later expand state is left alone.
            if (!IsPostBack && !IsCallback) // Initial rendering
            {
                if (gridMaster.VisibleRowCount > 0)
                {
                    gridMaster.DetailRows.ExpandRow(0);
                }
            }
        }

        /// <summary>
        /// The scroll-to-top script is registered on the first render only, while the FancyBox
        /// script is registered on every load.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack) // First rendering only
            {
                ScriptManager.RegisterStartupScript(Page, typeof(string), "ScrollUp", ScriptScrollToTop(), true);
            }

            // Online is shown only when the application is online, the user is logged in and the
            // case is writable; any one failing gives Offline.
            caseInfo.CaseStatus = ApplicationOnline && LoggedIn && !CurrentCaseReadOnly ? CaseInfoDisplay.Status.Online : CaseInfoDisplay.Status.Offline;
            caseInfo.CaseName = CurrentCaseName;
            caseInfo.ShowOfflineTooltip = true;

            ScriptManager.RegisterStartupScript(Page, typeof(string), "FancyBox", ScriptFancyBox(), true);
        }
        #endregion

        #region Step Navigator Event Handlers
        /// <summary>
        /// Dropping the working copy makes the next TempCaseXML read fall back to CurrentCaseXML.
        /// </summary>
        protected void stepNav_StepChanged(object sender, CommandEventArgs e)
        {
            Session.Remove("TempePEPCaseXML");
        }
        #endregion

        #region Grid Event Handlers
        /// <summary>
        /// Copies the edit form's usage boxes into the matching row of the case's distribution
        /// table instead of letting the grid update a data source.
        /// </summary>
        protected void gridEnergyStream_RowUpdating(object sender, ASPxDataUpdatingEventArgs e)
        {
            int? caseEnergyStreamID = e.Keys["CaseEnergyStreamID"].GetValueOrNull<int>();
            // The key may be null, so the filter becomes either "CaseEnergyStreamID = 7" or
            // "CaseEnergyStreamID IS NULL". With no matching row the whole handler does nothing
            // and the edit is not cancelled.
            var streamRow = _currentCase.EnergyDistribution.Select(string.Format("CaseEnergyStreamID {0} {1}", (caseEnergyStreamID.HasValue ? "=" : "IS"), (caseEnergyStreamID.HasValue ? caseEnergyStreamID.ToString() : "NULL")));
            if (streamRow.Count() > 0)
            {
                DataRow row = streamRow[0];
                var grid = sender as ASPxGridView;
                var cbpnlEditor = grid.FindEditFormTemplateControl("cbpnlEditor") as ASPxCallbackPanel;

                var lblOtherUsage = cbpnlEditor.FindControl("lblOtherUsage") as ASPxLabel;
                var lblHiddenTotal = cbpnlEditor.FindControl("lblHiddenTotal") as ASPxLabel;
                var txtCHPUsage = cbpnlEditor.FindControl("txtCHPUsage") as ASPxTextBox;
                var txtCAUsage = cbpnlEditor.FindControl("txtCAUsage") as ASPxTextBox;
                var txtECPUsage = cbpnlEditor.FindControl("txtECPUsage") as ASPxTextBox;
                var txtFansUsage = cbpnlEditor.FindControl("txtFansUsage") as ASPxTextBox;
                var txtIFUsage = cbpnlEditor.FindControl("txtIFUsage") as ASPxTextBox;
                var txtMPUsage = cbpnlEditor.FindControl("txtMPUsage") as ASPxTextBox;
                var txtMHUsage = cbpnlEditor.FindControl("txtMHUsage") as ASPxTextBox;
                var txtPCUsage = cbpnlEditor.FindControl("txtPCUsage") as ASPxTextBox;
                var txtPHUsage = cbpnlEditor.FindControl("txtPHUsage") as ASPxTextBox;
                var txtPumpsUsage = cbpnlEditor.FindControl("txtPumpsUsage") as ASPxTextBox;
                var txtSGEUsage = cbpnlEditor.FindControl("txtSGEUsage") as ASPxTextBox;

                // Each system column gets "0" when its box is empty or the system is not selected,
                // so a deselected system never keeps an old value.
                row["CombinedHeatAndPower"] = string.IsNullOrEmpty(txtCHPUsage.Text) || !SystemSelected("CombinedHeatAndPower") ? "0" : txtCHPUsage.Value;
                row["CompressedAir"] = string.IsNullOrEmpty(txtCAUsage.Text) || !SystemSelected("CompressedAir")? "0" : txtCAUsage.Value;
                row["ElectrochemicalProcesses"] = string.IsNullOrEmpty(txtECPUsage.Text) || !SystemSelected("ElectrochemicalProcesses")? "0" : txtECPUsage.Value;
                row["FansAndBlowers"] = string.IsNullOrEmpty(txtFansUsage.Text) || !SystemSelected("FansAndBlowers")? "0" : txtFansUsage.Value;
                row["IndustrialFacilities"] = string.IsNullOrEmpty(txtIFUsage.Text) || !SystemSelected("IndustrialFacilities")? "0" : txtIFUsage.Value;
                row["MaterialsHandling"] = string.IsNullOrEmpty(txtMHUsage.Text) || !SystemSelected("MaterialsHandling")? "0" : txtMHUsage.Value;
                row["MaterialsProcessing"] = string.IsNullOrEmpty(txtMPUsage.Text) || !SystemSelected("MaterialsProcessing")? "0" : txtMPUsage.Value;
                row["ProcessCooling"] = string.IsNullOrEmpty(txtPCUsage.Text) || !SystemSelected("ProcessCooling")? "0" : txtPCUsage.Value;
                row["ProcessHeating"] = string.IsNullOrEmpty(txtPHUsage.Text) || !SystemSelected("ProcessHeating")? "0" : txtPHUsage.Value;
                row["Pumps"] = string.IsNullOrEmpty(txtPumpsUsage.Text) || !SystemSelected("Pumps")? "0" : txtPumpsUsage.Value;
                // The column is SteamGeneration while the selection flag is read from the
                // SteamGenerationEquipment column of the systems table.
                row["SteamGeneration"] = string.IsNullOrEmpty(txtSGEUsage.Text) || !SystemSelected("SteamGenerationEquipment")? "0" : txtSGEUsage.Value;

                // Other is recomputed from the hidden total before it is stored; if that label
                // does not hold a number, the row's Other value is left as it was.
                double? hiddenTotal = lblHiddenTotal.Text.GetValueOrNull<double>();
                if (hiddenTotal.HasValue)
                {
                    RecalculateRemainder(cbpnlEditor, hiddenTotal.Value);
                    row["Other"] = string.IsNullOrEmpty(lblOtherUsage.Text) ? "0" : lblOtherUsage.Text;
                }

                // Both copies are updated so the saved values survive the working copy being
                // dropped on a step change.
                TempCaseXML = _currentCase.ConvertToXml();
                CurrentCaseXML = TempCaseXML;
                if (ApplicationOnline && LoggedIn && !CurrentCaseReadOnly)
                {
                    _currentCase.SaveToServer();
                }

                // The row has already been written into the case table, so the grid's own update
                // is cancelled and the edit form is closed.
                e.Cancel = true;
                grid.CancelEdit();
            }
        }
        #endregion

        #region Button Event Handlers
        protected void btnPrev_Click(object sender, EventArgs e)
        {
            // Goes back to step five without saving; anything still open in an edit form is not
            // committed.
            stepNav.ChangeStep(StepNavigator.Step.Five);
        }

        protected void btnSaveXML_Click(object sender, EventArgs e)
        {
            // Sends the case as loaded from the working copy, which holds the rows committed by
            // earlier updates, as a file named OfflineCase.EPEP.
            Util.StreamFileToClient(_currentCase.ConvertToXml(), "OfflineCase.EPEP");
        }

        /// <summary>
        /// Commits every open detail editor before saving. UpdateEdit on each detail grid raises
        /// its row update, so gridEnergyStream_RowUpdating writes those values into _currentCase
        /// before it is serialized.
        /// </summary>
        protected void btnNext_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < gridMaster.VisibleRowCount; i++)
            {
                var distroGrid = gridMaster.FindDetailRowTemplateControl(i, "gridEnergyDist") as ASPxGridView;
                // A master row whose detail row is not expanded has no detail grid, so it is
                // skipped.
                if (distroGrid != null)
                    distroGrid.UpdateEdit();
            }
            CurrentCaseXML = _currentCase.ConvertToXml();
            if (ApplicationOnline && LoggedIn && !CurrentCaseReadOnly)
            {
                _currentCase.SaveToServer();
            }
            // The step change comes after the save, so step seven starts from the XML just stored
            // in CurrentCaseXML.
            stepNav.ChangeStep(StepNavigator.Step.Seven);
        }
        #endregion

        #region Callback Event Handlers
        /// <summary>
        /// The parameter is "streamID,action": the action is either RESET or the ID of the box just
        /// edited. The first part must be a number or Convert.ToInt32 throws.
        /// </summary>
        protected void cbpnlEditor_Callback(object sender, DevExpress.Web.ASPxClasses.CallbackEventArgsBase e)
        {
            var args = e.Parameter.Split(',');
            var cbpnlEditor = sender as ASPxCallbackPanel;
            int caseEnergyStreamID = Convert.ToInt32(args[0]);

            if (string.Equals("RESET", args[1], StringComparison.InvariantCultureIgnoreCase))
            {
                // SyncDistributionRow runs before the row is read, so the boxes below show the row
                // as it stands after that call.
                _currentCase.SyncDistributionRow(caseEnergyStreamID);

                var lblOtherUsage = cbpnlEditor.FindControl("lblOtherUsage");
                var lblOtherPercent = cbpnlEditor.FindControl("lblOtherPercent");
                var txtCHPUsage = cbpnlEditor.FindControl("txtCHPUsage") as ASPxTextBox;
                var txtCHPPercent = cbpnlEditor.FindControl("txtCHPPercent") as ASPxTextBox;
                var txtCAUsage = cbpnlEditor.FindControl("txtCAUsage") as ASPxTextBox;
                var txtCAPercent = cbpnlEditor.FindControl("txtCAPercent") as ASPxTextBox;
                var txtECPUsage = cbpnlEditor.FindControl("txtECPUsage") as ASPxTextBox;
                var txtECPPercent = cbpnlEditor.FindControl("txtECPPercent") as ASPxTextBox;
                var txtFansUsage = cbpnlEditor.FindControl("txtFansUsage") as ASPxTextBox;
                var txtFansPercent = cbpnlEditor.FindControl("txtFansPercent") as ASPxTextBox;
                var txtIFUsage = cbpnlEditor.FindControl("txtIFUsage") as ASPxTextBox;
                var txtIFPercent = cbpnlEditor.FindControl("txtIFPercent") as ASPxTextBox;
                var txtMPUsage = cbpnlEditor.FindControl("txtMPUsage") as ASPxTextBox;
                var txtMPPercent = cbpnlEditor.FindControl("txtMPPercent") as ASPxTextBox;
                var txtMHUsage = cbpnlEditor.FindControl("txtMHUsage") as ASPxTextBox;
                var txtMHPercent = cbpnlEditor.FindControl("txtMHPercent") as ASPxTextBox;
                var txtPCUsage = cbpnlEditor.FindControl("txtPCUsage") as ASPxTextBox;
                var txtPCPercent = cbpnlEditor.FindControl("txtPCPercent") as ASPxTextBox;
                var txtPHUsage = cbpnlEditor.FindControl("txtPHUsage") as ASPxTextBox;
                var txtPHPercent = cbpnlEditor.FindControl("txtPHPercent") as ASPxTextBox;
                var txtPumpsUsage = cbpnlEditor.FindControl("txtPumpsUsage") as ASPxTextBox;
                var txtPumpsPercent = cbpnlEditor.FindControl("txtPumpsPercent") as ASPxTextBox;
                var txtSGEUsage = cbpnlEditor.FindControl("txtSGEUsage") as ASPxTextBox;
                var txtSGEPercent = cbpnlEditor.FindControl("txtSGEPercent") as ASPxTextBox;

                // Assumes the stream has a distribution row; an empty result would make the [0]
                // lookups throw.
                var distroRowset = _currentCase.EnergyDistribution.Select("CaseEnergyStreamID = " + caseEnergyStreamID);

                // Boxes for systems not selected are forced to 0, matching what RowUpdating stores
                // for them.
                txtCHPUsage.Value = (SystemSelected("CombinedHeatAndPower") ? distroRowset[0]["CombinedHeatAndPower"] : 0);
                txtCAUsage.Value = (SystemSelected("CompressedAir") ? distroRowset[0]["CompressedAir"] : 0);
                txtECPUsage.Value = (SystemSelected("ElectrochemicalProcesses") ? distroRowset[0]["ElectrochemicalProcesses"] : 0);
                txtFansUsage.Value = (SystemSelected("FansAndBlowers") ? distroRowset[0]["FansAndBlowers"] : 0);
                txtIFUsage.Value = (SystemSelected("IndustrialFacilities") ? distroRowset[0]["IndustrialFacilities"] : 0);
                txtMPUsage.Value = (SystemSelected("MaterialsProcessing") ? distroRowset[0]["MaterialsProcessing"] : 0);
                txtMHUsage.Value = (SystemSelected("MaterialsHandling") ? distroRowset[0]["MaterialsHandling"] : 0);
                txtPCUsage.Value = (SystemSelected("ProcessCooling") ? distroRowset[0]["ProcessCooling"] : 0);
                txtPHUsage.Value = (SystemSelected("ProcessHeating") ? distroRowset[0]["ProcessHeating"] : 0);
                txtPumpsUsage.Value = (SystemSelected("Pumps") ? distroRowset[0]["Pumps"] : 0);
                txtSGEUsage.Value = (SystemSelected("SteamGenerationEquipment") ? distroRowset[0]["SteamGeneration"] : 0);

                // Each percent comes from CalculatePercent, e.g. 300 of a 1200 total gives 25.
                txtCHPPercent.Value = (SystemSelected("CombinedHeatAndPower") ? CalculatePercent(distroRowset[0]["CombinedHeatAndPower"], distroRowset[0]["TotalAnnualQuantity"]) : 0);
                txtCAPercent.Value = (SystemSelected("CompressedAir") ? CalculatePercent(distroRowset[0]["CompressedAir"], distroRowset[0]["TotalAnnualQuantity"]) : 0);
                txtECPPercent.Value = (SystemSelected("ElectrochemicalProcesses") ? CalculatePercent(distroRowset[0]["ElectrochemicalProcesses"], distroRowset[0]["TotalAnnualQuantity"]) : 0);
                txtFansPercent.Value = (SystemSelected("FansAndBlowers") ? CalculatePercent(distroRowset[0]["FansAndBlowers"], distroRowset[0]["TotalAnnualQuantity"]) : 0);
                txtIFPercent.Value = (SystemSelected("IndustrialFacilities") ? CalculatePercent(distroRowset[0]["IndustrialFacilities"], distroRowset[0]["TotalAnnualQuantity"]) : 0);
                txtMPPercent.Value = (SystemSelected("MaterialsProcessing") ? CalculatePercent(distroRowset[0]["MaterialsProcessing"], distroRowset[0]["TotalAnnualQuantity"]) : 0);
                txtMHPercent.Value = (SystemSelected("MaterialsHandling") ? CalculatePercent(distroRowset[0]["MaterialsHandling"], distroRowset[0]["TotalAnnualQuantity"]) : 0);
                txtPCPercent.Value = (SystemSelected("ProcessCooling") ? CalculatePercent(distroRowset[0]["ProcessCooling"], distroRowset[0]["TotalAnnualQuantity"]) : 0);
                txtPHPercent.Value = (SystemSelected("ProcessHeating") ? CalculatePercent(distroRowset[0]["ProcessHeating"], distroRowset[0]["TotalAnnualQuantity"]) : 0);
                txtPumpsPercent.Value = (SystemSelected("Pumps") ? CalculatePercent(distroRowset[0]["Pumps"], distroRowset[0]["TotalAnnualQuantity"]) : 0);
                txtSGEPercent.Value = (SystemSelected("SteamGenerationEquipment") ? CalculatePercent(distroRowset[0]["SteamGeneration"], distroRowset[0]["TotalAnnualQuantity"]) : 0);

                double? totalAnnualUsage = distroRowset[0]["TotalAnnualQuantity"].GetValueOrNull<double>();
                // A stream with no total counts as 0, so its boxes are shown with nothing shared out.
                RecalculateRemainder(cbpnlEditor, totalAnnualUsage.GetValueOrDefault());
            }
            else
            {
                var distroRowset = _currentCase.EnergyDistribution.Select("CaseEnergyStreamID = " + caseEnergyStreamID);
                double? totalAnnualUsage = distroRowset[0]["TotalAnnualQuantity"].GetValueOrNull<double>();

                // The second argument is the ID of the edited box; an ID not found in the panel
                // leaves every box and label unchanged.
                var target = cbpnlEditor.FindControl(args[1]) as ASPxTextBox;
                if (target != null)
                {
                    var lblOtherUsage = cbpnlEditor.FindControl("lblOtherUsage") as ASPxLabel;
                    var lblOtherPercent = cbpnlEditor.FindControl("lblOtherPercent") as ASPxLabel;
                    // Boxes come in pairs named by suffix, so "txtCAUsage" maps to "txtCAPercent"
                    // and back; Replace swaps every occurrence of the suffix in the name.
                    if (args[1].EndsWith("Usage")) // Usage edit
                    {
                        var percentControlName = args[1].Replace("Usage", "Percent");
                        var txtPercent = cbpnlEditor.FindControl(percentControlName) as ASPxTextBox;

                        // With no total, nothing can be shared out, so the pair and the Other
                        // labels are cleared and the method returns before dividing by zero.
                        if (totalAnnualUsage == 0 || !totalAnnualUsage.HasValue)
                        {
                            target.Text = string.Empty;
                            txtPercent.Text = string.Empty;
                            lblOtherUsage.Text = string.Empty;
                            lblOtherPercent.Text = string.Empty;
                            return;
                        }
                        else
                        {
                            double enteredUsage = 0;
                            // Text that is not a number clears the partner box instead of leaving
                            // a stale percent.
                            if (double.TryParse(target.Text, out enteredUsage))
                            {
                                // The entered value here is an amount. For example, 250 out of 1000 gives 25.
                                var calculated = (enteredUsage / totalAnnualUsage.Value) * 100;
                                txtPercent.Text = calculated.ToString();
                            }
                            else
                            {
                                txtPercent.Text = string.Empty;
                            }
                        }
                    }
                    else // Percent edit
                    {
                        var usageControlName = args[1].Replace("Percent", "Usage");
                        var txtUsage = cbpnlEditor.FindControl(usageControlName) as ASPxTextBox;

                        // Same zero-total rule as the usage branch, here before multiplying by the
                        // total.
                        if (totalAnnualUsage == 0 || !totalAnnualUsage.HasValue)
                        {
                            target.Text = string.Empty;
                            txtUsage.Text = string.Empty;
                            lblOtherUsage.Text = string.Empty;
                            lblOtherPercent.Text = string.Empty;
                            return;
                        }
                        else
                        {
                            double enteredPercent = 0;
                            if (double.TryParse(target.Text, out enteredPercent))
                            {
                                // A percent becomes an amount, e.g. 40 percent of 500 gives 200.
                                var calculated = (enteredPercent / 100) * totalAnnualUsage.Value;
                                txtUsage.Text = calculated.ToString();
                            }
                            else
                            {
                                txtUsage.Text = string.Empty;
                            }
                        }
                    }

                    // The total is non-null here, because both null cases returned above.
                    RecalculateRemainder(cbpnlEditor, totalAnnualUsage.Value);
                }
            }            
        }
        #endregion

        #region Grid Validation Handlers
        /// <summary>
        /// Refuses the row when the assigned usages add up to more than the stream's total.
        /// </summary>
        protected void gridEnergyDist_RowValidating(object sender, ASPxDataValidationEventArgs e)
        {
            var grid = sender as ASPxGridView;
            var cbpnlEditor = grid.FindEditFormTemplateControl("cbpnlEditor") as ASPxCallbackPanel;
            
            var lblOtherUsage = cbpnlEditor.FindControl("lblOtherUsage") as ASPxLabel;
            var lblHiddenTotal = cbpnlEditor.FindControl("lblHiddenTotal") as ASPxLabel;
            // The total is taken from the hidden label in the edit form instead of the case table,
            // and the remainder is only refreshed when that label holds a number.
            double? hiddenTotal = lblHiddenTotal.Text.GetValueOrNull<double>();
            if (hiddenTotal.HasValue)
            {
                RecalculateRemainder(cbpnlEditor, hiddenTotal.Value);
            }

            double? otherUsage = lblOtherUsage.Text.GetValueOrNull<double>();
            // A negative Other usage means the boxes exceed the total, e.g. 1000 total with 600
            // and 500 entered gives -100.00, and the row gets the total-error message.
            if (otherUsage.HasValue && otherUsage.Value < 0)
            {

                e.RowError = Resources.EPEP_EnergyUseDistributionResource.TotalError;
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Returns usage as a percent of total, e.g. 150 of 600 gives 25. A missing or zero total
        /// or a missing or zero usage gives 0, so division by zero never happens.
        /// </summary>
        protected double CalculatePercent(object usage, object total)
        {
            var tempUsage = usage.GetValueOrNull<double>();
            var tempTotal = total.GetValueOrNull<double>();
            if (tempTotal.HasValue && tempUsage.HasValue)
            {
                if (tempTotal.Value == 0 || tempUsage.Value == 0)
                {
                    return 0;
                }
                else
                {
                    return (tempUsage.Value / tempTotal.Value) * 100;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads the flag from the first row of EnergySystems only; a system counts as selected
        /// only when that column holds 1. No case or no rows means nothing is selected.
        /// </summary>
        protected bool SystemSelected(string SystemName)
        {
            if (_currentCase != null && _currentCase.EnergySystems.Rows.Count > 0)
            {
                var row = _currentCase.EnergySystems.Rows[0];
                int? val = Util.GetValueOrNull<int>(row[SystemName]);
                if (!val.HasValue)
                {
                    return false;
                }
                else
                {
                    return (val == 1) && val.HasValue;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Looks up a unit's name for the configured tool and returns an empty string for null,
        /// DBNull or when the reader finds no row. The value must be a boxed int for the cast to
        /// succeed.
        /// </summary>
        protected string GetLookupName(object unitID)
        {
            if (unitID != null && !Convert.IsDBNull(unitID))
            {
                // The using block closes the reader whether or not a row is found.
                using (IDataReader reader = Data.Lookups.SingleUnit(Data.Properties.Settings.Default.ToolID, (int)unitID))
                {
                    if (reader.Read())
                    {
                        return Convert.ToString(reader["Name"]);
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Supplies a detail grid with the single distribution row for its master row's stream ID;
        /// with no master key the grid's data source is left unchanged.
        /// </summary>
        protected void gridEnergyDist_DataSelect(object sender, EventArgs e)
        {
            var grid = sender as ASPxGridView;
            int? caseEnergyStreamID = grid.GetMasterRowKeyValue().GetValueOrNull<int>();
            if (caseEnergyStreamID.HasValue)
            {
                _currentDistribution = _currentCase.GetSingleDistroRow(caseEnergyStreamID.Value);
                grid.DataSource = _currentDistribution;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Binds the master grid straight to the case's table, so both grid levels show the same
        /// in-memory data that the handlers edit.
        /// </summary>
        private void BindGrid()
        {
            gridMaster.DataSource = _currentCase.EnergyDistribution;
            gridMaster.DataBind();
        }

        /// <summary>
        /// Recomputes the Other labels from what is in the panel's boxes. Usage and percent
        /// remainders are worked out separately, each from its own set of boxes, so they can differ
        /// when the pairs do not match.
        /// </summary>
        private void RecalculateRemainder(ASPxCallbackPanel containerPanel, double totalAnnualUsage)
        {
            var lblOtherUsage = containerPanel.FindControl("lblOtherUsage") as ASPxLabel;
            var lblOtherPercent = containerPanel.FindControl("lblOtherPercent") as ASPxLabel;

            var txtCHPUsage = containerPanel.FindControl("txtCHPUsage") as ASPxTextBox;
            var txtCHPPercent = containerPanel.FindControl("txtCHPPercent") as ASPxTextBox;
            var txtCAUsage = containerPanel.FindControl("txtCAUsage") as ASPxTextBox;
            var txtCAPercent = containerPanel.FindControl("txtCAPercent") as ASPxTextBox;
            var txtECPUsage = containerPanel.FindControl("txtECPUsage") as ASPxTextBox;
            var txtECPPercent = containerPanel.FindControl("txtECPPercent") as ASPxTextBox;
            var txtFansUsage = containerPanel.FindControl("txtFansUsage") as ASPxTextBox;
            var txtFansPercent = containerPanel.FindControl("txtFansPercent") as ASPxTextBox;
            var txtIFUsage = containerPanel.FindControl("txtIFUsage") as ASPxTextBox;
            var txtIFPercent = containerPanel.FindControl("txtIFPercent") as ASPxTextBox;
            var txtMPUsage = containerPanel.FindControl("txtMPUsage") as ASPxTextBox;
            var txtMPPercent = containerPanel.FindControl("txtMPPercent") as ASPxTextBox;
            var txtMHUsage = containerPanel.FindControl("txtMHUsage") as ASPxTextBox;
            var txtMHPercent = containerPanel.FindControl("txtMHPercent") as ASPxTextBox;
            var txtPCUsage = containerPanel.FindControl("txtPCUsage") as ASPxTextBox;
            var txtPCPercent = containerPanel.FindControl("txtPCPercent") as ASPxTextBox;
            var txtPHUsage = containerPanel.FindControl("txtPHUsage") as ASPxTextBox;
            var txtPHPercent = containerPanel.FindControl("txtPHPercent") as ASPxTextBox;
            var txtPumpsUsage = containerPanel.FindControl("txtPumpsUsage") as ASPxTextBox;
            var txtPumpsPercent = containerPanel.FindControl("txtPumpsPercent") as ASPxTextBox;
            var txtSGEUsage = containerPanel.FindControl("txtSGEUsage") as ASPxTextBox;
            var txtSGEPercent = containerPanel.FindControl("txtSGEPercent") as ASPxTextBox;

            // Empty or non-numeric boxes become null, and LINQ's Sum over nullable doubles skips
            // nulls, so such boxes count as nothing.
            List<double?> usages = new List<double?>(new double?[] 
                { txtCHPUsage.Value.GetValueOrNull<double>(), txtCAUsage.Value.GetValueOrNull<double>(), txtECPUsage.Value.GetValueOrNull<double>(), 
                    txtFansUsage.Value.GetValueOrNull<double>(), txtIFUsage.Value.GetValueOrNull<double>(), txtMPUsage.Value.GetValueOrNull<double>(), 
                    txtMHUsage.Value.GetValueOrNull<double>(), txtPCUsage.Value.GetValueOrNull<double>(), txtPHUsage.Value.GetValueOrNull<double>(), 
                    txtPumpsUsage.Value.GetValueOrNull<double>(), txtSGEUsage.Value.GetValueOrNull<double>()
                });

            List<double?> percents = new List<double?>(new double?[] 
                { txtCHPPercent.Value.GetValueOrNull<double>(), txtCAPercent.Value.GetValueOrNull<double>(), txtECPPercent.Value.GetValueOrNull<double>(), 
                    txtFansPercent.Value.GetValueOrNull<double>(), txtIFPercent.Value.GetValueOrNull<double>(), txtMPPercent.Value.GetValueOrNull<double>(), 
                    txtMHPercent.Value.GetValueOrNull<double>(), txtPCPercent.Value.GetValueOrNull<double>(), txtPHPercent.Value.GetValueOrNull<double>(), 
                    txtPumpsPercent.Value.GetValueOrNull<double>(), txtSGEPercent.Value.GetValueOrNull<double>()
                });

            // With a 1000 total and usages 250 and 300, Other shows 450.00.
            lblOtherUsage.Text = string.Format("{0:N2}", totalAnnualUsage - (usages.Sum()));
            // The P format multiplies by 100, hence the division: percents 25 and 30 give (100 -
            // 55) / 100 = 0.45, shown as 45.0 percent in the current culture's format.
            lblOtherPercent.Text = string.Format("{0:P1}", (100 - percents.Sum()) / 100);
        }
        #endregion
    }
}
